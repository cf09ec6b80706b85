/*
 * Animates a panel opening and closing by easing its vertical scale each frame toward a target.
 * Open re-activates the object and aims at full size, Close aims at flat, and Update deactivates
 * the object once it is nearly flat.
 */
using UnityEngine;

namespace Dorratec
{
	public class Window : MonoBehaviour
	{
		private enum State
		{
			OPEN,			//開き中
			CLOSE,			//閉じ中
		}

		private State	m_eState = State.CLOSE;

		#region MonoBehaviour methods.

		private void Start()
		{
			transform.localScale = new Vector3(1f, 0.0f, 1f);
		}

		private void Update()
		{

			switch( m_eState )
			{
				//開く動作
				case State.OPEN:
				{
					Vector3 scale = transform.localScale;
					scale = Vector3.Lerp( scale, Vector3.one, 0.2f );
					transform.localScale = scale;
					break;
				}
				//閉じる動作
				case State.CLOSE:
				{
					Vector3 scale = transform.localScale;
					scale = Vector3.Lerp( scale, new Vector3(1f, 0.0f, 1f), 0.2f );
					transform.localScale = scale;
					// Lerp only approaches zero, so this cutoff is what ends a close; from 1 at
					// 0.2 per frame it takes about 21 frames.
					if( scale.y < 0.01f ){ gameObject.SetActive(false); }
					break;
				}
			}
		}
		#endregion

		#region Public methods.
		public void Open()
		{
			gameObject.SetActive(true);
			m_eState    = State.OPEN;
		}

		public void Close()
		{
			m_eState    = State.CLOSE;
		}

		public bool IsClosed()
		{
			return	m_eState == State.CLOSE;
		}
		#endregion
	}
}
