/*
 * Marker type with no members; an instance carries no data.
 */
using SharedLogic.ConcreteSharedLogic.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class WeaponChangeEvent
    {
        
    }
}
