/*
 * Exception that carries only a message, raised when a method cannot be found.
 */
using System;

namespace SharedLogic.Exceptions {
    public class MethodNotFoundException : Exception {
        public MethodNotFoundException(string message) : base(message) {
        }
    }
}
