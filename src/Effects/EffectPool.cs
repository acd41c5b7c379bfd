/*
 * Keeps a list of idle effect instances built from one prefab. Pull takes the first idle instance,
 * or instantiates a new one when the list is empty, and activates it. Put appends the instance
 * back to the list and deactivates it. A pulled object is only reused after it has been Put back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Effects
{
    public class EffectPool
    {
        private GameObject _prefab;

        private List<EffectPoolObject> _list;

        public EffectPool(GameObject prefab, Transform root)
        {
            _prefab = prefab;
            _list = new List<EffectPoolObject>();
        }

        public EffectPoolObject Pull()
        {
            EffectPoolObject obj;
            if (_list.Count > 0)
            {
                // Takes the entry at the front; since Put appends, idle instances are reused in
                // the order they were returned.
                obj = _list[0];
                RemoveFromPoolList(obj);
            }
            else
                obj = Generate();

            obj.Reserve();
            return obj;
        }

        private void AddToPoolList(EffectPoolObject obj)
        {
            _list.Add(obj);
        }

        private void RemoveFromPoolList(EffectPoolObject obj)
        {
            _list.Remove(obj);
        }

        public void Put(EffectPoolObject obj)
        {
            // No duplicate check is made, so putting the same object twice lists it twice and it
            // can later be pulled twice.
            AddToPoolList(obj);
            obj.RemoveReserve();
        }

        private EffectPoolObject Generate()
        {
            var obj = Object.Instantiate(_prefab);
            // Uses the EffectPoolObject already on the new instance, otherwise adds one, so plain
            // prefabs can be pooled too.
            return obj.GetComponent<EffectPoolObject>() ?? obj.AddComponent<EffectPoolObject>();
        }
    }
}
