/*
 * Waits until the first frame has ended, then generates random islands and sets up special offers
 * only when that returns false and the store is initialized.
 */
using System.Collections;
using Store;
using UnityEngine;

public class GlobalMapEventsController : MonoBehaviour
{
    [SerializeField]
    private SpecialOfferManager _specialOfferManager;

    [SerializeField]
    private RandomIslandGenerator _randomIslandGenerator;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        // The && short-circuits, so the store state is read only when SetRandomIslands returns
        // false.
        if (!_randomIslandGenerator.SetRandomIslands() && SingletonMonoBehaviour<StoreManager>.Instance.IsInitialized)
        {
            _specialOfferManager.SetSpecialOffers();
        }
    }
}
