/*
 * Lets a serialized state byte array build a SharedLogicCore through ConcreteSLCreater.
 */
using SharedLogic.Core;

namespace ConcreteSharedLogic
{
    public static class ConcreteSLCreaterExtensions
    {
        public static SharedLogicCore CreateNewSharedLogic(this byte[] serializedsate)
        {
            return ConcreteSLCreater.CreateNewSharedLogic(serializedsate);
        }
    }
}
