/*
 * Compile-time tuning constants for the Buff code, plus two mode enums in the Dorratec namespace;
 * nothing here holds state or behaviour.
 */
using UnityEngine;

namespace Buff
{
    static class Params
    {
        public const float fChipHeight = 1.0f;          // チップの高さ(奥行きも同値)
        public const int nMaxUnit = 32;                 // ユニットの最大隻数(大体で良い)
        public const int nMaxWidth = 16;                // GridWidthの最大値(大体で良い)
        public const int nMaxDelay = 4;                 // 待機の最大値
        public const int nMaxMobility = 3;              // 移動進路の最大値
        public const float fMoveTime = 0.5f;            // 移動の所要時間
        /// <summary>
        /// At 0.225 s this falls a little under halfway through the 0.5 s move.
        /// </summary>
        public const float fHitMoveTiming = 0.225f;     // チップの敵色への変色タイミング

        /// <summary>
        /// These four folder path strings come in pairs, one chip folder and one unit folder for
        /// each of the two asset sets.
        /// </summary>
        public const string strDorratecChipDirectory = "Dorratec/Chip";
        public const string strDorratecUnitDirectory = "Dorratec/Unit";
        public const string strBuffChipDirectory = "Buff_ins/field";
        public const string strBuffUnitDirectory = "Buff_ins/char";

    };
}
namespace Dorratec
{
	public enum enumGameMode
	{
		NORMAL,			//暗黙コンストラクタで0からの連番
		KING,			//暗黙コンストラクタで0からの連番
		RANDOM,			//暗黙コンストラクタで0からの連番
		GOAL,			//暗黙コンストラクタで0からの連番

	}
	
	public enum enumPlayMode
	{
		SINGLE,			//暗黙コンストラクタで0からの連番
		NETWORK,		//暗黙コンストラクタで0からの連番
		
	}

}
