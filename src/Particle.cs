using UnityEngine;

// パーティクル管理スクリプト
public class Particle : MonoBehaviour {

    void Start()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        // 再生中で無いパーティクルは破棄
        if (!particleSystem.IsAlive())
        {
            // Removes the whole object once the system has finished playing.
            Destroy(gameObject);
        }
    }
}
