/*
 * Exception that carries only a message, raised when a module cannot be created.
 */
using System;

namespace SharedLogic.Exceptions {
    public class ModuleCreatIngException : Exception {
        public ModuleCreatIngException(string message) : base(message) {
        }
    }
}
