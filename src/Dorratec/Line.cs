namespace Dorratec
{
	// UnitUI.SetLineの線の種類
	public static class Line
	{
		public const int MOVE = 0;	// 移動経路
		public const int ATK = 1;	// 攻撃方向
	}
}	// namespace Dorratec
