/*
 * Swaps the meshes of this object and its children between a normal and a broken version,
 * following the state of one fabrique in FabriquesModule. Setup stores the id, subscribes
 * UpdateState to FabriqueStateChangeEvent and calls it once immediately so the look matches the
 * current state. The event's contents are not used; each call rereads the state by id. The broken
 * state disables a FurnRemoveInteraction on this object, and the normal state enables it again.
 */
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Building
{
    public class FabriqueStateSwitcher : MonoBehaviour
    {
        public Mesh NormalMesh;
        public Mesh BrokenMesh;

        /// <summary>
        /// -1 means not set up, so UpdateState ignores events until Setup supplies an id.
        /// </summary>
        private int _currentFabriqueId = -1;

        public void Setup(int fabriqueId)
        {
            _currentFabriqueId = fabriqueId;
            ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<FabriqueStateChangeEvent>(UpdateState);
            UpdateState(new FabriqueStateChangeEvent());
        }

        private void UpdateState(FabriqueStateChangeEvent obj)
        {
            if (_currentFabriqueId == -1)
            {
                return;
            }
            var fabriqueInfo = ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().GetConcreteFabriqueinfo(_currentFabriqueId);
            var currentState = fabriqueInfo.StateOfFabrique;
            // Any state other than Normal or Broken leaves both the meshes and the interaction
            // unchanged.
            switch (currentState)
            {
                case FabriqueState.Normal:
                {
                    // Passing true includes inactive children, so they already have the right mesh
                    // when they are activated later.
                    var filters = GetComponentsInChildren<MeshFilter>(true);
                    foreach (var filter in filters)
                    {
                        filter.mesh = NormalMesh;
                    }

                    if (gameObject.GetComponent<FurnRemoveInteraction>())
                    {
                        gameObject.GetComponent<FurnRemoveInteraction>().enabled = true;
                    }

                    break;
                }
                case FabriqueState.Broken:
                {
                    var filters = GetComponentsInChildren<MeshFilter>(true);
                    foreach (var filter in filters)
                    {
                        filter.mesh = BrokenMesh;
                    }

                    if (gameObject.GetComponent<FurnRemoveInteraction>())
                    {
                        gameObject.GetComponent<FurnRemoveInteraction>().enabled = false;
                    }

                    break;
                }
            }
        }
    }
}
