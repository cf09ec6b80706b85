/*
 * Holds a stage's grid contents in three lists (chips, objects and events), each item filed by an
 * INT3 index, and answers lookups by index for the rest of the game. Awake registers the children
 * of the Chip, Object and Event roots through Add. It then pulls the events and objects out of a
 * prefab named after the current stage and plays that stage's BGM if one exists. Add is the only
 * place items join the lists; Delete and Uplift change them later, and the height, obstacle and
 * water queries all read the same lists.
 */
using UnityEngine;
using System.Collections.Generic;	// List

namespace Dorratec {
	public class Stage : MonoBehaviour {

		private Transform m_ChipRoot = null;
		private Transform m_ObjRoot = null;
		private Transform m_EventRoot = null;
		// 配置オブジェクト
		List<StageObject> m_listChip = new List<StageObject>();
		List<StageObject> m_listObj = new List<StageObject>();
		List<StageObject> m_listEvent = new List<StageObject>();
		// シーン名
		string m_SceneName = string.Empty;

		//--------------------------------------------------------------------------------
		void Awake(){

			// ステージ読み込み
			m_ChipRoot = transform.FindChild("Chip");
			m_ObjRoot = transform.FindChild("Object");
			m_EventRoot = transform.FindChild("Event");

			// Chips already sit under the Chip root, so Add leaves their parent alone and indexing
			// children by i stays valid.
			for(int i = 0; i < m_ChipRoot.childCount; ++i){
				Transform obj = m_ChipRoot.GetChild(i);
				Add (0, obj.gameObject, Utils.PositionToIndex(obj.position), obj.rotation);
			}

			for(int i = 0; i < m_ObjRoot.childCount; ++i){
				Transform obj = m_ObjRoot.GetChild(i);
				// Objects are filed one y step below their position's index; Uplift relies on this
				// to lift an object together with the chip that shares its index.
				Add(1, obj.gameObject, Utils.PositionToIndex(obj.position) - new INT3(0,1,0), obj.rotation);
			}
			
			for(int i = 0; i < m_EventRoot.childCount; ++i){
				Transform obj = m_EventRoot.GetChild(i);
				Add(2, obj.gameObject, Utils.PositionToIndex(obj.position), obj.rotation);
				// Events are kept in the list but hidden.
				obj.gameObject.SetActive(false);
			}

			m_SceneName = Singleton<SceneMgr>.Instance.GetStageName();
			Object prefab = Resources.Load("Dorratec/Stage/" + m_SceneName);
			if(prefab){
				// イベントオブジェクト
				// プレハブを削除してから起動した方が描画効率が良くなる
				Transform prefabroot = (Instantiate(prefab) as GameObject).transform;
				Transform eventroot = prefabroot.FindChild("Event");
				
				// Add reparents each child to this stage's Event root, which takes it out of
				// eventroot; that shrinks childCount and ends the loop, so always reading child 0
				// is correct.
				while(eventroot.childCount > 0){
					Transform obj = eventroot.GetChild(0);
					Add(2, obj.gameObject, Utils.PositionToIndex(obj.position), obj.rotation);
					obj.gameObject.SetActive(false);
				}

				// 情報の読み込み
				Transform objectroot = prefabroot.FindChild("Object");
				// Same draining loop as for events: each Add moves child 0 under the Object root.
				while(objectroot.childCount > 0){
					Transform obj = objectroot.GetChild(0);
					Add(1, obj.gameObject, Utils.PositionToIndex(obj.position) - new INT3(0,1,0), obj.rotation);
				}

				// 始めに作ったプレハブを削除
				Destroy( prefabroot.gameObject );
			}

			// BGM
			Object sound = Resources.Load("Dorratec/Sound/BGM_" + m_SceneName);
			// A stage with no BGM resource simply plays nothing.
			if(null != sound){
				Instantiate (sound);
			}
		}

		//--------------------------------------------------------------------------------
		void Start(){
		}

		//--------------------------------------------------------------------------------
		void Update(){
		}

		//--------------------------------------------------------------------------------
		public INT3 GetRaycastHitIndex()
		{
			// Stays null when the ray hits no chip, so callers must check for null.
			INT3 ret = null;

			RaycastHit hit = new RaycastHit();
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			int layer = 1<<LayerMask.NameToLayer("Chip");
			// Only the Chip layer, which Add sets on every chip, is tested; the index comes from
			// the hit chip's position rather than the hit point, so any point on a block yields
			// that block's index.
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer)) {
				Transform target = hit.transform;
				ret = Utils.PositionToIndex(target.position);
			}

