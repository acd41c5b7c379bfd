/*
 * Drives a chest's effect object from a VisualEffects value. Norarity hides the object. Uncommon,
 * Rare and Mythical swap its MeshRenderer material for the one mapped to that value in the
 * serialized list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static SharedLogic.ConcreteSharedLogic.src.Items.IslandChests;
using UnityEngine;

public class ChestVFX : MonoBehaviour
{
    [SerializeField]
    private List<ChestVFXObject> _vfxMaterials;
    [SerializeField]
    private GameObject _vfxObject;

    public void InitEffect(VisualEffects properEffect)
    {
        switch (properEffect)
        {
            case VisualEffects.Norarity:
                _vfxObject.SetActive(false);
                break;
            case VisualEffects.Uncommon:
            case VisualEffects.Rare:
            case VisualEffects.Mythical:
                // First throws InvalidOperationException when no list entry matches the effect, so
                // every listed rarity needs a row in _vfxMaterials.
                _vfxObject.GetComponent<MeshRenderer>().material = _vfxMaterials.First(x => x.VisualEffect == properEffect).EffectMaterial;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(properEffect), properEffect, null);
        }
    }
    
    public void DisableEffect()
    {
        _vfxObject.SetActive(false);
    }
}

/// <summary>
/// Inspector row pairing an effect value with the material that InitEffect applies for it.
/// </summary>
[Serializable]
class ChestVFXObject
{
    public string Name;
    public VisualEffects VisualEffect;
    public Material EffectMaterial;
}
