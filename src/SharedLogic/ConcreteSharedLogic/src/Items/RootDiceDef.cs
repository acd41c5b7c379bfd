using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BaseContainerDrop")]
    public class RootDiceDef// данные для каждой грани кубика
    {
        /// <summary>
        /// id ресурса, с которым идет отсчет в BlockId
        /// </summary>
        public string DropId;
        /// <summary>
        /// массив с id дроптаблиц, которые будут дропаться, для определенных слотов идут определенные дроп таблицы 
        /// </summary>
        public string[] Slots;

        /// <summary>
        /// шанс выбрать данную грань
        /// </summary>
        public float Weight;

    }
}
