/*
 * Keeps the requirement slots of the trade-island trade in step with TradeIslandModule. OnEnable
 * destroys the old clones and, if a trade is active, clones the sample slot once per required
 * item. Update re-enters OnEnable whenever the slot count differs from the info count, then
 * rewrites every counter and icon alpha. Colorise and DeselectAll highlight the slots that accept
 * a dragged inventory item and clear them again.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
    public class TradeRequrrementsController : MonoBehaviour
    {
        [SerializeField] private TradeElementWithCount _tradeElementWithCountSample;
        private TradeIslandModule _tradeIslandModule;
        private Dictionary<int, TradeIteInfo> _info;
        private List<TradeElementWithCount> _elements = new List<TradeElementWithCount>();
        private void OnEnable()
        {
            // Old clones are removed on every enable; with no active trade the panel stays empty.
            DestroyAllChildrenExcpet(_tradeElementWithCountSample.transform);
            _elements.Clear();
                
            _tradeIslandModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TradeIslandModule>();
            if (_tradeIslandModule.IsActive())
            {
                _info = _tradeIslandModule.GetInfo();
                foreach (var req in _info)
                {
                    var elementGo = Instantiate(_tradeElementWithCountSample, this.transform);
                    var element = elementGo.GetComponent<TradeElementWithCount>();
                    
                    element.gameObject.SetActive(true);
                    // Keys of the info dictionary map through ItemsHashMap to item definitions.
                    element.SetItem(Definitions.Get<GameItem>(Definitions.ItemsHashMap[req.Key]));
                    _elements.Add(element);
                }
            }
        }

        private void Update()
        {
            if (_tradeIslandModule.IsActive())
            {
                // Slots are rebuilt when a trade became active after the panel was enabled.
                if (_elements.Count != _tradeIslandModule.GetInfo().Count)
                {
                    OnEnable();
                }
                // Slots pair with info entries by enumeration order, and the count check above
                // keeps index inside _elements. Example: Added 3 of Needed 3 shows a white 3
                // followed by /3 and a fully opaque icon; Added 1 shows a red 1 and a 35% alpha
                // icon.
                int index = 0;
                foreach (var item in _tradeIslandModule.GetInfo())
                {
                    string color = "<color=#FF0000>";
                    var imageColor = _elements[index].Icon.color; 
                    imageColor.a = 0.35f;
                    if (item.Value.Added >= item.Value.Needed)
                    {
                        color = "<color=#FFFFFF>";
                        imageColor.a = 1;
                    }
                    _elements[index].Icon.color = imageColor;
                    _elements[index++].Counter.text = string.Format("{0}{1}<color=#E2DBC8>/{2}", color, item.Value.Added,
                        item.Value.Needed);
                }
            }
        }
        public void DestroyAllChildrenExcpet(Transform excpet)
        {
            var children = new List<GameObject>();
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;

                if (child.gameObject != excpet.gameObject)
                {
                    children.Add(child);
                }
            }

            // Destroyed objects linger until the end of the frame, so the list is emptied by hand,
            // with at most 200 passes.
            int protector = 0;
            while (children.Count > 0 && protector < 200)
            {
                protector++;
                var child = children[0];
                Destroy(child);
                if (children[0] == child)
                {
                    children.RemoveAt(0);
                }
            }
        }

        public void Colorise(IGameItemReciever sender)
        {
            foreach (var element in _elements)
            {
                // Only slots that accept this sender get the highlight sprite; DeselectAll
                // restores all of them.
                if (element.CanRecieve(sender))
                {
                    element.Colorise(Color.green);
                }
            }
        }

        public void DeselectAll()
        {
            foreach (var element in _elements)
            {
                element.UnColorise();
            }
        }
    }
}
