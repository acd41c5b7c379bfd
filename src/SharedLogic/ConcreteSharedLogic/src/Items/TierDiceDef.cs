using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BaseTierDrop")]
    public class TierDiceDef // данные для каждой грани кубика
    {
        /// <summary>
        /// id ресурса, с которым идет отсчет в blockid
        /// </summary>
        public string TierId;
        public string BlockId;

        public float Weight;
    }
}
