/*
 * Clickable unit icon. Init stores a unit key, Update looks that key up in GameSettings.m_UnitData
 * each frame and shows the entry's icon texture, and IsClicked reports clicks through ButtonMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dorratec{
public class Icon : MonoBehaviour {
  private string m_Key;
  private Button m_Btn;
  private RawImage m_Image;

  private List<Texture> m_Sprites = new List<Texture>();

  public void Init( string key ){
    m_Key = key;
  }
  public string GetKey(){
    return m_Key;
  }

	// Use this for initialization
	void Start () {
    m_Btn = gameObject.GetComponent<Button>();
    m_Image = Utils.FindChild( transform, "icon_image" ).GetComponent<RawImage>();
	}
	
	// Update is called once per frame
	void Update () {
    // Looked up every frame, so changes in the unit data show without calling Init again; an
    // unknown key leaves the texture as it is.
    GameSettings.UnitData data = GameSettings.m_UnitData.Find( ( GameSettings.UnitData obj ) => {
      return obj.key == m_Key;
    });
    if( data != null ){
      m_Image.texture = data.GetIconTexture();
    }
	}

  //クリックしている？
  public bool IsClicked(){
    if( m_Btn ){
      return ButtonMgr.Instance.Clicked( m_Btn, "Next" );
    }
    return false;
  }

}

}
