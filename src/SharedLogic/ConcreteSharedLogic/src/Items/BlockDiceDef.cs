using ExportLib;
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BaseResDrop")]
    public class BlockDiceDef // данные для каждой грани кубика
    {
        /// <summary>
        /// id ресурса, с которым идет отсчет в blockid
        /// </summary>
        public string BlockId;

        public string Id;

        public int Count;

        public float Weight;

        /// <summary>
        /// минимальный множитель на долговечность для данного выпадения
        /// </summary>
        [Range(0f, 1f)]
        [DefaultIfEmpty(1f)]
        public float DurabilityMinMult;

        /// <summary>
        /// максимальный множитель на долговечность для данного выпадения
        /// </summary>
        [Range(0f, 1f)]
        [DefaultIfEmpty(1f)]
        public float DurabilityMaxMult;
    }
}
