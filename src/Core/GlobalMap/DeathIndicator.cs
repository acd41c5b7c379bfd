/*
 * Shows a countdown marker over the island where the player's corpse lies, tracking the island's
 * screen position each frame. It also owns a single static map pointer for that island, which
 * IslandPointerModifier reads. While death info exists and the corpse timer is positive, the
 * content is shown, the timer text is updated, and the follow target and pointer are created once.
 * Otherwise it hides, restores its original parent, and removes the pointer.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace Core.GlobalMap
{
    public class DeathIndicator : MonoBehaviour
    {
        [SerializeField] private GameObject _content;
        [SerializeField] private TextMeshProUGUI _timer;
        [SerializeField] private Sprite _deathIcon;
        
        private IslandObjectsModule _islandObjectsModule;
        /// <summary>
        /// This is shared across all instances. Only this class sets it, and IslandPointerModifier
        /// checks it.
        /// </summary>
        public static GlobalMapObjectPointer Pointer { get; private set; }
        [SerializeField] private Vector3 _offset;
        private Transform _parent;
        private Transform _followTransform;
        private float _scaleFactor;

        private void Start()
        {
            // The canvas scale factor is cached so the screen-space offset keeps the same visual
            // size at any UI scale.
            _scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            _parent = transform.parent;
        }
        
        private void Update()
        {
            if (_islandObjectsModule == null)
            {
                // The module is fetched lazily on the first Update.
                _islandObjectsModule =
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
            }
            
            PlayerDieInfo diePosInfo = _islandObjectsModule.GetDieInfo();

            // No death, or an expired corpse timer, clears everything including the static
            // pointer.
            if (diePosInfo == null || _islandObjectsModule.GetSecondsForCorpAlive() <= 0)
            {
                _content.SetActive(false);
                transform.SetParent(_parent);
                _followTransform = null;
                if (Pointer != null)
                {
                    Pointer.Remove();
                    Pointer = null;
                }
            }
            else
            {
                _content.SetActive(true);
                // The timer shows minutes, a colon and two-digit seconds. The home location shows
                // an infinity sign instead.
                _timer.text = diePosInfo.IslandName != "HomeLocation"
                    ? $"{_islandObjectsModule.GetSecondsForCorpAlive() / 60}:{(_islandObjectsModule.GetSecondsForCorpAlive() % 60).ToString("00")}"
                    : "∞";
                if (_followTransform == null)
                {
                    // The island name is mapped through IslandNamesToSceneMap before the island
                    // lookup.
                    _followTransform = TravelManager.instance
                        .GetIslandByName(AreaIsland.IslandNamesToSceneMap[diePosInfo.IslandName]).transform;
                }

                if (Pointer == null)
                {
                    Pointer = GlobalMapObjectPointer.Get();
                    Pointer.SetPointer(TravelManager.instance
                        .GetIslandByName(AreaIsland.IslandNamesToSceneMap[diePosInfo.IslandName]).transform, _deathIcon,new Vector3(0,3,0));
                }
            }

            if (_followTransform != null)
            {
                // The indicator is placed at the island's screen point plus the offset, scaled by
                // the canvas factor.
                transform.position = Camera.main.WorldToScreenPoint(_followTransform.position) + (this._offset * _scaleFactor);
            }
        }
    }
}
