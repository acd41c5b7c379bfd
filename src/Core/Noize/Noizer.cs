/*
 * Builds one noise command in Awake from this transform, radius and layer mask, and runs it each
 * time MakeNoize is called.
 */
using Core.Commands;
using UnityEngine;

namespace Core.Noize 
{
    public class Noizer : MonoBehaviour 
    {
        [SerializeField] private LayerMask _layers;
        [SerializeField] private float _radius = 5f;
        private ICommand _noizeCommand;

        private void Awake() 
        {
            _noizeCommand = CmdNoize.Get(transform, _radius, _layers);
        }

        public void MakeNoize() 
        {
            _noizeCommand.Execute();
        }
    }
}
