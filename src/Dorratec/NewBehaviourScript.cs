/*
 * Moves the object along a direction at a set speed and destroys it about one second after it
 * starts.
 */
using UnityEngine;

namespace Dorratec
{
    //*************************
    // バレット
    //*************************
    public class NewBehaviourScript : MonoBehaviour
    {

        private Vector3 m_vDirection = Vector3.zero;			//進む向き
        private float m_fSpeed = 0.0f;						//飛んでいく速度
        private float m_fTime = 0.0f;						//タイマー

        void Start()
        {

        }
        void Update()
        {
            transform.position += m_vDirection * m_fSpeed * Utils.GetDeltaTime();
            // The timer is checked before it grows, so the object moves one more step in the frame
            // in which it is destroyed.
            if (m_fTime >= 1)
            {
                Destroy(this.gameObject);
            }

            m_fTime += Utils.GetDeltaTime();
        }
    }
}
