/*
 * Keeps player preferences, lifetime match totals, per-character stats and quest flags in static
 * fields, and stores them as save.dat under the folder from Utils.GetApplicationPath(). Save
 * writes each value as a key=value line, encodes the text as UTF-8, passes the bytes through
 * AES.Encrypt and writes the file. Load reverses those steps into a Hashtable, reads each field
 * back through Utils.GetHashValue with a per-key default, then pushes both volumes to Common.
 * Per-character and per-quest record names are built from the key strings in m_UnitData and
 * m_Quests, so those strings are the storage keys for both methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace Dorratec
{
	internal static class GameSettings
	{
		public static string strPlayerName = "PlayerName";
		public static string strIcon = "rmu";
		public static float fBGMVolume = 0.1f;
		public static float fSEVolume = 0.5f;
		public static bool bCameraShakeEnable = true;
		public static bool bAAEnable = true;
		public static bool bVignettingEnable = true;
		public static string strRoomName = "RoomName";
		public static string strPassword = string.Empty;
		public static string strPort = "10800";
		public static int nTotalGame = 0;
		public static int nTotalWin = 0;
		public static int nTotalLose = 0;
		public static int nTotalDraw = 0;
		public static int nDisconnectPenalty = 0;
		/// <summary>
		/// Built during the class's static field initialization, so each entry's constructor loads
		/// its icon textures through Resources at that point; this order is the order Save and Load
		/// walk.
		/// </summary>
		public static readonly List<UnitData> m_UnitData = new List<UnitData>()
		{
			new UnitData("rmu", "博麗 霊夢"),
			new UnitData("mrs", "霧雨 魔理沙"),
			new UnitData("alc", "アリス"),
			new UnitData("rml", "レミリア"),
			new UnitData("sky", "十六夜 咲夜"),
			new UnitData("ntr", "河城 にとり"),
			new UnitData("pch", "パチュリー"),
			new UnitData("ten", "比那名居天子"),
			new UnitData("yam", "黒谷 ヤマメ"),
			new UnitData("ykr", "八雲 紫"),
		};

		public static void Save()
		{
			// Booleans are written through ToString as "True" or "False", and numbers use the
			// current culture's format.
			var str = string.Empty;
			str += "player_name=" + strPlayerName + Environment.NewLine;
			str += "character_icon=" + strIcon + Environment.NewLine;
			str += "bgm_volume=" + fBGMVolume + Environment.NewLine;
			str += "se_volume=" + fSEVolume + Environment.NewLine;
			str += "shake_enable=" + bCameraShakeEnable + Environment.NewLine;
			str += "aa_enable=" + bAAEnable + Environment.NewLine;
			str += "vignetting_enable=" + bVignettingEnable + Environment.NewLine;
			str += "room_name=" + strRoomName + Environment.NewLine;
			str += "room_password=" + strPassword + Environment.NewLine;
			str += "room_port=" + strPort + Environment.NewLine;
			str += "penalty=" + nDisconnectPenalty + Environment.NewLine;
			str += "total_game=" + nTotalGame + Environment.NewLine;
			str += "total_win=" + nTotalWin + Environment.NewLine;
			str += "total_lose=" + nTotalLose + Environment.NewLine;
			str += "total_draw=" + nTotalDraw + Environment.NewLine;
			// Six records per character, e.g. key rmu with 3 wins gives "win_rmu=3"; Load rebuilds
			// the same names.
			for (int i = 0; i < m_UnitData.Count; ++i)
			{
				str += "join_" + m_UnitData[i].key + "=" + m_UnitData[i].join + Environment.NewLine;
				str += "win_" + m_UnitData[i].key + "=" + m_UnitData[i].win + Environment.NewLine;
				str += "lose_" + m_UnitData[i].key + "=" + m_UnitData[i].lose + Environment.NewLine;
				str += "draw_" + m_UnitData[i].key + "=" + m_UnitData[i].draw + Environment.NewLine;
				str += "dead_" + m_UnitData[i].key + "=" + m_UnitData[i].dead + Environment.NewLine;
				str += "point_" + m_UnitData[i].key + "=" + m_UnitData[i].point + Environment.NewLine;
			}
			for (int i = 0; i < m_Quests.Length; ++i)
			{
				str += "quest_" + m_Quests[i].key + "=" + m_Quests[i].cleared + Environment.NewLine;
			}
			// A failure while encoding, encrypting or writing is caught and logged by exception
			// type only, and the method still goes on to the log below.
			try
			{
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
				bytes = AES.Encrypt(bytes);
				File.WriteAllBytes(Utils.GetApplicationPath() + "/save.dat", bytes);
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().FullName + "セーブデータ書き込みエラー");
			}
			finally
			{
				
			}
			// The password line is masked by replacing its exact text; with an empty password
			// "room_password=" becomes "room_password=***".
			Debug.Log("Save() " + str.Replace("room_password=" + strPassword + Environment.NewLine, "room_password=***" + Environment.NewLine));
		}

		public static void Load()
		{
			// Stays empty if the file is missing or fails to decrypt, or holds only the records
			// parsed before an exception.
			Hashtable table = new Hashtable();
			try
			{
				byte[] bytes = File.ReadAllBytes(Utils.GetApplicationPath() + "/save.dat");
				bytes = AES.Decrypt(bytes);
				string str = System.Text.Encoding.UTF8.GetString(bytes);
				// Splitting on both '\r' and '\n' and dropping empty entries handles either line
				// ending that Environment.NewLine wrote.
				string[] records = str.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string record in records)
				{
					// A limit of 2 splits at the first '=' only, so "room_password=a=b" gives key
					// room_password and value "a=b"; lines with no '=' are skipped.
					string[] keyValue = record.Split(new char[]{ '=' }, 2);
					if (keyValue.Length == 2)
					{
						// Hashtable.Add throws on a repeated key; the catch then ends parsing, and
						// entries added before it are kept.
						table.Add(keyValue[0], keyValue[1]);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().FullName + "セーブデータ読み込みエラー");
			}
			finally
			{
			}
			string logText = string.Empty;
			// These defaults differ from the field initializers, e.g. "Name" versus "PlayerName"
			// and BGM 0.5 versus 0.1.
			strPlayerName = Utils.GetHashValue(table, "player_name", "Name");
			strIcon = Utils.GetHashValue(table, "character_icon", "rmu");
			fBGMVolume = Utils.GetHashValue(table, "bgm_volume", 0.5f);
			fSEVolume = Utils.GetHashValue(table, "se_volume", 0.5f);
			bCameraShakeEnable = Utils.GetHashValue(table, "shake_enable", true);
			bAAEnable = Utils.GetHashValue(table, "aa_enable", true);
			bVignettingEnable = Utils.GetHashValue(table, "vignetting_enable", true);
			strRoomName = Utils.GetHashValue(table, "room_name", string.Empty);
			strPassword = Utils.GetHashValue(table, "room_password", string.Empty);
			strPort = Utils.GetHashValue(table, "room_port", "10800");
			nDisconnectPenalty = Utils.GetHashValue(table, "penalty", 0);
			nTotalGame = Utils.GetHashValue(table, "total_game", 0);
			nTotalWin = Utils.GetHashValue(table, "total_win", 0);
			nTotalLose = Utils.GetHashValue(table, "total_lose", 0);
			nTotalDraw = Utils.GetHashValue(table, "total_draw", 0);
			logText += "player_name = " + strPlayerName + Environment.NewLine;
			logText += "character_icon = " + strIcon + Environment.NewLine;
			logText += "bgm_volume = " + fBGMVolume + Environment.NewLine;
			logText += "se_volume = " + fSEVolume + Environment.NewLine;
			logText += "shake_enable = " + bCameraShakeEnable + Environment.NewLine;
			logText += "aa_enable = " + bAAEnable + Environment.NewLine;
			logText += "vignetting_enable = " + bVignettingEnable + Environment.NewLine;
			logText += "room_name = " + strRoomName + Environment.NewLine;
			// The password itself never goes into the log text.
			logText += "room_password = ***" + Environment.NewLine;
			logText += "room_port = " + strPort + Environment.NewLine;
			logText += "penalty = " + nDisconnectPenalty + Environment.NewLine;
			logText += "total_game = " + nTotalGame + Environment.NewLine;
			logText += "total_win = " + nTotalWin + Environment.NewLine;
			logText += "total_lose = " + nTotalLose + Environment.NewLine;
			logText += "total_draw = " + nTotalDraw + Environment.NewLine;
			for (int i = 0; i < m_UnitData.Count; ++i)
			{
				m_UnitData[i].join = Utils.GetHashValue(table, "join_" + m_UnitData[i].key, 0);
				m_UnitData[i].win = Utils.GetHashValue(table, "win_" + m_UnitData[i].key, 0);
				m_UnitData[i].lose = Utils.GetHashValue(table, "lose_" + m_UnitData[i].key, 0);
				m_UnitData[i].draw = Utils.GetHashValue(table, "draw_" + m_UnitData[i].key, 0);
				m_UnitData[i].dead = Utils.GetHashValue(table, "dead_" + m_UnitData[i].key, 0);
				m_UnitData[i].point = Utils.GetHashValue(table, "point_" + m_UnitData[i].key, 0);
				logText += "join_" + m_UnitData[i].key + " = " + m_UnitData[i].join + Environment.NewLine;
				logText += "win_" + m_UnitData[i].key + " = " + m_UnitData[i].win + Environment.NewLine;
				logText += "lose_" + m_UnitData[i].key + " = " + m_UnitData[i].lose + Environment.NewLine;
				logText += "draw_" + m_UnitData[i].key + " = " + m_UnitData[i].draw + Environment.NewLine;
				logText += "dead_" + m_UnitData[i].key + " = " + m_UnitData[i].dead + Environment.NewLine;
				logText += "point_" + m_UnitData[i].key + " = " + m_UnitData[i].point + Environment.NewLine;
			}
			for (int i = 0; i < m_Quests.Length; ++i)
			{
				m_Quests[i].cleared = Utils.GetHashValue(table, "quest_" + m_Quests[i].key, false);
				logText += "quest_" + m_Quests[i].key + "=" + m_Quests[i].cleared + Environment.NewLine;
			}

			Debug.Log("Load() " + logText);
			// Applied last so audio uses the loaded volumes rather than the earlier ones.
			Common.SetBGMVolume(fBGMVolume);
			Common.SetSEVolume(fSEVolume);
		}

		/// <summary>
		/// Lifetime stats of one playable character, plus its icon textures indexed by rank.
		/// </summary>
		public class UnitData
		{
			private string name = string.Empty;
			public string key = string.Empty;
			public int join = 0;
			public int win = 0;
			public int lose = 0;
			public int draw = 0;
			public int dead = 0;
			public int point = 0;
			private List<Texture> m_Textures = new List<Texture>();

			public UnitData(string key, string name)
			{
				this.key = key;
				this.name = name;
				// Loads charIcon/<key>_0, _1 and so on up to _98, and stops at the first missing
				// index, so the list holds a run that is contiguous from 0.
				for (int i = 0; i < 99; ++i)
				{
					Texture tex = Resources.Load<Texture>("Buff_data/UI/charIcon/" + key + "_" + i);
					if (tex == null)
					{
						break;
					}
					m_Textures.Add(tex);
				}
			}
			/// <summary>
			/// Counts the thresholds in nIconRankUpTable that point has reached: with {20, 100}, 19
			/// points give 0, 50 give 1 and 100 give 2.
			/// </summary>
			public int GetRank()
			{
				int rank = 0;
				foreach (int limit in Constants.nIconRankUpTable)
				{
					if (limit <= point)
					{
						rank ++;
					}
				}
				return rank;
			}
			public Texture GetIconTexture()
			{
				// The rank is capped at the last loaded texture, so a character with two icons at
				// rank 2 shows index 1.
				int rank = Mathf.Clamp(GetRank(), 0, m_Textures.Count - 1);
				return m_Textures[rank];
			}
			public string GetName()
			{
				return name;
			}
		}

		/// <summary>
		/// The constructor takes scene before the display name, which differs from the field order;
		/// m_Quests entries follow the argument order.
		/// </summary>
		public class Quest
		{
			public string key = string.Empty;
			public string name = string.Empty;
			public string scene = string.Empty;
			public int condition = 0;
			public bool cleared = false;

			public Quest(string key, string scene, string name, int condition)
			{
				this.key = key;
				this.scene = scene;
				this.name = name;
				this.condition = condition;
			}
		}

		/// <summary>
		/// Each key becomes a "quest_&lt;key&gt;" record that stores only cleared; name, scene and
		/// condition come from this table.
		/// </summary>
		public static readonly Quest[] m_Quests = new Quest[]
		{
			new Quest("move", "Stage_MoveTutorial", "移動チュートリアル", 1),
			new Quest("attack", "Stage_AttackTutorial", "攻撃チュートリアル", 1),
			new Quest("marisa", "Stage_VSMarisa", "VS 霧雨魔理沙", 0),
			new Quest("alice", "Stage_VSAlice", "VS アリス・マーガトロイド", 0),
		};
	};
};
