/*
 * Colors the outline of a set of mesh renderers by setting the _OutlineColor shader property: the
 * selected color on Select, the other on UnSelect.
 */
using UnityEngine;

namespace Core.Interactions
{
    public class InteractionSelector : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer[] _meshRenderers;
        [SerializeField]
        private Color _notSelectColor = Color.black;
        [SerializeField]
        private Color _selectColor = Color.green;

        public void Select()
        {
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                // Renderer.material gives each renderer its own material instance, so shared
                // materials elsewhere stay unchanged.
                _meshRenderers[i].material.SetColor("_OutlineColor", _selectColor);
            }
        }

        public void UnSelect()
        {
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                _meshRenderers[i].material.SetColor("_OutlineColor", _notSelectColor);
            }
        }
    }
}
