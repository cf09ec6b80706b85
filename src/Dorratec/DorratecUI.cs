/*
 * Shows confirmation dialogs that callers drive by calling MessageBox with the same text each
 * frame. The first call builds a dialog from a Resources prefab, and later calls report its yes/ok
 * button. Dialogs live in one shared list and are matched by message text. Update marks a dialog
 * for deletion when its yes or no button is clicked, and LateUpdate then destroys and removes
 * every marked dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec
{
	internal class DorratecUI : MonoBehaviour
	{
		private static DorratecUI m_Instance = null;
		/// <summary>
		/// Returns the component already in the scene if there is one, otherwise instantiates the
		/// DorratecUI prefab from Resources, and caches the result after the first lookup.
		/// </summary>
		public static DorratecUI Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = FindObjectOfType(typeof(DorratecUI)) as DorratecUI;
					if (m_Instance == null)
					{
						GameObject g = Instantiate(Resources.Load("Dorratec/UI/DorratecUI")) as GameObject;
						m_Instance = g.GetComponent<DorratecUI>();
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Returns true only on a later call whose dialog's yes/ok button ButtonMgr reports clicked
		/// with "Next". The call that creates the dialog always returns false, and yn is read only
		/// on that call.
		/// </summary>
		public bool MessageBox(string msg, bool yn = false)
		{
			MessageBoxInfo msgBox = m_listMessageBox.Find(delegate(MessageBoxInfo mb){ return mb.msg == msg; });
			if (msgBox != null)
			{
				// Clearing the flag here means a click flagged in Update leads to removal in
				// LateUpdate only if no call with this text comes in between.
				msgBox.deleteFlag = false;
				if ((null != msgBox.btnYes) && ButtonMgr.Instance.Clicked(msgBox.btnYes, "Next"))
				{
					return true;
				}
			}
			else
			{
				MessageBoxInfo newMsgBox = new MessageBoxInfo();
				m_listMessageBox.Add(newMsgBox);
				newMsgBox.msg = msg;
				newMsgBox.yn = yn;
				newMsgBox.obj = Instantiate(Resources.Load<GameObject>("Buff_ins/UI/p_UI_commonConfirmWindow")) as GameObject;
				newMsgBox.obj.transform.SetParent(transform, false);
				Utils.FindChild(newMsgBox.obj.transform, "msgText").GetComponent<Text>().text = msg;
				Button button_yes = Utils.FindChild(newMsgBox.obj.transform, "button_yes").GetComponent<Button>();
				Button button_no = Utils.FindChild(newMsgBox.obj.transform, "button_no").GetComponent<Button>();
				Button button_ok = Utils.FindChild(newMsgBox.obj.transform, "button_ok").GetComponent<Button>();
				if (yn)
				{
					newMsgBox.btnYes = button_yes;
					newMsgBox.btnNo = button_no;
					button_ok.gameObject.SetActive(false);
				}
				else
				{
					newMsgBox.btnYes = button_ok;
					button_yes.gameObject.SetActive(false);
					button_no.gameObject.SetActive(false);
				}
				Instantiate(Resources.Load<GameObject>("Dorratec/Sound/SE_Message"));
			}
			return false;
		}

		void Update ()
		{

			m_listMessageBox.ForEach(delegate(MessageBoxInfo msgBox)
			{
				if (((null != msgBox.btnYes) && ButtonMgr.Instance.Clicked(msgBox.btnYes, "Prev")) ||
				    ((null != msgBox.btnNo) && ButtonMgr.Instance.Clicked(msgBox.btnNo, "Prev")))
				{
					msgBox.deleteFlag = true;
				}
			});

		}
		
		void LateUpdate()
		{
			// Walking backwards keeps the remaining indexes valid while RemoveAt shifts later
			// entries down.
			for (int i = m_listMessageBox.Count - 1;i >= 0; i--)
			{
				MessageBoxInfo msgBox = m_listMessageBox[i];
				if (msgBox.deleteFlag)
				{
					Destroy(msgBox.obj);
					m_listMessageBox.RemoveAt(i);
				}
			}
		}
		
		public int GetNumMessageBoxes()
		{
			return m_listMessageBox.Count;
		}
		
		class MessageBoxInfo
		{
			public GameObject obj = null;
			public string msg = string.Empty;
			public bool yn;
			public Button btnYes = null;
			public Button btnNo = null;
			public bool deleteFlag = false;
		}
		private List<MessageBoxInfo> m_listMessageBox = new List<MessageBoxInfo>();
	}
}
