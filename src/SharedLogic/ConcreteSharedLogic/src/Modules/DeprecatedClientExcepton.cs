/*
 * Exception with no message or data of its own; only its type marks the condition.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System;

    public class DeprecatedClientExcepton : Exception
    {
        public DeprecatedClientExcepton()
        {
        }
    }
}
