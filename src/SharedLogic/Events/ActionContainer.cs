/*
 * Pairs a MethodInfo with a WeakReference to its target, so holding the container does not keep
 * the target alive.
 */
using System;
using System.Reflection;

namespace SharedLogic.Events {
    public class ActionContainer {
        public WeakReference TargetReference { get; private set; }
        public MethodInfo Method { get; private set; }
        
        public ActionContainer(object target, MethodInfo methodInfo) {
            TargetReference = new WeakReference(target);
            Method = methodInfo;
        }
    }
}
