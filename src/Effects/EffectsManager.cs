/*
 * Plays pooled visual effects at world positions and recycles each one after a fixed lifetime for
 * its type. Instance creates a GameObject hosting the manager on first access. Generate gets or
 * lazily loads the pool for the type, pulls an instance, places it unparented, and starts a
 * coroutine on the manager. When the timer ends, the coroutine returns the instance to its pool
 * and parents it under the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Effects
{
    public class EffectsManager : MonoBehaviour
    {
        private static EffectsManager _instance;

        /// <summary>
        /// Seconds each effect type stays visible before recycling; Generate throws
        /// KeyNotFoundException for a type missing here, after the effect has already been pulled.
        /// </summary>
        private readonly IDictionary<EffectType, float> _effectsTimers;

        public static EffectsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("~EffectsManager").AddComponent<EffectsManager>();
                }
                return _instance;
            }
        }
        
        private Dictionary<EffectType, EffectPool> _effectsPools;

        public EffectsManager()
        {

            _effectsTimers = new Dictionary<EffectType, float>
            {
                {EffectType.AnimalHit, 1.0f},
                {EffectType.StoneHit, 1.0f},
                {EffectType.TreeHit, 1.0f}
            };
            _effectsPools = new Dictionary<EffectType, EffectPool>();
        }

        public void Generate(EffectType type, Vector3 point, Vector3 rotation)
        {
            var pool = GetPool(type);
            var poolObj = pool.Pull();
            Configurate(poolObj.transform, point, rotation);
            StartCoroutine(
                ExecuteAfterTime(() =>
                        {
                            pool.Put(poolObj);
                            // Idle instances sit under the manager; Configurate unparents them
                            // again when they are reused.
                            poolObj.transform.parent = transform;
                        },
                        _effectsTimers[type]));
        }

        private static void Configurate(Transform transform, Vector3 point, Vector3 rotation)
        {
            transform.position = point;
            // The vector is used as a direction, not Euler angles: the effect's local up axis is
            // turned to match it, for example a surface normal.
            transform.up = rotation;
            transform.parent = null;
        }

        private static IEnumerator ExecuteAfterTime(Action action, float time)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        private EffectPool GetPool(EffectType type)
        {
            if (!_effectsPools.ContainsKey(type))
            {
                // The prefab path is "Effects/" plus the enum name, e.g. Effects/StoneHit; a
                // missing prefab throws here, on first use of that type.
                var asset = Resources.Load($"{"Effects/"}{type}") as GameObject;
                if (asset == null)
                    throw new Exception($"try to load null Effects/{type}");

                _effectsPools.Add(type, new EffectPool(asset, transform));
            }
            return _effectsPools[type];
        }
    }

}
