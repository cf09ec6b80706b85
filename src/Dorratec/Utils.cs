using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Dorratec
{
	/// <summary>
	/// 共通の便利関数
	/// Grid: the chip at index (x,y,z) stands at position (x, y*fChipHeight, z) (its base); its
	/// walkable top is one chip higher.
	/// </summary>
	public static class Utils
	{
		// インデックス → チップの座標(底面)
		public static Vector3 IndexToPosition(INT3 index)
		{
			return new Vector3(index.x, index.y * Constants.fChipHeight, index.z);
		}

		// インデックス → チップの上面(ユニットの立つ位置)
		public static Vector3 IndexToGroundPosition(INT3 index)
		{
			return IndexToPosition(index) + new Vector3(0, Constants.fChipHeight, 0);
		}

		// 座標 → インデックス(四捨五入)
		public static INT3 PositionToIndex(Vector3 pos)
		{
			// This inverts IndexToPosition, not IndexToGroundPosition, so a ground position maps
			// to index y + 1. Math.Round rounds halves to even, so 0.5 gives 0 and 1.5 gives 2.
			return new INT3((int)Math.Round(pos.x), (int)Math.Round(pos.y / Constants.fChipHeight), (int)Math.Round(pos.z));
		}

		// 座標をグリッドに合わせる(エディタ用)
		public static Vector3 Fixed(Vector3 pos)
		{
			// Rounds y to whole units, not to multiples of fChipHeight.
			return new Vector3((float)Math.Round(pos.x), (float)Math.Round(pos.y), (float)Math.Round(pos.z));
		}

		public static float GetDeltaTime()
		{
			return Time.deltaTime;
		}

		/// <summary>
		/// 子孫から名前で検索(深さ優先、子の順)。自分自身は含まない。見つからなければnull
		/// </summary>
		public static Transform FindChild(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; ++i)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
					return child;
				Transform found = FindChild(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// テーブルの文字列値をTに変換して返す。キーが無い、または変換できなければdefaultValue
		/// </summary>
		public static T GetHashValue<T>(Hashtable table, string key, T defaultValue)
		{
			if (!table.ContainsKey(key))
				return defaultValue;
			object value = table[key];
			if (value is T)
				return (T)value;
			try
			{
				// Conversion follows the current culture, so a string such as "1.5" read as float
				// can fail or be misread where the decimal separator is a comma.
				return (T)Convert.ChangeType(value, typeof(T));
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// 階層内のRendererを持つオブジェクトのレイヤーを変更(描画用)。
		/// Objects without a Renderer (e.g. a range marker's collider root on "Range") keep their layer.
		/// </summary>
		public static void SetRenderLayer(Transform root, string layerName)
		{
			// An unknown layer name gives -1.
			int layer = LayerMask.NameToLayer(layerName);
			ForEachRenderer(root, r => r.gameObject.layer = layer);
		}

		// 階層内のすべてのRendererの表示/非表示
		public static void SetRenderEnable(Transform root, bool enable)
		{
			ForEachRenderer(root, r => r.enabled = enable);
		}

		static void ForEachRenderer(Transform t, Action<Renderer> action)
		{
			Renderer r = t.GetComponent<Renderer>();
			if (r != null)
				action(r);
			for (int i = 0; i < t.childCount; ++i)
				ForEachRenderer(t.GetChild(i), action);
		}

		public static string DeleteCloneString(string name)
		{
			// Removes every occurrence, e.g. "A(Clone)(Clone)" becomes "A".
			return name.Replace("(Clone)", string.Empty);
		}

		// Resourcesのプレハブを生成(名前は"(Clone)"付きのまま)
		public static GameObject InstantiateGameObject(string path)
		{
			return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
		}

		// 親の位置に生成して子にする。名前から"(Clone)"を取る(名前で検索されるため)
		public static GameObject InstantiateChild(Transform parent, string path)
		{
			// Made at the parent's position and rotation before parenting, so it sits on the
			// parent with no local offset.
			GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(path), parent.position, parent.rotation) as GameObject;
			obj.name = DeleteCloneString(obj.name);
			obj.transform.parent = parent;
			return obj;
		}

		// 同じ名前のコンポーネントがあればそれを、無ければ追加して返す
		public static Component SafeAddComponent(GameObject obj, string className)
		{
			// Both lookup and adding go by type name.
			Component c = obj.GetComponent(className);
			if (c == null)
				c = obj.AddComponent(className);
			return c;
		}

		// Dorratec_Dataのあるフォルダ(save.dat, License.datの置き場所)
		public static string GetApplicationPath()
		{
			// dataPath is the _Data folder. Trimming a trailing separator makes GetDirectoryName
			// return its parent, not the folder itself.
			return Path.GetDirectoryName(Application.dataPath.TrimEnd('/', '\\'));
		}

		// ワールド座標 → GUI座標(左上原点、yは下向き)
		public static Vector3 WorldToScreen(Vector3 pos)
		{
			Vector3 sp = Camera.main.WorldToScreenPoint(pos);
			// E.g. on a 600-pixel-high screen, y 100 becomes 500.
			sp.y = Screen.height - sp.y;
			return sp;
		}

		// GUI座標に文字を描く(OnGUIから呼ぶ)
		public static void DrawString(float x, float y, string str, Color color)
		{
			Color prev = GUI.color;
			GUI.color = color;
			GUI.Label(new Rect(x, y, 300, 30), str);
			GUI.color = prev;
		}

		// UnityEngine.Randomでその場でシャッフル
		public static void Shuffle<T>(IList<T> list)
		{
			// Random.Range with ints excludes the upper bound, so i + 1 lets element i stay in
			// place and every order is equally likely.
			for (int i = list.Count - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}

		// 球同士の接触判定(接していれば当たり)
		public static bool SphereToSphere(Vector3 pos1, Vector3 pos2, float radius1, float radius2)
		{
			// Touching spheres count as a hit, e.g. radii 1 and 2 with centres 3 apart.
			return Vector3.Distance(pos1, pos2) <= radius1 + radius2;
		}
	}
}	// namespace Dorratec
