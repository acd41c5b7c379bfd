/*
 * A serializable UnityEvent carrying a string, so handlers can be wired in the inspector.
 */
using System;
using UnityEngine.Events;

namespace Core.Stats
{
    [Serializable] public class ValueChangedEvent : UnityEvent<String>{}
}
