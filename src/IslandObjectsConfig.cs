/*
 * Holds a list of string pairs plus renewal settings. Objects is split into parallel _keys and
 * _values lists before Unity serializes, and zipped back after loading, because Unity does not
 * serialize KeyValuePair lists itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class IslandObjectsConfig : MonoBehaviour, ISerializationCallbackReceiver
{
    public List<string> _keys = new List<string>();
    public List<string> _values = new List<string>();
    public bool IsRenewable;

    public long TimeToRenew = 100000;

    public List<KeyValuePair<string, string>> Objects = new List<KeyValuePair<string, string>>();

    public void OnBeforeSerialize()
    {
        _keys.Clear();
        _values.Clear();

        foreach (KeyValuePair<string, string> keyValuePair in Objects)
        {
            _keys.Add(keyValuePair.Key);
            _values.Add(keyValuePair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        Objects = new List<KeyValuePair<string, string>>();
        // Pairs up only to the shorter list's length; extra keys or values are dropped.
        for (var i = 0; i != Math.Min(_keys.Count, _values.Count); i++)
        {
            Objects.Add(new KeyValuePair<string, string>(_keys[i], _values[i]));
        }
    }
}
