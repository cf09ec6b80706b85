/*
 * Makes one child "Player" AudioSource per clip at Start and plays one of them by index through
 * playA.
 */
using UnityEngine;

[System.Serializable]
public class __Notusing_sound_spawner : MonoBehaviour {

	public AudioClip[] Clips;
	
	private AudioSource[] audioSources;
	
	public float[] volume;
	
	// Use this for initialization
	void Start () {
		// The volume array must be at least as long as Clips, because volume[i] is read for each
		// clip.
		audioSources = new AudioSource[Clips.Length];
		for(int i=0;i<Clips.Length;i++){
			GameObject go = new GameObject("Player");
			go.transform.parent = gameObject.transform;
			audioSources[i] = go.AddComponent<AudioSource>();
			audioSources[i].clip = Clips[i];
			audioSources[i].volume = volume[i];

		}
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void playA(int i){
		if(audioSources[i] != null)audioSources[i].Play();
	}
}
