/*
 * MessagePack-serializable records for placed build pieces (local position and rotation
 * components, stability, path, id, parent id and level), with BuildContainers wrapping an array of
 * them. The Key numbers fix each field's slot in the serialized form, so renumbering them changes
 * how earlier data is read.
 */
using System;
using MessagePack;
using SharedLogic;

namespace ConcreteSharedLogic.Modules
{
    [Serializable]
    [MessagePackObject]
    public class BuildContainer
    {
        [Key(0)]
        public float LocalPositionX;
        [Key(1)]
        public float LocalPositionY;
        [Key(2)]
        public float LocalPositionZ;
        [Key(3)]
        public float Stability;
        [Key(4)]
        public byte BuildPath;
        [Key(5)]
        public int BuildID;
        [Key(6)]
        public int BuildParentID;
        [Key(7)]
        public float LocalRotationX;
        [Key(8)]
        public float LocalRotationY;
        [Key(9)]
        public float LocalRotationZ;
        [Key(10)]
        public int Level;
    }

    [Serializable]
    [MessagePackObject]
    public class BuildContainers
    {
        [Key(0)]
        public BuildContainer[] Containers;
    }     
}
