namespace Dorratec
{
	// チーム番号(switchで使うのでconst)
	public static class Team
	{
		public const int ONE = 0;	// 自陣
		public const int TWO = 1;	// 相手
	}
}	// namespace Dorratec
