/*
 * One row of the XP page pairing Lvl with XpAbs.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("XP")]
    public class ExperienceDef
    {
        public int Lvl;

        public int XpAbs;
    }
}
