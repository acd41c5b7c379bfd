/*
 * Attaches a minimap marker to its GameObject and keeps it registered with MiniMapMain.Instance.
 * Start and each later enable create the marker under the map, bind it to this transform, claim
 * the origin if flagged and add it to the map's list. Disabling deletes the marker and removes it
 * from the list, and GetMiniMapSprite serves marker sprites from a static atlas loaded on first
 * use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniMap
{
    public class MiniMapReceiver : MonoBehaviour
    {
        [SerializeField] public MiniMapUnit _mapUnit = new MiniMapUnit();
        [SerializeField] public bool _isOrigin;

        [SerializeField] private float _rotationOffset = 0;

        /// <summary>
        /// Read from the static Instance on every access, so it is null until a MiniMapMain has run
        /// Awake.
        /// </summary>
        private MiniMapMain _mapMain
        {
            get
            {
                return MiniMapMain.Instance;
            }
        }

        private static Dictionary<string, Sprite> _minimapAtlas;

        private bool _started;

        void Start()
        {
            _mapUnit.CreateRectTrans(_mapMain.transform, _mapMain._materialForMiniMapUnit, _mapMain.Center, _mapMain.Radius);

            _mapUnit.SetTrans(transform);

            if (_isOrigin)
            {
                _mapMain.SetNewOrigin(_mapUnit);
            }

            _mapMain.AddToMarkersList(_mapUnit);

            _started = true;
        }

        void OnEnable()
        {
            // Unity runs the first OnEnable before Start, so that call is skipped and Start does
            // the setup; without this guard the unit would be registered twice.
            if (!_started)
            {
                return;
            }

            _mapUnit.CreateRectTrans(_mapMain.transform, _mapMain._materialForMiniMapUnit, _mapMain.Center, _mapMain.Radius);

            _mapUnit.SetTrans(transform);

            if (_isOrigin)
            {
                _mapMain.SetNewOrigin(_mapUnit);
            }

            _mapMain.AddToMarkersList(_mapUnit);
        }

        void OnDisable()
        {
            RemoveMarker();
        }

        public void RemoveMarker()
        {
            _mapUnit.DeleteRectTrans();

            // The map may be gone by the time this object is disabled, so deregistering is skipped
            // then.
            if (_mapMain != null)
            {
                _mapMain.RemoveFromMarkersList(_mapUnit);
            }
        }

        public void UnenablePointer()
        {
            _mapUnit.UnenablePointer();
        }

        public void Reset()
        {
            // Removes the existing marker first so re-creating it leaves no duplicate entry in the
            // map's list.
            OnDisable();

            _mapUnit.CreateRectTrans(_mapMain.transform, _mapMain._materialForMiniMapUnit, _mapMain.Center, _mapMain.Radius);

            _mapUnit.SetTrans(transform);

            if (_isOrigin)
            {
                _mapMain.SetNewOrigin(_mapUnit);
            }

            _mapMain.AddToMarkersList(_mapUnit);
        }

        public static Sprite GetMiniMapSprite(string name)
        {
            // The atlas loads once, and the dictionary is reused afterwards even if it came back
            // empty. Dictionary.Add throws if two sprites share a name, and an unknown name
            // returns null.
            if (_minimapAtlas == null)
            {
                Sprite[] loadetSprites = Resources.LoadAll<Sprite>("Atlasses/minimapAtlas");

                _minimapAtlas = new Dictionary<string, Sprite>();
                foreach (Sprite sprite in loadetSprites)
                {
                    _minimapAtlas.Add(sprite.name, sprite);
                }
            }

            if (_minimapAtlas.ContainsKey(name))
            {
                return _minimapAtlas[name];
            }

            return null;
        }
    }
}
