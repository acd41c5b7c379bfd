/*
 * Looks up a travel time for each island key from a serialized list that Start copies into a
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class Area : MonoBehaviour
{
    [SerializeField] private List<IslandPath> _islandPaths;

    private Dictionary<string, float> _activePaths = new Dictionary<string, float>();

    private void Start()
    {
        foreach (var islandPath in _islandPaths)
        {
            // Add throws on a duplicate NameKey.
            _activePaths.Add(islandPath.NameKey, islandPath.Time);
        }
    }
    
    public float GetTime(string key)
    {
        if (_activePaths.ContainsKey(key))
            return _activePaths[key];

        // Unknown keys, and any call made before Start, give 0.
        return 0;
    }
    
    [System.Serializable]
    public class IslandPath
    {
        public string NameKey;
        public float Time;
    }
}
