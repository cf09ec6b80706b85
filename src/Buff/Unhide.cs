using UnityEngine;

namespace Buff
{
	public class Unhide : MonoBehaviour
	{
		CanvasRenderer canvasRenderer;
	    
		void Awake()
		{
			canvasRenderer = GetComponent<CanvasRenderer>();
		}
	    // Use this for initialization
		void Start ()
		{
			// Spreads itself to every child, which then does the same, so the whole hierarchy is
			// covered.
			for(int i=0; i<transform.childCount; ++i){
				transform.GetChild(i).gameObject.AddComponent<Unhide>();
			}
			// It only stays on objects that have a CanvasRenderer, but it still adds itself to the
			// children first.
			if(!canvasRenderer){
				Destroy(this);
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
