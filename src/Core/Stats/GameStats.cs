/*
 * Component that wraps a PropertyContainer of string-keyed stats. Awake creates the container and
 * fills it from FetchConfigValues when _useConfig is ticked, or otherwise from the serialized
 * _defaultStats ID/Value pairs. Other components should read it no earlier than their own Start,
 * because Unity does not order Awake calls between components. Reads and removals go straight to
 * the container, while SetProperty also raises OnValueChanged with the changed key.
 */
using System;
using System.Collections.Generic;
using GALMEZA;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Stats
{
    public partial class GameStats : MonoBehaviour, IPropertyContainer
    {
        [Serializable]
        internal class StatsContainer
        {
            [Aspect] public string ID;
            public string Value;
        }

        private PropertyContainer _stats;

        public ValueChangedEvent OnValueChanged;
        [SerializeField] [Header("This is for debug purposes")]
        private bool _useConfig;
        [SerializeField] [Item] private string _gameID;
        [SerializeField] private List<StatsContainer> _defaultStats = null;

        public IEnumerable<KeyValuePair<string, object>> Properties => _stats.Properties;

        /// <summary>
        /// Writes through the container directly, so loading defaults raises no OnValueChanged, and
        /// the values are stored as the strings given.
        /// </summary>
        public void SetDefault()
        {
            foreach (var stat in _defaultStats)
            {
                _stats.SetProperty(stat.ID, stat.Value);
            }
        }
        
        private void Awake()
        {
            _stats = new PropertyContainer();
            if (_useConfig)
            {
                FetchConfigValues();
            }
            else
            {
                SetDefault();
            }
        }

        public bool ContainsProperty(string key)
        {
            return _stats.ContainsProperty(key);
        }

        public T GetProperty<T>(string key)
        {
            return _stats.GetProperty<T>(key);
        }

        public void RemoveProperty(string key)
        {
            _stats.RemoveProperty(key);
        }

        /// <summary>
        /// This is the only path that notifies; RemoveProperty changes the container without
        /// raising the event.
        /// </summary>
        public void SetProperty(string key, object value)
        {
            _stats.SetProperty(key, value);
            OnValueChanged.Invoke(key);
        }
    }
}
