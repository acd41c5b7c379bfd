/*
 * Owns at most one on-screen tutorial gesture animation, created from one of three serialized
 * prefabs. CreateGesture removes any existing gesture, instantiates the prefab for the requested
 * type and parents it under this object at the given local position. Tutorial steps reach it
 * through the tutorial manager to show and remove hints.
 */
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tutorial
{
    public class GestureManager : MonoBehaviour
    {
        public enum GestureType
        {
            Swipe,
            Move,
            Button
        }
        
        [SerializeField] private GameObject _swipeGesturePref;
        [SerializeField] private GameObject _moveGesturePref;
        [SerializeField] private GameObject _buttonGesturePref;

        private GameObject _actualGesture;


        public void CreateGesture(GestureType type, Vector3 localPosition)
        {
            // Removing the old gesture first ensures there is never more than one on screen.
            DeleteGesture();
            switch (type)
            {
                case (GestureType.Swipe):
                    _actualGesture = Object.Instantiate(_swipeGesturePref);
                    break;
                case (GestureType.Move):
                    _actualGesture = Object.Instantiate(_moveGesturePref);
                    break;
                case (GestureType.Button):
                    _actualGesture = Object.Instantiate(_buttonGesturePref);
                    break;
            }   
            // Parenting to this transform before setting localPosition makes the position relative
            // to the gesture manager, not the world.
            _actualGesture.transform.SetParent(transform);
            _actualGesture.transform.localPosition = localPosition;
        }

        public void DeleteGesture()
        {
            // The null check makes repeated calls harmless, since steps call this on Exit whether
            // or not they created a gesture.
            if (_actualGesture != null)
                Destroy(_actualGesture);
        }
        
        public bool IsGestureOnScene()
        {
            return _actualGesture != null;
        }
    }
}
