/*
 * Runs an in-scene chip editor that orbits an orthographic camera around a point and lists the
 * chip prefabs from the folders in m_RscName as small previews beside a GUI list. A left click
 * places or removes chips. Update handles keys, camera and clicks. OnGUI keeps the previews lined
 * up with the list rows and writes selectionGridInt and m_editMode, which Update and Add then
 * read.
 */
using UnityEngine;
using System.Collections.Generic;	// List

namespace Dorratec {
	public class StageEditor : MonoBehaviour {
		
		// エディット
		enum enumEditMode{Insert, Add, Delete};
		
		// ビューワ
		float size = 3;
		/// <summary>
		/// Camera pitch and yaw in degrees; pitch is kept between 1 and 90.
		/// </summary>
		Vector3 euler = new Vector3(45, 135, 0);
		
		GameObject Viewer;
		int selectionGridInt = 0;
		Vector2 vScroll = new Vector2(0, 0);
		List<GameObject> m_List = new List<GameObject>();
		// アイコンに表示させるリソースデータ
		public string[] m_RscName;
		enumEditMode m_editMode;

		//-------------------------------------------------------------------------------
		void Start () {
			Viewer = GameObject.Find("Viewer");
			for(int i=0; i<m_RscName.GetLength(0); ++i){
				LoadResource(m_RscName[i]);
			}
		}

		//-------------------------------------------------------------------------------
		void Update () {
			// The right 100 pixels hold the resource list, so clicks and scrolling there neither
			// edit nor zoom.
			Rect editrect = new Rect(0, 0, Screen.width - 100, Screen.height);

			// 編集モードの変更
			if(Input.GetKeyDown(KeyCode.I)){
				m_editMode = enumEditMode.Insert;
			}
			if(Input.GetKeyDown(KeyCode.A)){
				m_editMode = enumEditMode.Add;
			}
			if(Input.GetKeyDown(KeyCode.D)){
				m_editMode = enumEditMode.Delete;
			}

			// ビューワ
			if(Input.GetMouseButton(1) ){
				this.euler.x += Input.GetAxis("Mouse Y") * 10;
				this.euler.y += Input.GetAxis("Mouse X") * 10;
			}
			
			this.euler.x = Mathf.Clamp(this.euler.x, 1, 90);

			if(editrect.Contains(Input.mousePosition)){
				size -= Input.GetAxis ("Mouse ScrollWheel") * 10;
				size = Mathf.Clamp(size, 1, 10);
			}
			
			Vector3 pos = new Vector3(0, 1, 0);
			// The camera sits 10 units from the point (0,1,0) along the rotated up axis and looks
			// back at it.
			Camera.main.transform.position = pos + Quaternion.Euler(this.euler) * Vector3.up * 10;
			Camera.main.transform.LookAt( pos );
			Camera.main.orthographicSize = size;


			// 編集モード
			if(Input.GetMouseButtonDown(0)
			   && editrect.Contains(Input.mousePosition)){
				RaycastHit hit = new RaycastHit();
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				if (Physics.Raycast(ray, out hit)) {
					// Floor hits snap the hit point with Utils.Fixed; any other hit is treated as
					// a chip and its own position is used.
					Vector3 fixed_pos = Utils.Fixed( hit.point );
					bool isFloor = (hit.transform.name == "Floor");
					switch(m_editMode){
					case enumEditMode.Insert:
						if(isFloor){
							Add(fixed_pos);
						}else{
							// Insert swaps the hit chip for the selected one at the same position.
							Add(hit.transform.position);
							Destroy(hit.transform.gameObject);
						}
						break;
					case enumEditMode.Add:
						if(isFloor){
							Add(fixed_pos);
						}else{
							// Add stacks the new chip one chip height above the hit one.
							Add(hit.transform.position + new Vector3(0,Constants.fChipHeight,0));
						}
						break;
					case enumEditMode.Delete:
						if(!isFloor) Destroy(hit.transform.gameObject);
						break;
					}
				}
			}
		}
		
		//-------------------------------------------------------------------------------
		bool Add(Vector3 pos){
			if(selectionGridInt < 0) return false;

			// The selected preview's name picks the prefab under Chip/, so preview names must
			// match resource names; the new chip goes under the object named Chip.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Chip/" + m_List[selectionGridInt].name), pos, Quaternion.identity);
			obj.transform.localScale = Vector3.one;
			obj.name = Utils.DeleteCloneString(obj.name);

			obj.transform.parent = GameObject.Find("Chip").transform;

			return true;
		}

		//-------------------------------------------------------------------------------
		bool LoadResource(string folder){
			// Empty folder names are skipped and report false.
			if(folder == string.Empty) return false;

			Object[] list = Resources.LoadAll(folder, typeof(GameObject));

			int numList = list.GetLength(0);
			for(int i=0; i<numList; ++i){
				GameObject obj = (GameObject)Instantiate(list[i]);
				obj.name = Utils.DeleteCloneString(obj.name);
				// Each prefab becomes a 0.3-scale preview under Viewer, in the same order as the
				// GUI list rows.
				obj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				obj.transform.parent = Viewer.transform;
				m_List.Add (obj);
			}
			Debug.Log("LoadResource : " + folder + ","+numList.ToString ());

			return true;
		}

		//-------------------------------------------------------------------------------
		void OnGUI(){
			float screen_w = Screen.width;
			float screen_h = Screen.height;

			Vector3 viewportTopLeft = new Vector3(screen_w - 115, 0, 2);
			
			//表示のためのデータを用意
			string[] listStr = new string[Viewer.transform.childCount];
			for (int i = 0; i < m_List.Count; i++){
				listStr[i] = m_List[i].name;
				
				//スクロールさせるために現在の座標もセットしてあげる
				viewportTopLeft.y = -(i * 22 - screen_h - vScroll.y + 10) ;
				
				// A z of 2 places each preview 2 units in front of the camera.
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(viewportTopLeft);
				
				//Viewportの位置をSetする
				m_List[i].transform.position = worldPos;
			}

			vScroll = GUI.BeginScrollView(new Rect(screen_w - 100, 0, 100, screen_h), vScroll, new Rect(0, 0, 80, 1000), false, true);
			
			//一覧表示 インスペクタとは関係ない
			selectionGridInt= GUILayout.SelectionGrid(selectionGridInt, listStr, 1, (GUIStyle)"Toggle");

			GUI.EndScrollView();


			string[] list = new string[3]{ "Insert (I)",
				"Add (A)",
				"Delete (D)"
			};

			// The mode grid and the I, A and D keys write the same field, so either one switches
			// mode.
			m_editMode = (enumEditMode)GUI.SelectionGrid(new Rect(0, 0, 80, 60), (int)m_editMode, list, 1, (GUIStyle)"Toggle");
		}
	}
}
