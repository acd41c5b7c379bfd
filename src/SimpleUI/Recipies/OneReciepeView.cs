/*
 * Fills one recipe row: the icon and amount of the recipe's first requirement, and the icon,
 * output count and localized name of its product. Item data is looked up by ID through
 * Definitions.
 */
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;
using ConcreteSharedLogic.src.Items;

namespace SimpleUI.Recipies
{
    public class OneReciepeView : MonoBehaviour
    {
        [SerializeField]
        private Image _fromImage;
        [SerializeField]
        private Text _fromCount;
        [SerializeField]
        private Image _toImage;
        [SerializeField]
        private Text _toCount;
        [SerializeField]
        private Text _resultName;

        public void Setup(FabriqueReciepes reciepe)
        {
            // Only the first requirement is displayed. LINQ First throws if Requirements is empty,
            // so each recipe passed in needs at least one requirement.
            var firstReq = reciepe.Requirements.First();
            _fromImage.sprite = Definitions.Get<GameItem>(firstReq.Key).LoadIcon();
            _fromCount.text = IntToStringCacher.GetString(firstReq.Value);
            var product = Definitions.Get<GameItem>(reciepe.ProductId);
            _toImage.sprite = product.LoadIcon();
            _toCount.text = IntToStringCacher.GetString(reciepe.Count);
            _resultName.text = GameLocalization.Localize(product.GetNameKey());
        }
    }
}
