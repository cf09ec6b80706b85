using UnityEngine;

public class playAnim : MonoBehaviour {
	public Animator animator;
	// Use this for initialization
	void Start () {
		// Start needs an Animator on this object to play the logo clip.
		animator = GetComponent(typeof(Animator)) as Animator;
		animator.Play("anim_UI_logo");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