			return ret;
		}

		//--------------------------------------------------------------------------------
		public StageObject Add(int type, GameObject obj, INT3 index, Quaternion qt)
		{
			// An existing component is reused, but there is no duplicate check, so adding the same
			// object twice puts it in a list twice.
			StageObject ret = obj.GetComponent<StageObject>();
			if(!ret) ret = obj.AddComponent<StageObject>();
			
			// Type 0 is a chip, 1 an object and 2 an event; any other value only sets index and
			// rotation and joins no list.
			switch(type)
			{
			case 0:
				ret.transform.position = Utils.IndexToPosition(index);
				if(ret.transform.parent != m_ChipRoot){
					ret.transform.parent = m_ChipRoot;
				}
				ret.gameObject.layer = LayerMask.NameToLayer("Chip");
				// A chip that already has a collider (a copy made by Uplift) keeps that one.
				BoxCollider col = ret.GetComponent<BoxCollider>();
				if(!col) col = ret.gameObject.AddComponent<BoxCollider>();
				// In local space the box runs from 0 to 1 in y, sitting on top of the chip's
				// position.
				col.center = new Vector3(0, 0.5f, 0);
				col.size   = new Vector3(1, 1, 1);
				m_listChip.Add(ret);
				break;
			case 1:
				// Objects are placed at the ground position of their index, not the plain index
				// position used for chips and events.
				ret.transform.position = Utils.IndexToGroundPosition(index);
				if(ret.transform.parent != m_ObjRoot){
					ret.transform.parent = m_ObjRoot;
				}
				m_listObj.Add(ret);
				break;
			case 2:
				ret.transform.position = Utils.IndexToPosition(index);
				if(ret.transform.parent != m_EventRoot){
					ret.transform.parent = m_EventRoot;
				}
				m_listEvent.Add(ret);
				break;
			}
			// Raycastで取得した座標は小数点以下の誤差があり、
			// 同じブロックでも座標がブレることがあるため一旦座標をインデックスに直している
			ret.SetIndex(index);
			ret.transform.rotation = qt;

			return ret;
		}

		//--------------------------------------------------------------------------------
		public void Delete(int type, INT3 index, Vector3 blownSpeed = default(Vector3))
		{
			switch(type)
			{
			// Only the first chip found at the index is removed; if none exists, Remove gets null
			// and nothing is destroyed.
			case 0:
				StageObject chip = GetChip (index);
				m_listChip.Remove (chip);
				if (chip != null){
					chip.Destroy();
				}
				break;
			case 1:
				// Walks backwards so Remove inside the loop does not skip an entry; every object
				// at the index is dropped and starts its break animation, which destroys it after
				// half a second of break time.
				for (int i = m_listObj.Count - 1; i >= 0; --i) {
					StageObject obj = m_listObj[i];
					if(obj.GetIndex() == index){
						m_listObj.Remove(obj);
						obj.StartBreak ();
					}
				}
				break;
			case 2:
				StageObject ev = GetEvent (index);
				m_listEvent.Remove (ev);
				if (ev != null){
					ev.Destroy();
				}
				break;
			}
		}

		//--------------------------------------------------------------------------------
		public void Uplift(INT3 index, float speed)
		{
			// 次の地面を複製して同じ座標に生成
			StageObject obj = GetChip(new INT3(index.x, 0, index.z));
			// The ground chip at y 0 is cloned at the same index so the column keeps a base; Find
			// returns the earlier-listed original, so the loop below lifts it and leaves the
			// clone.
			if(obj){
				GameObject add = Instantiate(obj.gameObject) as GameObject;
				add.name = obj.name;
				Add(0, add, obj.GetIndex(), obj.transform.rotation);
			}

			// 積まれている地面をすべて上げる
			int top = GetTopIndex (index).y + 1;
			// Goes top-down so each item moves into a level already vacated; bottom-up, a chip
			// moved from sy to sy+1 would be found again and lifted twice. Example: chips at y 0
			// and 1 plus the clone at 0 give top 2; y 1 goes to 2, the original y 0 goes to 1, and
			// the clone stays at 0.
			for (int sy = top - 1; sy >= 0; --sy) {
				StageObject chip = GetChip(new INT3(index.x, sy, index.z));
				if(chip){
					// 隆起時のエフェクト
					GameObject effect = Instantiate( Resources.Load ("Dorratec/UpliftDust") ) as GameObject;
					effect.transform.parent = chip.transform;
					effect.transform.localPosition = Vector3.zero;

					// The index changes at once; StartQuake then moves the transform up by one
					// chip height over time.
					chip.SetIndex(new INT3(index.x, sy+1, index.z));
					chip.StartQuake(speed);
				}
				List<StageObject> objList = GetObjects( new INT3(index.x, sy, index.z) );
				objList.ForEach( (StageObject item) => {
					item.SetIndex( new INT3(index.x, sy+1, index.z) );
					item.StartQuake(speed);
				} );

				// Events at this level move up with the chip, like objects.
				List<StageObject> evList = m_listEvent.FindAll( (StageObject ev) => { return ev.GetIndex() == new INT3(index.x, sy, index.z); } );
				evList.ForEach( (StageObject ev) => {
					ev.SetIndex( new INT3(index.x, sy+1, index.z) );
					ev.StartQuake(speed);
				} );
			}
		}

		//--------------------------------------------------------------------------------
		public int GetNumChips()
		{
			return m_listChip.Count;
		}

		//--------------------------------------------------------------------------------
		public StageObject GetChip(int index)
		{
			// Indexes into list order, not the grid; an out-of-range value throws.
			return m_listChip[index];
		}

		//--------------------------------------------------------------------------------
		public StageObject GetChip(INT3 index)
		{
			// First chip at the grid index, or null when there is none.
			return m_listChip.Find ((StageObject obj) => {
				return (obj.GetIndex() == index);
			});
		}

		//--------------------------------------------------------------------------------
		public int GetNumObjects()
		{
			return m_listObj.Count;
		}

		//--------------------------------------------------------------------------------
		public StageObject GetObject(int index)
		{
			return m_listObj[index];
		}

		//--------------------------------------------------------------------------------
		public List<StageObject> GetObjects(INT3 index)
	    {
	        // Every object at the index, returned in a separate list, so callers can keep
	        // iterating it while Delete changes m_listObj.
	        return new List<StageObject>(m_listObj.FindAll((StageObject obj) =>
	        {
	            return (obj.GetIndex() == index);
	        }
	                                        ));
	    }

		//--------------------------------------------------------------------------------
		public int GetNumEvents()
		{
			return m_listEvent.Count;
		}

		//--------------------------------------------------------------------------------
		public StageObject GetEvent(int index)
		{
			return m_listEvent[index];
		}

		//--------------------------------------------------------------------------------
		public StageObject GetEvent(INT3 index)
		{
			return m_listEvent.Find ((StageObject obj) => {
				return (obj.GetIndex() == index);
			});
		}

		//--------------------------------------------------------------------------------
		public INT3 GetTopIndex(INT3 n)
		{
			// y starts at -1 so an empty column reports -1, which matches no chip in GetChip.
			INT3 ret = new INT3(n);
			ret.y = -1;

			for (int i = 0; i < m_listChip.Count; ++i) {
				INT3 xz = m_listChip[i].GetIndex();
				// Keeps the largest y among chips sharing x and z; every call scans all chips.
				if(xz.x == ret.x && xz.z == ret.z && ret.y < xz.y){
					ret.y = xz.y;
				}
			}

			return ret;
		}

		//--------------------------------------------------------------------------------
		public StageObject GetTopChip(INT3 n)
		{
			// Null when the column has no chip.
			INT3 top = GetTopIndex (n);
			return GetChip (top);
		}
		
		//--------------------------------------------------------------------------------
		public float GetHeight(Vector3 pos)
		{
			// x and z are rounded to the nearest cell and y is ignored, since only the column
			// matters.
			return GetHeight(new INT3((int)Mathf.Round(pos.x), 0, (int)Mathf.Round(pos.z)));
		}
		public float GetHeight(INT3 pos)
		{
			float ret = 0;
			StageObject top = GetChip(GetTopIndex(pos));
			if(top){
				// Height is the top chip's y plus one chip height; an empty column gives 0.
				ret = top.GetPosition().y + Constants.fChipHeight;
			}
			return ret;
		}

		//--------------------------------------------------------------------------------
		public bool IsObstacle(INT3 pos)
		{
			List<StageObject> objects = GetObjects (pos);
			for(int i=0; i<objects.Count; ++i)
			{
				// True as soon as one object at the index is an obstacle; an empty cell is never
				// an obstacle.
				if(objects[i].IS_OBSTACLE){
					return true;
				}
			}
			return false;
		}

		//--------------------------------------------------------------------------------
		public bool IsWater(INT3 index)
		{
			List<StageObject> objects = GetObjects (index);
			for(int i=0; i<objects.Count; ++i)
			{
				// Matches the exact object name only.
				if(objects[i].name == "Water"){
					return true;
				}
			}
			return false;
		}

		//--------------------------------------------------------------------------------
		public string GetSceneName()
		{
			return m_SceneName;
		}

		//--------------------------------------------------------------------------------
		public void OnGUI(){
		}
	}
}
