/*
 * Spawns character prefabs one per key press into eleven fixed slots and plays legacy animation
 * clips on them together. Start fills parallel arrays that share an index: charPath, charCode and
 * pos, with instance holding each slot's spawned object. Key 1 fills the current slot and advances
 * it. Keys 2 to 4 play one clip on every slot, so they expect all eleven slots to hold an
 * instance.
 */
using UnityEngine;

public class summonTest : MonoBehaviour {
	public GameObject soundInstance;
	public string[] charPath;
	public string[] charCode;
	public int numCreated;
	public GameObject[] instance;
	public Vector3[] pos;
	
	void Start () {
		charPath = new string[] {
			"Buff_ins/char/rmu/P_char_rmu",
			"Buff_ins/char/mrs/P_char_mrs",
			"Buff_ins/char/rml/P_char_rml",
			"Buff_ins/char/alc/P_char_alc",
			"Buff_ins/char/yam/P_char_yam",
			"Buff_ins/char/sha/P_char_sha",
			"Buff_ins/char/ntr/P_char_ntr",
			"Buff_ins/char/ykr/P_char_ykr",
			"Buff_ins/char/ten/P_char_ten",
			"Buff_ins/char/sky/P_char_sky",
			"Buff_ins/char/pch/P_char_pch"
		};
		charCode = new string[] {
			"rmu",
			"mrs",
			"rml",
			"alc",
			"yam",
			"sha",
			"ntr",
			"ykr",
			"ten",
			"sky",
			"pch"
		};
		instance = new GameObject[11];
		numCreated = 0;
		pos = new Vector3[11];
		// Slots form rows of three at x = -1, 0, 1 with y fixed at 2, stepping z from -4 to -1;
		// the last row has two slots.
		pos[0] = new Vector3(-1,2,-4);
		pos[1] = new Vector3(0,2,-4);
		pos[2] = new Vector3(1,2,-4);
		
		pos[3] = new Vector3(-1,2,-3);
		pos[4] = new Vector3(0,2,-3);
		pos[5] = new Vector3(1,2,-3);
		
		pos[6] = new Vector3(-1,2,-2);
		pos[7] = new Vector3(0,2,-2);
		pos[8] = new Vector3(1,2,-2);
		
		pos[9] = new Vector3(-1,2,-1);
		pos[10] = new Vector3(0,2,-1);
		
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			// Destroying the slot's previous occupant keeps at most one character per slot once
			// the counter wraps.
			if (instance[numCreated]) Destroy(instance[numCreated]);

			instance[numCreated] = Instantiate(Resources.Load(charPath[numCreated],typeof(GameObject)), pos[numCreated], Quaternion.identity) as GameObject;
			
			if (soundInstance){
			}
			soundInstance = Instantiate(Resources.Load("Buff_ins/effect/char/com/dm00/P_efc_com_dm00",typeof(GameObject)), pos[numCreated],Quaternion.identity) as GameObject;

			numCreated++;
			// After slot 10 is filled the counter goes 10 → 11 → 0, so the twelfth press replaces
			// slot 0.
			if (numCreated >10) numCreated = 0;
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			for (var i = 0; i < 11; i++) {
				if (i != 99) {
					// The child is looked up by the slot's code, e.g. slot 0 looks for "rmu".
					var go  = instance[i].transform.FindChild(charCode[i]).gameObject;
					go.animation.Play("mv00");
				}
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha3)) {
			for (var i = 0; i < 11; i++) {
						var go  = instance[i].transform.FindChild(charCode[i]).gameObject;
						go.animation.Play("st00");
				}
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha4)) {
			for (var i = 0; i < 11; i++) {
						var go  = instance[i].transform.FindChild(charCode[i]).gameObject;
						go.animation.Play("dm00");
				}
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha8)) {
				var go  = instance[0].transform.FindChild(charCode[0]).gameObject;
				// Indexing animation by clip name gives that clip's AnimationState for slot 0.
				var state = go.animation["st00"];
				print(state.weight);

		}
	}
}
