using UnityEngine;
using System.Collections.Generic;

namespace Dorratec
{
	/// <summary>
	/// チャットのログ。シーンをまたいで保持する。
	/// GetLog()[0] is the newest line (Chat draws it at the bottom, older lines above it).
	/// </summary>
	public class ChatLog : Singleton<ChatLog>
	{
		public class Log
		{
			public string str;
			public Color color;
		}

		const int MAX_LOG = 10;	// 保持する行数

		List<Log> m_Logs = new List<Log>();

		void Awake()
		{
			if (this != Instance)
			{
				Destroy(this);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}

		public void Add(string str, Color color)
		{
			Log log = new Log();
			log.str = str;
			log.color = color;
			m_Logs.Insert(0, log);
			if (m_Logs.Count > MAX_LOG)
				m_Logs.RemoveAt(m_Logs.Count - 1);
		}

		public List<Log> GetLog()
		{
			return m_Logs;
		}
	}
}	// namespace Dorratec
