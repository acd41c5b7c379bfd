/*
 * The shared-logic core holds a set of module types, gives each type a hash and each shared method
 * a command code, and creates modules lazily from their saved state. The constructor registers and
 * sorts the types and builds the hash maps. It then migrates the saved states through
 * SavesMigrationModule and serializes them. Commands are run by code: the code gives the method
 * and the owning module's hash, the module is created on demand, and the method is invoked by
 * reflection. UpdateSerializedState gathers each live module's state into the shared dictionary
 * and produces the serialized bytes and their hash.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Events;
using SharedLogic.Exceptions;
using SharedLogic.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace SharedLogic.Core
{
    /// <summary>
    /// Lookup tables made by CalcMaps. They map types and hashes both ways, and link each command
    /// code to its method, to its module hash and to its "Type.Method" name.
    /// </summary>
    public class SharedLogicHashMaps
    {
        internal Dictionary<int, MethodInfo> MethodCodeToMethdoInfo;
        internal Dictionary<int, int> MethodCodeToModuleHash;
        internal Dictionary<Type, int[]> TypeToMethodCode;
        internal Dictionary<string, int> MethodNameToMethdoCode;

        internal Dictionary<int, Type> HashToTypeMap; //hashmap
        internal Dictionary<Type, int> TypeToHashMap; //typemap
    }

    /// <summary>
    /// A MessagePack wrapper around a save dictionary that maps module hashes to state bytes.
    /// </summary>
    [MessagePackObject]
    public class SaveData
    {
        [Key(0)]
        public ConcurrentDictionary<int, byte[]> _savedSates;
    }

    /// <summary>
    /// A marker attribute with no members.
    /// </summary>
    public class SharedLogicCommandAttribute : Attribute
    {
    }


    public class SharedLogicCore
    {
        public SharedLogicHashMaps HashMaps;

        /// <summary>
        /// A reused stream that holds the last state written by UpdateSerializedState. It is
        /// cleared before each write.
        /// </summary>
        public MemoryStream SerialisedStateStream
        {
            get
            {
                return _serializedStateStream;
            }
        }

        private Type[] _availableTypes;

        private ConcurrentDictionary<int, byte[]> _savedSates;

        /// <summary>
        /// The hash that the serializer gives back with the last serialized state. It is sent along
        /// with the data in SerialisedUserData.
        /// </summary>
        private int _serializesHash;

        public int SerializesHash
        {
            get
            {
                return _serializesHash;
            }
        }

        /// <summary>
        /// Command codes start at this value, so code 0 is never given to a method.
        /// </summary>
        private const ushort FirstMethodIndex = 1;

        public EventManager EventManager = new EventManager();

        /// <summary>
        /// Created modules are kept by type and by type hash. CreateModule adds each module to both
        /// dictionaries.
        /// </summary>
        private Dictionary<Type, IInternalModule> _modules = new Dictionary<Type, IInternalModule>();
        private Dictionary<int, IInternalModule> _modulesByHash = new Dictionary<int, IInternalModule>();
        private readonly MemoryStream _serializedStateStream = new MemoryStream();
        public byte[] SerialisedUserData = new byte[0];
        public byte[] SerializedState = new byte[0];
        public readonly ushort CurrentVersion = 5;
        /// <summary>
        /// The order matters. Saved states are set before any module can read them, and types are
        /// sorted before CalcMaps numbers their methods. Migration runs on the raw saved bytes
        /// before any module other than SavesMigrationModule is created, so later modules load
        /// migrated states.
        /// </summary>
        internal SharedLogicCore(Type[] types = null, SharedLogicHashMaps hashMaps = null, ConcurrentDictionary<int, byte[]> states = null)
        {
            SetSavedStates(states);

            _availableTypes = types ?? new Type[0];

            for (int i = 0; i < _availableTypes.Length; i++)
            {
                Type type = _availableTypes[i];
                RegisterAvailableType(type);
            }

            // CalcMaps gives out command codes in array order, so this sort makes the codes follow
            // the comparer's order and not the order in which the types were passed.
            Array.Sort(_availableTypes,
                new Extensions.TypeHashComparer());

            HashMaps = hashMaps ?? CalcMaps(_availableTypes);

            //saves migration
            Get<SavesMigrationModule>().Migrate(_savedSates);

            UpdateSerializedState();
        }

        /// <summary>
        /// Refreshes the serialized state. Saved entries for modules that were never created are
        /// kept as they were, so they are written back unchanged.
        /// </summary>
        internal void UpdateSerializedState()
        {
            // The modules are snapshotted so that a BeforeGetState hook which creates another
            // module does not change the dictionary during the loop. All hooks finish before any
            // state is read.
            foreach (var item in _modules.ToArray())
            {
                item.Value.BeforeGetState();
            }
            
            // Modules serialize in parallel. Each one writes only its own key, and the target is a
            // ConcurrentDictionary.
            Parallel.ForEach(_modules, module =>
            {
                _savedSates[HashMaps.TypeToHashMap[module.Key]] = module.Value.GetSerializedState();
            }); 

            _serializedStateStream.SetLength(0);
            Serializer.SerializeUnsafeToStream(_savedSates, _serializedStateStream, out _serializesHash);
            SerializedState = _serializedStateStream.ToArray();
            // Wraps the state bytes and their hash in a StructSaveData and serializes the result.
            SerialisedUserData = ComputeSerialisedStateData(SerializedState, SerializesHash);
        }

        internal byte[] ComputeSerialisedStateData(byte[] dataByteArray, int dataHash)
        {
            return Serializer.SerializeUnsafe(new Networking.StructSaveData(dataByteArray, dataHash));
        }

        private void SetSavedStates(ConcurrentDictionary<int, byte[]> states)
        {
            _savedSates = states ?? new ConcurrentDictionary<int, byte[]>();
        }

        /// <summary>
        /// Numbers the methods of each type in order. For example, if type A has two shared methods
        /// and B has one, A gets codes 1 and 2 and B gets 3. Dictionary.Add throws on a repeated
        /// type hash or a repeated "Type.Method" name.
        /// </summary>
        internal static SharedLogicHashMaps CalcMaps(Type[] types)
        {
            var newHashMap = new SharedLogicHashMaps();
            ushort currentHash = FirstMethodIndex;

            newHashMap.HashToTypeMap = new Dictionary<int, Type>();
            newHashMap.TypeToHashMap = new Dictionary<Type, int>();

            newHashMap.TypeToMethodCode = new Dictionary<Type, int[]>();
            newHashMap.MethodCodeToMethdoInfo = new Dictionary<int, MethodInfo>();
            newHashMap.MethodCodeToModuleHash = new Dictionary<int, int>();

            newHashMap.MethodNameToMethdoCode = new Dictionary<string, int>();

            foreach (var type in types)
            {
                int hash = HashHelper.ComputeHash(type);
                newHashMap.TypeToHashMap.Add(type, hash);
                newHashMap.HashToTypeMap.Add(hash, type);

                var methods = type.GetSharedMethods();
                newHashMap.TypeToMethodCode.Add(type, new int[methods.Length]);
                for (int i = 0; i < methods.Length; i++)
                {
                    var methodInfo = methods[i];
                    newHashMap.MethodCodeToMethdoInfo.Add(currentHash, methodInfo);
                    newHashMap.MethodCodeToModuleHash.Add(currentHash, hash);
                    newHashMap.MethodNameToMethdoCode.Add(type.Name + "." + methodInfo.Name, currentHash);
                    newHashMap.TypeToMethodCode[type][i] = currentHash;
                    currentHash++;
                }
            }

            return newHashMap;
        }

        public Type[] AvailableTypes()
        {
            return _availableTypes;
        }

        internal object ProceedCommand(CommandData data)
        {
            return ProcessCommand(data.CommandId, data.Params);
        }

        /// <summary>
        /// Throws MethodNotFoundException for an unknown code. Otherwise it finds the module
        /// through the code's module hash, creating it if needed. It then deserializes the
        /// parameters as an object array and invokes the method on that module.
        /// </summary>
        internal object ProcessCommand(int commandCode, byte[] data)
        {
            if (!HashMaps.MethodCodeToMethdoInfo.ContainsKey(commandCode))
            {
                throw new MethodNotFoundException(commandCode.ToString());
            }

            var hash = HashMaps.MethodCodeToModuleHash[commandCode];
            var module = GetByHash(hash);
            return HashMaps.MethodCodeToMethdoInfo[commandCode].Invoke(module, Serializer.Deserialize<object[]>(data));
        }

        /// <summary>
        /// Adds the type only if it is missing, by copying into a new array that is one element
        /// longer.
        /// </summary>
        private void RegisterAvailableType(Type type)
        {
            if (!_availableTypes.Contains(type))
            {
                Type[] newTypes = new Type[_availableTypes.Length + 1];
                _availableTypes.CopyTo(newTypes, 0);

                newTypes[newTypes.Length - 1] = type;
                _availableTypes = newTypes;
            }
        }

        /// <summary>
        /// The module type must have a constructor that takes this core and must implement
        /// IInternalModule; otherwise this throws. The module loads its saved bytes if any exist,
        /// or else builds a default state.
        /// </summary>
        internal void CreateModule(Type type)
        {
            if (!_modules.ContainsKey(type))
            {
                var internalModule = Activator.CreateInstance(type, this) as IInternalModule;
                if (internalModule == null)
                {
                    throw new ModuleCreatIngException(type.ToString());
                }

                if (_savedSates.ContainsKey(HashMaps.TypeToHashMap[type]))
                {
                    internalModule.SetState(_savedSates[HashMaps.TypeToHashMap[type]]);
                }
                else
                {
                    internalModule.MakeDefaultState();
                }

                // The module is registered before AfterStateSetted runs, so the hook can look up
                // its own module through Get without creating it again.
                _modules.Add(type, internalModule);

                _modulesByHash.Add(HashHelper.ComputeHash(type), internalModule);

                internalModule.AfterStateSetted();

            }
        }

        public T Get<T>() where T : class, ISharedModule
        {
            var type = typeof(T);
            return Get(type) as T;
        }

        /// <summary>
        /// Creates modules on first request. A type that is not in the available list throws
        /// instead of being created.
        /// </summary>
        internal IInternalModule Get(Type type)
        {
            if (!_modules.ContainsKey(type))
            {
                if (!_availableTypes.Contains(type))
                {
                    throw new ModuleNotFoundException(type);
                }

                CreateModule(type);
            }

            return _modules[type];
        }

        /// <summary>
        /// Works like Get but by type hash. A hash missing from HashToTypeMap throws
        /// ModuleNotFoundException.
        /// </summary>
        internal IInternalModule GetByHash(int hash)
        {
            if (!_modulesByHash.ContainsKey(hash))
            {
                if (!HashMaps.HashToTypeMap.ContainsKey(hash))
                {
                    throw new ModuleNotFoundException(hash);
                }

                var type = HashMaps.HashToTypeMap[hash];
                CreateModule(type);
            }

            return _modulesByHash[hash];
        }
    }
}
