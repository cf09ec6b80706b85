/*
 * Steps through a list of sprite, title and description entries and shows the current one on child
 * UI elements. Entries are added with Add, and the caller moves the index with SetIndex, often
 * using GetNext or GetPrev. Each Update clamps the index, redraws the image and texts, and plays a
 * select sound whenever the index differs from the previous frame's.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec
{
	public class Selector : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			m_img = Utils.FindChild(transform, "Image").GetComponent<Image>();
			// The title text is optional, while the image and the description text must exist as
			// children.
			var text = Utils.FindChild(transform, "Text");
			if (text)
			{
				m_textTitle = text.GetComponent<Text>();
			}
			m_textDescription = Utils.FindChild(transform, "text_description").GetComponent<Text>();

			m_LeftButton  = transform.FindChild("Left") .gameObject.GetComponent<Button>();
			m_RightButton = transform.FindChild("Right").gameObject.GetComponent<Button>();
		}
		
		// Update is called once per frame
		void Update ()
		{
			SetIndex(m_nIndex);

			if (m_Elements.Count > 0)
			{
				m_img.sprite = m_Elements[m_nIndex].sprite;
				if (m_textTitle)
				{
					m_textTitle.text = m_Elements[m_nIndex].title;
				}
				m_textDescription.text = m_Elements[m_nIndex].description;
			}

			// m_nPreFrameIndex starts at 0, so an index left at 0 plays no sound on the first
			// frame.
			if (m_nIndex != m_nPreFrameIndex)
			{
				Instantiate(Resources.Load<GameObject>("Dorratec/Sound/SE_Select"));
			}
			m_nPreFrameIndex = m_nIndex;
		}
		
		void LateUpdate ()
		{
			
		}
		
		public int GetIndex()
		{
			return m_nIndex;
		}
		public void SetIndex(int n)
		{
			m_nIndex = Mathf.Clamp(n,0,m_Elements.Count-1);
		}
		public int GetListCount()
		{
			return m_Elements.Count;
		}
		/// <summary>
		/// Entries whose sprite cannot be loaded are skipped, so the list can be shorter than the
		/// number of Add calls.
		/// </summary>
		public void Add (string spritePath,string title, string description)
		{
			var loadsprite = Resources.Load<Sprite>(spritePath);
			if (loadsprite != null)
			{
				var element = new Element();
				element.sprite = loadsprite;
				element.title = title;
				element.description = description;
				m_Elements.Add(element);
			}
			else
			{
				Debug.LogError("Can not load : " + spritePath);
			}
		}
		public void SetInteractable(bool b)
		{
			transform.FindChild("Left") .gameObject.GetComponent<Button>().interactable = b;
			transform.FindChild("Right").gameObject.GetComponent<Button>().interactable = b;
		}

		public bool ClickedLeft()
		{
			return ButtonMgr.Instance.Clicked(m_LeftButton, "");
		}
		public bool ClickedRight()
		{
			return ButtonMgr.Instance.Clicked(m_RightButton, "");
		}

		private class Element
		{
			public Sprite sprite;
			public string title;
			public string description;
		}

		private Image m_img;
		private Text m_textTitle;
		private Text m_textDescription;
		private Button m_LeftButton;
		private Button m_RightButton;
		private List<Element> m_Elements = new List<Element>();
		private int m_nIndex;
		private int m_nPreFrameIndex;

		/// <summary>
		/// Wraps around without changing the index: with three entries, index 2 gives 0 here, and
		/// GetPrev at index 0 gives 2.
		/// </summary>
		public int GetNext()
		{
			return ((m_nIndex+1)>m_Elements.Count-1) ? 0 : (m_nIndex+1);
			}
		public int GetPrev()
		{
			return ((m_nIndex-1)<0) ? m_Elements.Count-1 : (m_nIndex-1);
			}
	}
}
