/*
 * Static fields shared across the program: the current player number, play and game modes, the
 * chosen stage, eight unit slots each preset to -1, an announcement text and a rank value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO.Compression;
using SimpleJSON;
using KeyValue = System.Collections.Generic.KeyValuePair<string,System.Collections.Generic.List<INT3>>;

namespace Dorratec
{
	internal static class Global
	{
		public static int nPlayerNo;	//今対象にしているプレイヤー番号
		public static enumPlayMode ePlayMode;
		public static enumGameMode eGameMode;
		public static int nSelectedStage = 0;
		public static int[] nSelectedUnits = new int[]{-1,-1,-1,-1,-1,-1,-1,-1};
		public static string strAnnounce = string.Empty;
		public static int nOthersIconRank = 0;
	};
};
