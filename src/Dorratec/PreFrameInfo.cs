using UnityEngine;

namespace Dorratec
{
    /// <summary>
    /// フレーム前の情報を取得するクラス
    /// </summary>
    public class PreFrameInfo : MonoBehaviour
    {
        private Vector3         m_vPosition;
        private Vector3         m_vRotation;

        // Use this for initialization
        void Start()
        {
            // Seeds the stored values so a read before the first LateUpdate gets the start
            // position and rotation, not zero.
            m_vPosition = this.transform.position;
            m_vRotation = this.transform.eulerAngles;
        }
	
        void Update()
        {

        }

        /// <summary>
        /// LateUpdate runs after every Update, so a script reading pos during Update sees last
        /// frame's position.
        /// </summary>
        void LateUpdate()
        {
            m_vPosition = this.transform.position;
            m_vRotation = this.transform.eulerAngles;
        }

        public Vector3 pos
        {
            get
            {
                return m_vPosition;
            }
        }
        public Vector3 rot
        {
            get
            {
                return m_vRotation;
            }
        }
    }
}
