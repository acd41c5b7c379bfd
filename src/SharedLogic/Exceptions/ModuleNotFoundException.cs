/*
 * Exception for a missing module. It carries the module type and its HashHelper hash, or only the
 * hash when it was looked up by hash.
 */
using System;
using SharedLogic.Extensions;

namespace SharedLogic.Exceptions {
    public class ModuleNotFoundException : Exception {
        public Type TypeOfModule;
        public int Hash;

        public ModuleNotFoundException(Type t) {
            TypeOfModule = t;
            Hash = t.ComputeHash();
        }

        public ModuleNotFoundException(int hash) {
            Hash = hash;
        }
    }
}
