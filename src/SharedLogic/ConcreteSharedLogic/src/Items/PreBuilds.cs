/*
 * Localizable PREBUILDS row linking a product to the drop id used to register its trade, with an
 * icon loaded through GameItem.LoadIcon.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("PREBUILDS")]
    public class PreBuilds : Localizable
    {
        public string DropID;
        public string ProductID;
        public string Icon;
        public Sprite GetSprite()
        {
            return GameItem.LoadIcon(Icon);
        }
    }
}
