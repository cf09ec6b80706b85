/*
 * Bar gauge that stays upright, clamps its horizontal scale to 0..1 as the fill ratio, and tints
 * its Image according to the EVENTS thresholds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec{
//ゲージ
public class Gauge : MonoBehaviour {
  public List<ColorEvent> EVENTS;
  private RectTransform rectTransform;
  private Image image;

  [System.Serializable]
  public class ColorEvent{
    public float T;
    public Color COLOR = Color.white;
  }

  void Awake(){
    rectTransform = gameObject.GetComponent<RectTransform>();
    image = gameObject.GetComponent<Image>();
  }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

  }
  void LateUpdate(){
    //カメラの回転の影響を受けない
    rectTransform.rotation = Quaternion.identity;

    rectTransform.localScale = new Vector3( Mathf.Clamp( rectTransform.localScale.x, 0, 1 ), 1, 0 );

    float r = rectTransform.localScale.x ;
    // Each event with T below the ratio sets its colour in list order, so the last match wins,
    // e.g. events at 0 (red) and 0.5 (green) with ratio 0.7 end green.
    EVENTS.ForEach( ( obj ) => {
      if( obj.T < r ){
        image.color = obj.COLOR;
      }
    });
  }



}
}
