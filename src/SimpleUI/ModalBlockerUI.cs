/*
 * Positions and scales a hole object over a target RectTransform and passes its size and centre to
 * the blocker image's material through _Radius, _ToAlphaLength and _CenterPos. Awake caches the
 * material, the parent Canvas scale factor and the hole's unscaled size, so later changes to the
 * canvas scale are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class ModalBlockerUI : MonoBehaviour
    {
        [SerializeField] private GameObject _hole;
        private Rect _holeRect;
        private RectTransform _holeRectTransform;
        private float _defaultRadius;

        [SerializeField] private Material _mat;
        private float _scaleFactor;

        private void Awake()
        {
            _mat = GetComponent<Image>().material;
            _scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            _holeRectTransform = _hole.GetComponent<RectTransform>();
            _holeRect = _hole.GetComponent<RectTransform>().rect;
            // The larger side of the hole rect is the size that a localScale of 1 represents.
            _defaultRadius = Mathf.Max(_holeRect.width, _holeRect.height);
        }

        public void ActivateHole(RectTransform rectTransform, float modalblockKoeff = 1f)
        {
            // The hole is sized to the target's shorter side, while the shader radius uses its
            // longer side.
            ActivateHole(rectTransform, GetRectCenterWorldSpace(rectTransform), Mathf.Min(rectTransform.rect.width, rectTransform.rect.height), modalblockKoeff);
        }

        void ActivateHole(RectTransform rectTr, Vector3 pos, float radius, float modalBlockKoeff)
        {
            _hole.SetActive(true);
            _hole.transform.position = pos;
            // Example: an 80x120 target with a 100x100 hole gives a scale of 0.8.
            _hole.transform.localScale = Vector3.one * radius / _defaultRadius;
            // With that target and a modalBlockKoeff of 1.5, both _Radius and _ToAlphaLength
            // become 180.
            _mat.SetFloat("_Radius", Mathf.Max(rectTr.rect.width, rectTr.rect.height) * modalBlockKoeff);
            _mat.SetFloat("_ToAlphaLength", Mathf.Max(rectTr.rect.width, rectTr.rect.height) * modalBlockKoeff);
            // This must come after the position change, because the centre is read back from the
            // moved hole.
            _mat.SetVector("_CenterPos", RectTransformToScreenSpace(_holeRectTransform));
        }

        public void DeactivateHole()
        {
            _hole.SetActive(false);
        }

        public Vector3 GetRectCenterWorldSpace(RectTransform rectTransform)
        {
            // rect.center is the offset from the pivot in canvas units, and the canvas scale
            // factor converts it to world units.
            return rectTransform.transform.position + (Vector3)rectTransform.rect.center * _scaleFactor;
        }

        public Vector2 RectTransformToScreenSpace(RectTransform transform)
        {
            var size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            Vector2 position = transform.position;
            // Example: a 1920x1080 screen, position (1160, 540) and scale factor 2 give (100, 0),
            // an offset from the screen centre in canvas units.
            position.x += -Screen.width / 2f;
            position.y += -Screen.height / 2f;
            position = position / _scaleFactor;
            return position;
        }
        public Vector2 GetRectCenterWorldSpace2(RectTransform rectTransform)
        {
            // Performs the same computation as RectTransformToScreenSpace, applied to the given
            // rectTransform's position.
            var size = Vector2.Scale(rectTransform.rect.size, transform.lossyScale);
            Vector2 position = rectTransform.transform.position;
            position.x += -Screen.width / 2f;
            position.y += -Screen.height / 2f;
            position = position / _scaleFactor;
            return position;
        }
    }


}
