/*
 * Destroys its GameObject once LIFE seconds of frame time accumulate.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour {
  float t = 0;
  public float LIFE = 1;

  void Update(){
    t += Time.deltaTime;
    if (t >= LIFE) {
      Destroy(gameObject);
    }
  }

}
