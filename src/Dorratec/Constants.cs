/*
 * Shared fixed values: version, map and chip sizes, delay and mobility caps, move and hit timings,
 * away timeout, stage keys, unit resource folders and the point thresholds for icon ranks.
 */
using UnityEngine;

namespace Dorratec
{
	internal static class Constants
	{
		public const string strVersion = "2.00";

		public const float fChipHeight = 1.0f;//チップの高さ
		public const int nMaxUnit = 32;	//マス数。この値を大きくするよりはMap全体を縮小する方が良い
		public const int nMaxWidth = 16;	//マップの横幅の最大値

		public const int nMaxDelay = 4;	//遅延上限値
		public const int nMaxMobility = 3;	//機動力上限値

		public const float fMoveTime = 0.5f;//移動にかかる時間
		/// <summary>
		/// Equals 0.45 × 0.5 = 0.225 with the current fMoveTime.
		/// </summary>
		public const float fHitMoveTiming = fMoveTime * 0.45f;//攻撃モーションに喰らい判定が発生するタイミング
		public const float fAwayTime = 20.0f;//AFK認定時間

		public static readonly string[] strStageKeys = { "Forest", "Castle", "Bamboo", "Heaven" };
		public const string strDorratecUnitDirectory = "Dorratec/Unit/";
		public const string strBuffUnitDirectory = "Buff_ins/char/";
		public static readonly int[] nIconRankUpTable = {20, 100};
	};
};
