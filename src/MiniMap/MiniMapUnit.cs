/*
 * Places one tracked object's icon on a minimap relative to a reference unit. CreateRectTrans
 * builds the icon Image, an optional pointer child and the mask, and it must run before
 * SetRectTrans. SetTrans supplies the world Transform that both units need. Each SetRectTrans call
 * takes the XZ offset from the reference, turns it by the reference's yaw and scales it into map
 * space. The icon shows only within range, while an enabled pointer keeps the icon clamped to the
 * edge and fades in beyond range.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniMap
{
    [System.Serializable]
    public class MiniMapUnit
    {
        [SerializeField] private Vector2 _size = Vector2.one * 50;
        [SerializeField] private Vector2 _pointerSize = Vector2.one * 50;
        [SerializeField] public bool _isLockRotation = false;
        [SerializeField] public Sprite _sprite;
        [SerializeField] private bool _drawPointer = false;
        [SerializeField] private Sprite _pointerSprite;

        private Transform _unitTrans;
        private Vector2 _newPos;
        private Vector2 _deltaPos;
        private Vector3 _oldPos;
        private RectTransform _rectTrans;
        private float _showSqrtRadius;
        private float _showRadius;
        private Image _image;
        private Image _pointerImage;
        private RectTransform _pointerTrans;
        private Color _pointerColor;
        private float _pointerColorAlpha;
        private Vector2 _oldPointerPos;
        private float _pointerSqrtRadius;
        private float _pointerRadius;
        /// <summary>
        /// Squared world distance to the reference unit, written by SetRectTrans.
        /// </summary>
        public float SqrMagnitude;

        public void CreateRectTrans(Transform parent, Material mat, Vector2 center, float size)
        {
            // Without a sprite, the icon of the first ToolsGameItem definition is used.
            if (_sprite == null)
                _sprite = ConcreteSharedLogic.src.Items.Definitions.GetAll<ConcreteSharedLogic.src.Items.ToolsGameItem>()[0].LoadIcon();

            GameObject imageObj = new GameObject(string.Empty);
            _rectTrans = imageObj.AddComponent<RectTransform>();

            _rectTrans.SetParent(parent);
            _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x * MiniMapMain.Instance.ScaleFactor);
            _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y * MiniMapMain.Instance.ScaleFactor);
            _image = _rectTrans.gameObject.AddComponent<Image>();
            _image.sprite = _sprite;
            _image.material = mat;
            _image.raycastTarget = false;
            // The material's radius and fade length split size 70/30 around center.
            mat.SetFloat("_Radius", size * 0.7f);
            mat.SetFloat("_ToAlphaLength", size * 0.3f);

            mat.SetVector("_CenterPos", center);
            _image.preserveAspect = true;

            // Show threshold compared against squared distances: the main's SqrRadiusToShow plus
            // the icon's diagonal length in UI units. Its square root is the clamp length used
            // when pointing.
            _showSqrtRadius = MiniMapMain.Instance.SqrRadiusToShow + Mathf.Sqrt(_rectTrans.sizeDelta.x * _rectTrans.sizeDelta.x + _rectTrans.sizeDelta.y * _rectTrans.sizeDelta.y);
            _showRadius = Mathf.Sqrt(_showSqrtRadius);

            if (_drawPointer)
            {
                GameObject pointerObj = new GameObject("pointer");
                RectTransform pointerRect = pointerObj.AddComponent<RectTransform>();
                pointerRect.SetParent(_rectTrans);

                Image pointerImage = pointerRect.gameObject.AddComponent<Image>();
                pointerImage.raycastTarget = false;
                pointerImage.sprite = _pointerSprite;

                _pointerImage = pointerImage;
                _pointerTrans = pointerRect;
                _pointerTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _pointerSize.x * MiniMapMain.Instance.ScaleFactor);
                _pointerTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _pointerSize.y * MiniMapMain.Instance.ScaleFactor);
                _pointerColor = Color.white;
                _pointerColor.a = 0;
                _pointerImage.enabled = false;
                _pointerImage.preserveAspect = true;

                _pointerSqrtRadius = MiniMapMain.Instance.SqrRadiusToShow + Mathf.Sqrt(_pointerTrans.sizeDelta.x * _pointerTrans.sizeDelta.x + _pointerTrans.sizeDelta.y * _pointerTrans.sizeDelta.y);
                _pointerRadius = Mathf.Sqrt(_pointerSqrtRadius);
            }

            // The Mask is added after the Image it uses, so the pointer child is clipped to the
            // icon's sprite.
            imageObj.AddComponent<Mask>();
        }

        public void SetTrans(Transform trans)
        {
            _unitTrans = trans;
        }

        public void DeleteRectTrans()
        {
            if (_rectTrans != null)
                Object.Destroy(_rectTrans.gameObject);
        }

        public void SetRectTrans(MiniMapUnit originUnit, Vector2 offsetPos, float scale)
        {
            // Returns early until SetTrans has been called on both units and CreateRectTrans has
            // run.
            if (originUnit == null || originUnit._unitTrans == null || _unitTrans == null || _rectTrans == null)
            {
                return;
            }

            SqrMagnitude = (originUnit._unitTrans.position - _unitTrans.position).sqrMagnitude;
            bool inArea = SqrMagnitude <= _showSqrtRadius;
            if (_image != null)
                _image.enabled = inArea;
            // Out of range and with no pointer, the hidden icon keeps its last position.
            if (!inArea && !_drawPointer)
                return;

            float angle = originUnit._unitTrans.eulerAngles.y * Mathf.Deg2Rad;

            _deltaPos = new Vector2(_unitTrans.position.x, _unitTrans.position.z) - new Vector2(originUnit._unitTrans.position.x, originUnit._unitTrans.position.z);
            // For example, a _showRadius of 10 and an offset of (30, 40) clamp to (6, 8), which
            // pins the icon at the edge.
            if (_drawPointer)
                _deltaPos = Vector3.ClampMagnitude(_deltaPos, _showRadius);

            // Turns the offset by the reference's yaw so the map rotates with it; at 90 degrees,
            // (1, 0) becomes (0, 1).
            _newPos.x = _deltaPos.x * Mathf.Cos(angle) - _deltaPos.y * Mathf.Sin(angle);
            _newPos.y = _deltaPos.y * Mathf.Cos(angle) + _deltaPos.x * Mathf.Sin(angle);
            _newPos *= scale;

            _rectTrans.localPosition = _newPos + offsetPos;

            // Otherwise the icon turns by the yaw difference between the two units, so its heading
            // stays correct on the rotating map.
            if (_isLockRotation)
                _rectTrans.localEulerAngles = Vector3.zero;
            else
                _rectTrans.localEulerAngles = Mathf.DeltaAngle(_unitTrans.eulerAngles.y, originUnit._unitTrans.eulerAngles.y) * Vector3.forward;

            if (_drawPointer)
            {
                if (_pointerImage.enabled)
                {
                    Vector2 normal = _rectTrans.anchoredPosition.normalized;
                    float mag = _rectTrans.anchoredPosition.magnitude;
                    // Pushes the pointer outward from the icon so that, measured from the anchor
                    // origin, it lies at scale * _pointerRadius along the icon's direction. The
                    // inverse rotation cancels the icon's own spin, because the pointer is its
                    // child.
                    Vector2 pos = normal * (scale * _pointerRadius - mag);
                    _pointerTrans.anchoredPosition = Quaternion.Inverse(_rectTrans.localRotation) * pos;
                }


                // Lerp clamps the result: alpha stays 0 up to _pointerSqrtRadius and reaches 1 at
                // 1.5 times it. With a value of 100, a SqrMagnitude of 125 gives 0.5.
                _pointerColor.a = Mathf.Lerp(0, 1, (SqrMagnitude - _pointerSqrtRadius) / (_pointerSqrtRadius * 0.5f));

                // Once enabled, the pointer is not disabled here; only UnenablePointer turns it
                // off.
                if (!inArea)
                {
                    _pointerImage.enabled = true;
                }

                _pointerImage.color = _pointerColor;

                if (_pointerImage.enabled)
                {
                    float angleZ = Vector2.SignedAngle(Vector2.up, _rectTrans.anchoredPosition);
                    // Points along the icon's direction from the origin, minus the icon rotation
                    // that the child inherits.
                    _pointerTrans.localEulerAngles = Vector3.forward * angleZ - _rectTrans.localEulerAngles;
                }
            }
        }

        /// <summary>
        /// Also clears _drawPointer, so later SetRectTrans calls skip the clamp and the pointer
        /// work and simply hide out-of-range icons.
        /// </summary>
        public void UnenablePointer()
        {
            if (_pointerImage)
            {
                _pointerImage.enabled = false;
                _drawPointer = false;
            }
        }
    }
}
