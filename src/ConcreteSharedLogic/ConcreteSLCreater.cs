/*
 * Builds shared-logic cores from the classes in the executing assembly that implement
 * ISharedModule, and can emit generated source for their commands. The module types and the hash
 * maps computed from them are found on first access to ConcreteLogicTypes or ConcretHashMaps and
 * then kept in static fields for every later call. CreateNewSharedLogic hands both to
 * SharedLogicCore together with an optional saved state, deserialized into a dictionary of int
 * keys to byte arrays. CheckIsCorrect tries the same deserialization without building anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharedLogic.CodeGenerator;
using SharedLogic.Core;
using SharedLogic;

namespace ConcreteSharedLogic
{
    public class ConcreteSLCreater
    {
        #region static cash
        
        /// <summary>
        /// Filled on first read through the properties below and never reset in this class, so the
        /// type scan and map calculation run once per process.
        /// </summary>
        private static SharedLogicHashMaps _hashMaps;
        private static Type[] _types;
        #endregion
        public static SharedLogicHashMaps ConcretHashMaps => _hashMaps ?? (_hashMaps = GetConcretHashMaps());

        public static Type[] ConcreteLogicTypes => _types ?? (_types = GetConcreteLogicTypes());

        /// <summary>
        /// A null state starts the core with a null dictionary; any other bytes must deserialize,
        /// or the exception from Serializer reaches the caller.
        /// </summary>
        public static SharedLogicCore CreateNewSharedLogic(byte[] serializedsate=null)
        {
            return new SharedLogicCore(ConcreteLogicTypes, ConcretHashMaps, serializedsate==null? null: Serializer.Deserialize<ConcurrentDictionary<int, byte[]>>(serializedsate));
        }

        /// <summary>
        /// Any exception thrown while deserializing is caught and reported as false; the
        /// deserialized value itself is discarded.
        /// </summary>
        public static bool CheckIsCorrect(byte[] serializedsate)
        {
            try
            {
                Serializer.Deserialize<ConcurrentDictionary<int, byte[]>>(serializedsate);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static SharedLogicHashMaps GetConcretHashMaps()
        {
            return SharedLogicCore.CalcMaps(ConcreteLogicTypes);
        }

        private static Type[] GetConcreteLogicTypes()
        {
            // Keeps concrete, non-abstract classes whose interfaces include ISharedModule; only
            // the assembly holding this code is scanned.
            return Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetInterfaces().Contains(typeof(ISharedModule))).ToArray();
        }

        #region Generate Code For Shared Commands (one time code generation)

        /// <summary>
        /// For each module type, looks up the MethodInfo of each of its method codes in the shared
        /// map and passes them, with the type's simple name, to the generator; the result maps type
        /// name to generated class text. Two module types with the same simple Name, or a repeated
        /// code within one type, make Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, string> GenerateCodeForSharedCommands()
        {
            SharedLogicHashMaps maps = ConcretHashMaps;
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (var type2MethodCode in maps.TypeToMethodCode)
        {
                Dictionary<int, MethodInfo> methodCodeToMethdoInfo = new Dictionary<int, MethodInfo>();
                for (int i = 0; i < type2MethodCode.Value.Length; i++)
        {
                    var code = type2MethodCode.Value[i];
                    methodCodeToMethdoInfo.Add(code, maps.MethodCodeToMethdoInfo[code]);
                }
                result.Add(type2MethodCode.Key.Name, CodeGenerator.GenerateClassForSharedLogicModule(type2MethodCode.Key.Name, methodCodeToMethdoInfo));
        }
            return result;
        }
        #endregion
    }
}
