/*
 * Serializes an inspector-editable array of chain units whose Generate method does nothing unless
 * overridden.
 */
using PG.Patterns.Chain;
using UnityEngine;

namespace IslandGeneration
{
    public class ChainManager : MonoBehaviour
    {
        [SerializeField] private ChainUnit[] _units;

    }
    
    [System.Serializable]
    public class ChainUnit
    {
        public virtual void Generate() { }
    }
}
