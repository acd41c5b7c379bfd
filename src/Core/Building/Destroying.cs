/*
 * Replaces this building piece with a debris prefab. Destroy starts a one-shot coroutine that
 * removes the piece from Stability, spawns _destroyPref at the same position and rotation,
 * destroys this object and removes the debris after _destroyObjLifeTime seconds.
 */
using System.Collections;
using UnityEngine;

namespace Core.Building
{
    [RequireComponent(typeof(Stability))]
    public class Destroying : MonoBehaviour
    {
        [SerializeField] private GameObject _destroyPref;
        [SerializeField] private float _destroyObjLifeTime = 5f;

        private Stability _stability;
        private IEnumerator _destroyAfterFrame;

        private void Start()
        {
            _stability = GetComponent<Stability>();
        }

        [ContextMenu("Destroy")]
        public void Destroy()
        {
            // Keeping the enumerator means repeated Destroy calls start the coroutine only once.
            if (_destroyAfterFrame == null)
            {
                _destroyAfterFrame = DestroyAfterFrame();
                StartCoroutine(_destroyAfterFrame);
            }
        }

        public IEnumerator DestroyAfterFrame()
        {
            // _stability is assigned in Start, so it is still null if Destroy runs before Start
            // has.
            if (_stability != null)
            {
                _stability.Remove();
            }

            GameObject destroyDeetalObj = Instantiate(_destroyPref);
            destroyDeetalObj.transform.position = transform.position;
            destroyDeetalObj.transform.rotation = transform.rotation;
            Destroy(gameObject);
            Destroy(destroyDeetalObj, _destroyObjLifeTime);
            yield return null;
        }
    }
}
