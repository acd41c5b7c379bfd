/*
 * Turns an incoming damage value into a resulting float damage value.
 */
namespace Core.Stats
{
    public interface IArmorable
    {
        float GetDamage(float value);
    }
}
