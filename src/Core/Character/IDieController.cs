/*
 * Two ways to die: plain, or with a float destroy offset.
 */
namespace Core.Character
{
    public interface IDieController
    {
        void Die();
        void DieWithDestroy(float destroyOfffset);
    }
}
