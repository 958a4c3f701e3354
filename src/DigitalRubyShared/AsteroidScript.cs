/*
 * Destroys its own game object once no camera renders it; Start and Update do nothing.
 */
using UnityEngine;

namespace DigitalRubyShared
{
    public class AsteroidScript : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnBecameInvisible()
        {
            Object.Destroy(this.gameObject);
        }
    }
}
