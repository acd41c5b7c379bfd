/*
 * Foundation pieces always report a fixed stability of 100.
 */
namespace Core.Building
{
    public class FoundationStability : AbstractStability
    {
        public override float GetStability()
        {
            return 100;
        }
    }
}
