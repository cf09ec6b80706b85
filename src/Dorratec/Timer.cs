/*
 * Per-key interval gate: Check lets an action through at most once per interval for each key,
 * measured with Time.time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dorratec {
	public class Timer : MonoBehaviour {

		public class CTime {
			public string key = null;
			public float time = 0;
			public float timer = 0;
		}
		List<CTime> list = new List<CTime>();
		
		// timeの間隔が経過していたらtrue
		public bool Check(string key, float time) {
			float t = Time.time;
			
			bool found = false;
			for(int i=0; i < list.Count; ++i){
				CTime data = list[i];
				if(key == data.key){
					found = true;
					// The interval from a key's first call is kept, and later time arguments are
					// ignored. With an interval of 1, calls return true at 0, false at 0.5 and
					// true at 1.2.
					if(data.time <= t - data.timer){
						data.timer = t;
						return true;
					}
					break;
				}
			}
			
			if(!found){
				CTime data = new CTime();
				data.key = key;
				data.time = time;
				data.timer = t;
				list.Add(data);
				return true;
			}
			
			return false;
		}
		
		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}
	}
}
