/*
 * Base for modules whose state is an instance of T. Explicit IInternalModule members forward to
 * protected virtual hooks, so subclasses can override the hooks while callers use the interface.
 * State goes through Serializer as MessagePack bytes.
 */
using SharedLogic.Core;
using UnityEngine;

namespace SharedLogic {
    public abstract class ModuleBase<T> : IInternalModule, ISharedModule where T : new() {
        protected T State;
        protected SharedLogicCore SharedLogic;

        protected ModuleBase(SharedLogicCore sharedLogic) {
            SharedLogic = sharedLogic;
        }

        #region IInternalModule

        byte[] IInternalModule.GetSerializedState() {
            // The result is a copied array, not a view of the serializer's buffer.
            return Serializer.SerializeUnsafe(State);
        }

        void IInternalModule.BeforeGetState() {
            BeforeSerialize();
        }

        /// <summary>
        /// The hook run by BeforeGetState; it does nothing by default.
        /// </summary>
        protected virtual void BeforeSerialize() {
        }


        void IInternalModule.SetState(byte[] data) {
            SetSerializedState(data);
        }

        void SetSerializedState(byte[] data) {
            // Replaces State with a newly deserialized object, so earlier references keep the old
            // state.
            State = Serializer.Deserialize<T>(data);
        }

        void IInternalModule.MakeDefaultState() {
            MakeDefaultStateProtected();
        }

        protected virtual void MakeDefaultStateProtected() {
            // Needs T to have a parameterless constructor, which the new() constraint guarantees.
            State = new T();
        }

        void IInternalModule.AfterStateSetted() {
            AfterSetState();
        }

        protected virtual void AfterSetState() {
        }

        #endregion
        
        /// <summary>
        /// Inside subclasses, Debug resolves to this nested class, which forwards each call to
        /// UnityEngine.Debug.
        /// </summary>
        protected class Debug {
            public static void Log(object message) {
                UnityEngine.Debug.Log(message);
            }
            
            public static void LogWarning(object message) {
                UnityEngine.Debug.LogWarning(message);
            }
            
            public static void LogError(object message) {
                UnityEngine.Debug.LogError(message);
            }
        }
    }
}
