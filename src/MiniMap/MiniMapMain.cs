/*
 * Lays out minimap markers relative to an origin marker on a UI panel. Awake makes the component
 * the static Instance and measures the panel: its center in canvas units, its radius, its
 * half-size offset and the squared distance within which markers show. Receivers register their
 * MiniMapUnit objects through AddToMarkersList, and one becomes the origin. Each frame, Update
 * asks every unit to place itself relative to that origin, and OnEnable makes sure the main camera
 * carries an origin receiver.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace MiniMap
{
    public class MiniMapMain : MonoBehaviour
    {
        [SerializeField] public Material _materialForMiniMapUnit;

        public Vector2 Center;
        public float Radius;
        public float ScaleFactor;

        [System.NonSerialized] public float SqrRadiusToShow;

        [SerializeField] private float _scale = 5;

        private List<MiniMapUnit> _units = new List<MiniMapUnit>();
        private MiniMapUnit _originUnit;

        private RectTransform _rectTrans;
        private Vector2 _offsetPos;

        public static MiniMapMain Instance;

        private void Awake()
        {
            Instance = this;

            _rectTrans = GetComponent<RectTransform>();

            // ScaleFactor must be set before Center, because RectTransformToScreenSpace divides by
            // Instance.ScaleFactor.
            ScaleFactor = transform.GetComponentInParent<Canvas>().scaleFactor;

            Center = RectTransformToScreenSpace(_rectTrans);

            Radius = _rectTrans.rect.width / 2;


            _offsetPos.x = _rectTrans.rect.width * 0.5f;
            _offsetPos.y = _rectTrans.rect.height * 0.5f;

            // Example: a 200-wide panel with _scale 5 gives Radius 100, then 100 / 5 = 20, and
            // SqrRadiusToShow 400.
            SqrRadiusToShow = Radius / _scale;
            SqrRadiusToShow *= SqrRadiusToShow;
        }

        private void OnEnable()
        {
            StartCoroutine(CheckCamera());
        }

        IEnumerator CheckCamera()
        {
            // Waits one frame at a time until a camera tagged MainCamera exists.
            while (Camera.main == null)
            {
                yield return null;
            }
            if (Camera.main.gameObject.GetComponent<MiniMapReceiver>() == null)
            {
                MiniMapReceiver miniMapReceiver = Camera.main.gameObject.AddComponent<MiniMapReceiver>();
                miniMapReceiver._isOrigin = true;
                miniMapReceiver._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("pers");
            }
        }

        /// <summary>
        /// Subtracts half the rect's scaled size from its position, shifts the origin to the screen
        /// center and divides by the canvas scale. Example: on a 1920x1080 screen, a 200x200 rect
        /// at (1800, 900) with scale 1 gives (1700, 800) - (960, 540) = (740, 260).
        /// </summary>
        private static Vector2 RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);

            Vector2 result = new Vector2(transform.position.x, transform.position.y) -
                (new Vector2(size.x, size.y) * 0.5f);

            result.x += -Screen.width / 2f;
            result.y += -Screen.height / 2f;

            result = result / Instance.ScaleFactor;
            return result;
        }

        private void Update()
        {
            // Nothing moves until a receiver has set an origin, and null entries in the list are
            // skipped.
            if (_originUnit != null)
            {
                for (int i = 0; i < _units.Count; i++)
                {
                    _units[i]?.SetRectTrans(_originUnit, -_offsetPos, _scale);
                }
            }
        }

        #region publics

        public void AddToMarkersList(MiniMapUnit unit)
        {
            _units.Add(unit);
        }

        public void RemoveFromMarkersList(MiniMapUnit unit)
        {
            _units.Remove(unit);
        }

        public void SetNewOrigin(MiniMapUnit unit)
        {
            _originUnit = unit;
        }

        #endregion
    }
}
