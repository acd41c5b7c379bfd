/*
 * Maps one IslandObjectConfig record onto a scene object and back, in edit mode too. SetData
 * writes the record's ID, position, rotation, config/drop pair, renewal settings and active state
 * onto this transform and its IslandObjectsConfig, and GetData rebuilds a record from them. A
 * sphere tinted from the config ID's hash marks the object in the scene view.
 */
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Extensions;
using UnityEngine;

namespace IslandGeneration
{
    [ExecuteInEditMode, RequireComponent(typeof(IslandObjectsConfig))]
    public class InSphereGenerator : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until SetData copies in an ObjectID.
        /// </summary>
        [SerializeField] public int IndexOfSphere = -1;
        /// <summary>
        /// Not serialized, so it is green again after a reload until SetData runs.
        /// </summary>
        private Color _gizmoColor = Color.green;
        
        public void SetData(IslandObjectConfig objectData)
        { 
            IndexOfSphere = objectData.ObjectID;
            transform.position = objectData.SpawnPosition.ToVector3();
            transform.rotation = Quaternion.Euler(objectData.SpawnRotation.ToVector3());

            IslandObjectsConfig config = GetComponent<IslandObjectsConfig>() ?? gameObject.AddComponent<IslandObjectsConfig>();
            
            // Emptied first so the list holds exactly the one pair that GetData reads at index 0.
            config.Objects.Clear();
            config.Objects.Add(new KeyValuePair<string, string>(objectData.ConfigID, objectData.DropID));
            config.IsRenewable = objectData.IsRenewable;
            config.TimeToRenew = objectData.TimeToRenew;
            _gizmoColor = GizmoColorFromID(objectData.ConfigID);

            gameObject.SetActive(objectData.IsActive);
        }

        /// <summary>
        /// Uses the low 24 bits of the hash: bits 0-7 blue, 8-15 green, 16-23 red, alpha opaque;
        /// e.g. hash 0x00123456 gives r 0x12, g 0x34, b 0x56.
        /// </summary>
        public static Color32 GizmoColorFromID(string id)
        {
            int hash = HashHelper.ComputeHash(id);
            return new Color32
            {
                b = (byte)(hash & 255),
                g = (byte)(hash >> 8 & 255),
                r = (byte)(hash >> 16 & 255),
                a = 255,
            };
        }

        public IslandObjectConfig GetData()
        {
            IslandObjectsConfig config = GetComponent<IslandObjectsConfig>();

            // Only the first pair is read, so the list must not be empty and any extra pairs are
            // left out of the record.
            KeyValuePair<string, string> firstObjectConfig = config.Objects[0];
            string configID = firstObjectConfig.Key;
            string dropID = firstObjectConfig.Value;
            
            // IsActive comes from activeInHierarchy, so an inactive parent yields false even when
            // this object's own flag is on.
            return new IslandObjectConfig
            {
                ObjectID = IndexOfSphere,
                SpawnPosition = SharedVector3.FromVector(transform.position),
                SpawnRotation = SharedVector3.FromVector(transform.rotation.eulerAngles),

                ConfigID = configID,
                DropID = dropID,
                IsActive = gameObject.activeInHierarchy,
                IsRenewable = config.IsRenewable,
                TimeToRenew = config.TimeToRenew,
            };
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = _gizmoColor;
            Gizmos.DrawWireSphere(transform.position, 3);
            Gizmos.DrawSphere(transform.position, 0.3f);
        }
    }
}
