/*
 * Crosshair kinds: Melee is zero and Ranged follows as one.
 */
namespace ConcreteSharedLogic.src.Items
{
    public enum CrosshairType
    {
        Melee = 0,
        Ranged
    }
}
