/*
 * Carries out destruction as a timed dissolve by adding a Terminator that fades the object and
 * then destroys it.
 */
using UnityEngine;

namespace Core.Environments {
public class TreeBreaker : MonoBehaviour, IDestoryable {
    public float TerminateSpeed = 0.75f;

    public void DestroyThis() {
        var terminator = gameObject.AddComponent<Terminator>();

        terminator.Setup(TerminateSpeed);
    }
}
}
