/*
 * Builds and lays out the requirement slots of one build-site trade. Setup first pulls matching
 * items from mail storage into the trade. It then clones the hidden sample slot once per required
 * item and arranges the clones into one or two centered rows of generated HorizontalLayoutGroups.
 * Each frame Update rewrites every slot's counter and icon alpha from the module's current info.
 * OnDisable destroys the clones and rows and resets the trade id, so the next Setup starts from an
 * empty container.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
	public class CommonTradeREqurrementsController : MonoBehaviour
	{
		[SerializeField] private CommonTradeElementWithCount _tradeElementWithCountSample;
		private ItemsTradeModule _tradeModule;
		private Dictionary<int, TradeIteInfo> _info;
		private List<CommonTradeElementWithCount> _elements = new List<CommonTradeElementWithCount>();
		
		private List<HorizontalLayoutGroup> _horizontalLayoutGroups = new List<HorizontalLayoutGroup>();

		private VerticalLayoutGroup _root;
		private RectTransform _rect;

		/// <summary>
		/// Pixel gap between slots, used both as row spacing and in the padding calculation.
		/// </summary>
		private const int _elementsSpacing = 20;

		private float _sizeDelta;
		private float _elementSize;
		private int _tradeId = -1;

		private void Awake()
		{
			_root = GetComponent<VerticalLayoutGroup>();
			_rect = GetComponent<RectTransform>();
			// Widths are cached once here: the container width and the sample slot width are the
			// inputs of SetGroupPadding.
			_sizeDelta = _rect.sizeDelta.x;
			_elementSize = _tradeElementWithCountSample.GetComponent<RectTransform>().sizeDelta.x;
		}

		private void OnDisable()
		{
			// The sample is kept because every later Setup clones it.
			DestroyAllChildrenExcpet(_tradeElementWithCountSample.transform);
			_elements.Clear();
			_tradeId = -1;
			_horizontalLayoutGroups.Clear();
		}

		HorizontalLayoutGroup GenerateNewHorizontalLayout()
		{
			GameObject obj = new GameObject("HorizontalLayoutGroup");
			RectTransform rect = obj.AddComponent<RectTransform>();
			HorizontalLayoutGroup horizontalLayoutGroup = obj.AddComponent<HorizontalLayoutGroup>();
			horizontalLayoutGroup.childControlHeight = false;
			horizontalLayoutGroup.childControlWidth = false;
			horizontalLayoutGroup.childForceExpandHeight = true;
			horizontalLayoutGroup.childForceExpandWidth = true;

			// Rows become children of this container, so its vertical group stacks them and
			// DestroyAllChildrenExcpet removes them on disable.
			horizontalLayoutGroup.transform.SetParent(this.transform);
			rect.localScale = Vector3.one;
			
			horizontalLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
			horizontalLayoutGroup.spacing = _elementsSpacing;

			return horizontalLayoutGroup;
		}

		int GetRowsCount(int elementsCount)
		{
			// Up to three slots share one row; four or more use two rows, never more.
			if (elementsCount > 3)
			{
				return 2;
			}
			return 1;
		}
		void SetElementGroup(CommonTradeElementWithCount element, int groupIndex)
		{
			Transform parent = element.transform;
			var group = _horizontalLayoutGroups[groupIndex];
			parent.SetParent(group.transform);
		}
		void UpdateHorizontalGroup(HorizontalLayoutGroup group)
		{
			bool hasChildren = group.transform.childCount != 0;
			group.gameObject.SetActive(hasChildren);

			if (hasChildren)
			{
				SetGroupPadding(group);
			}
		}

		void SetGroupPadding(HorizontalLayoutGroup group)
		{
			int elementsCount = group.transform.childCount;
			int spacingCount = elementsCount - 1;

			float requeredSize = _elementSize * elementsCount + _elementsSpacing * spacingCount;

			// The side padding centers the row. Example: a container of 600, slots of 100 and
			// three slots need 3*100 + 2*20 = 340, so (600 - 340) / 2 = 130 goes on each side, and
			// the int cast drops any fraction.
			float paddingOnOneSide = (_sizeDelta - requeredSize) / 2;

			group.padding.left = (int)paddingOnOneSide;
			group.padding.right = (int)paddingOnOneSide;
		}

		public void SetupElementsLayout()
		{
			int elementsCount = _elements.Count;
			int groupsCount = GetRowsCount(elementsCount);

			// Rows are only added here, never removed; UpdateHorizontalGroup hides the ones left
			// empty.
			while (_horizontalLayoutGroups.Count < groupsCount)
			{
				_horizontalLayoutGroups.Add(GenerateNewHorizontalLayout());
			}

			if (groupsCount > 1)
			{
				// The first row gets the larger half. With five slots, 5 - 5/2 = 3, so slots 0 to
				// 2 go to row 0 and slots 3 and 4 to row 1; four slots split 2 and 2.
				int threshold = elementsCount - elementsCount / groupsCount;
				int groupIndex = 0;
				for (int i = 0; i != _elements.Count; i++)
				{
					if (i == threshold)
					{
						groupIndex++;
					}
					SetElementGroup(_elements[i], groupIndex);
				}
			}
			else
			{
				foreach (var element in _elements)
				{
					SetElementGroup(element, 0);
				}
			}

			foreach (var group in _horizontalLayoutGroups)
			{
				UpdateHorizontalGroup(group);
			}
		}
		

		public void Setup(int tradeId)
		{
			_tradeId = tradeId;
			_tradeModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ItemsTradeModule>();
			// This runs before GetInfo, so the counts read next already include items taken from
			// mail storage.
			_tradeModule.AutoAddItemsFromMailStorage(tradeId);
			
			_info = _tradeModule.GetInfo(tradeId);

			foreach (var req in _info)
			{
				var elementGo = Instantiate(_tradeElementWithCountSample, transform);
				var element = elementGo.GetComponent<CommonTradeElementWithCount>();
				
				element.gameObject.SetActive(true);
				// Each key of the info dictionary is mapped through ItemsHashMap to the item
				// definition shown in the slot.
				element.Setup(ConcreteSharedLogic.src.Items.Definitions.Get<GameItem>(
					ConcreteSharedLogic.src.Items.Definitions.ItemsHashMap[req.Key]), _tradeId);
				
				_elements.Add(element);
			}
			SetupElementsLayout();
		}

		private void Update()
		{
			if (_tradeId != -1 && _tradeModule.Exist(_tradeId))
			{
				// Slots are paired with info entries by enumeration position, so this relies on
				// the info holding the same entries in the same order as when Setup created them.
				// Example: Added 2 of Needed 5 shows a red 2 followed by /5 and an icon at 35%
				// alpha. Added 5 or more turns the number white and the icon fully opaque.
				int index = 0;
				foreach (var item in _tradeModule.GetInfo(_tradeId))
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

			// Destroy takes effect only at the end of the frame, so the list is drained by hand,
			// and the counter caps the loop at 200 passes.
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
				// Only slots that would accept this sender are highlighted; DeselectAll resets
				// every slot.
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
