using UnityEngine;

[ExecuteInEditMode]
public class EffectPlayer : MonoBehaviour {
  public float time = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    // Advances a fixed 1/60 per Update, regardless of the real frame time.
    time += 1.0f / 60.0f;
	}
}
