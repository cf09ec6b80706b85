/*
 * Gives each derived component type a static Instance that finds the first object of that type in
 * the scene and caches it. It logs an error and returns null when there is none.
 */
using UnityEngine;

namespace Dorratec
{
	// Singletonクラスを使用する場合、かならずこのクラスを継承する
	// 例 : "public class SoundMgr : Singleton<SoundMgr>"
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T instance = null;
		public static T Instance
		{
			get
			{
				// インスタンスを持っていないかどうかをチェック
				if (instance == null)
				{
					// シングルトン化したいクラスを検索し、代入
					instance = (T)FindObjectOfType(typeof(T));

					if (instance == null)
					{
						Debug.LogError("An instance of " + typeof(T) +
						               " is needed in the scene, but there is none.");
					}
				}
				return instance;
			}
		}
	}
}
