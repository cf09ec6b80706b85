/*
 * Removes its GameObject as soon as the component awakes.
 */
using UnityEngine;

namespace Dorratec{
public class DestroyOnAwake : MonoBehaviour {
  void Awake() {
    Destroy( gameObject );
  }

}
}
