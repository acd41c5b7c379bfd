/*
 * Declares the stability contract that build pieces implement, and a serializable level entry that
 * pairs a finished body with a pre-build body whose MeshRenderer BuildUnit fades in when that
 * level is reached.
 */
namespace Core.Building
{
    using System;
    using UnityEngine;

    public abstract class AbstractStability : MonoBehaviour
    {
        public abstract float GetStability();
    }

    [Serializable]
    public class BuildLevel
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private GameObject _buildBody;

        [SerializeField]
        private GameObject _preBuildBody;

        /// <summary>
        /// Each BuildUnit owns an array of these, and the index in that array is the level number.
        /// </summary>
        public void SetBuildBody(bool state)
        {
            _buildBody.SetActive(state);
        }

        public MeshRenderer GetPreBuildRend()
        {
            return _preBuildBody.GetComponent<MeshRenderer>();
        }

        public void SetPreBuildBody(bool state)
        {
            _preBuildBody.SetActive(state);
        }
    }
}
