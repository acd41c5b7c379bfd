/*
 * Keeps a static list of every enabled noizable, adding each one in OnEnable and removing it in
 * OnDisable; subclasses define Listen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Noize
{
    public abstract class AbstractNoizable : MonoBehaviour, INoizable
    {
        public static List<AbstractNoizable> NoizablesCache = new List<AbstractNoizable>();

        public abstract void Listen();

        public virtual void OnEnable()
        {
            NoizablesCache.Add(this);
        }

        public virtual void OnDisable()
        {
            NoizablesCache.Remove(this);
        }
    }
}
