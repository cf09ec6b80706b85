using UnityEngine;

namespace Dorratec {
    public class Billboard : MonoBehaviour {

        /// <summary>
        /// When left unset it falls back to the main camera in Start.
        /// </summary>
        public Transform target
        {
            get;
            set;
        }

        // Use this for initialization
        void Start()
        {
            if (target == null)
            {
                target = Camera.main.transform;
            }
        }

        // Update is called once per frame
        void Update()
        {
            transform.LookAt(target.position);
        }
    }
}
