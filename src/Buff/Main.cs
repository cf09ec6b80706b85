/*
 * Checks on wake-up that exactly one active Main exists, logging an error otherwise, and each
 * frame replaces vCameraOffset with a random vertical offset between -0.5 and 0.5.
 */
using UnityEngine;

namespace Buff
{
    public class Main : MonoBehaviour
    {
        public Vector3 vCameraOffset = Vector3.zero;

        // Use this for initialization
        void Awake()
        {
            if (FindObjectsOfType<Main>().Length != 1)
            {
                Debug.LogError("buff");
            }
        }
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {
            vCameraOffset = new Vector3(0.0f, Random.Range(-0.5f, 0.5f), 0.0f);
        }
        void LateUpdate()
        {

        }
    }
}
