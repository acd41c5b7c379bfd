/*
 * Scene-wide access point over the shared EnergyModule: Start publishes the static instance and
 * resolves the module, and the UI reads current energy, maximum energy and time to the next point
 * through it. Callers must wait until Start has run, because both instance and _energyModel are
 * set there.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;

public class EnergyManager : MonoBehaviour
{
    public static EnergyManager instance;

    private EnergyModule _energyModel;

    private void Start()
    {
        instance = this;
        _energyModel = UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();
        _energyModel.GetCurrentEnergy();
    }

    public bool CanTravel(int energy)
    {
        return _energyModel.GetCurrentEnergy() >= energy;
    }

    /// <summary>
    /// Spends only when current energy covers the amount; otherwise it does nothing and reports
    /// nothing.
    /// </summary>
    public void SpendEnergy(int energy)
    {
        if (CanTravel(energy))
            _energyModel.SpendEnergy(energy);
    }
    
    public int GetMaxEnergy()
    {
        return _energyModel.GetMaxEnergy();
    }

    public int GetEnergyCount()
    {
        return _energyModel.GetCurrentEnergy();
    }

    public int GetTimeToEnergy()
    {
        return _energyModel.GetTimeTillNextEnergy();
    }

    /// <summary>
    /// Inspector context-menu action that spends 10 energy through the same guarded path.
    /// </summary>
    [ContextMenu("Spend Energy")]
    public void DebugSpend()
    {
        SpendEnergy(10);
    }
}
