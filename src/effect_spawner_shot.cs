/*
 * Spawns one instance at this position with the given transform's rotation and parents it to that
 * transform.
 */
using UnityEngine;

[System.Serializable]
public class effect_spawner_shot : MonoBehaviour {
	
	public GameObject instance;
	
	public void createEffect(Transform parent){
		GameObject ins = Instantiate(instance, transform.position , Quaternion.Euler(parent.eulerAngles)) as GameObject;
		ins.transform.parent = parent ;
	}
	
	public void dummy(){}

}
