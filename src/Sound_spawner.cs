/*
 * Creates one child AudioSource per clip when it starts and plays them by index through playA; the
 * volume array needs at least as many entries as Clips.
 */
using UnityEngine;

public class Sound_spawner : MonoBehaviour {

	public AudioClip[] Clips;
	private AudioSource[] audioSources;
	public float[] volume;

	// Use this for initialization
	public void Start () {
		audioSources = new AudioSource[Clips.Length];
		for (int i = 0; i < Clips.Length; i++)
		  {
			GameObject sound_Child = new GameObject("Player");
			sound_Child.transform.parent = this.gameObject.transform; // 指定オブジェクトを親に設定する
			audioSources[i] = sound_Child.AddComponent("AudioSource") as AudioSource;
			audioSources[i].clip = Clips[i];
			// For example, 0.8 with an SE volume of 0.5 gives 0.4; later changes to the SE volume
			// are not picked up.
			audioSources[i].volume = volume[i] * Dorratec.Common.GetSEVolume();
			
		}
	}


	public void playA(int i){

		if(audioSources[i] != null){
			audioSources [i].Play ();
		}
	}

}
