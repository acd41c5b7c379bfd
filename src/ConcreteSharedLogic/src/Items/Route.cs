/*
 * Plain data row bound to the ROUTES page, with endpoints, distance and energy.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("ROUTES")]
    public class Route {
        public string From;
        public string To;
        public int Distance;
        public int EnergyNeeded;
    }
}
