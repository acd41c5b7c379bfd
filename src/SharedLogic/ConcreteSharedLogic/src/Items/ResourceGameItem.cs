/*
 * Resource item definition from the RESOURCES page, adding BaseFuelTime to GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("RESOURCES")]
    public class ResourceGameItem : GameItem
    {
        public int BaseFuelTime;

    }
}
