/*
 * Keeps a scrollable list of inventory slot widgets in step with an IInventoryStorage and passes
 * their touch events on to an InventoryView. Init hooks Refresh to the storage's OnUpdate. On each
 * storage change, Refresh reuses, adds or destroys slot elements to match the stack count, rewires
 * their touch handlers, and pads the list with locked placeholders up to a locked size. Clicks,
 * drags and scrolls are forwarded to the view, which handles selection and highlighting.
 * MoveItemImageTo plays icon fly-out tweens one at a time; each completion starts the next entry
 * from the shared _anims dictionary.
 */
using System;
using System.Collections.Generic;
using Core;
using DG.Tweening;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class InventoryElementsController : MonoBehaviour
{
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private InventoryElement _sampleElement;
    [SerializeField]
    private GameObject _lockedObj;

    [SerializeField]
    private ScrollRect _scrollRect;

    /// <summary>
    /// Locked placeholder objects placed after the slot elements; when _lockedSize is set, Refresh
    /// brings slots plus placeholders to that total.
    /// </summary>
    private List<GameObject> _lockedSprites = new List<GameObject>();

    private IInventoryStorage _storage;
    private Transform _proxyTransform;
    private InventoryView _inventoryView;
    /// <summary>
    /// -1 means no locked placeholders are managed.
    /// </summary>
    private int _lockedSize = -1;
    private const float ScrollSensivity = 0.005f;

    /// <summary>
    /// Unsubscribes from any previous storage before hooking the new one, so Refresh is not left
    /// attached to an old storage. Resetting _currentObjs to an empty list makes the first Refresh
    /// destroy every child of _content and build the slots from scratch.
    /// </summary>
    public void Init(IInventoryStorage storage, Transform proxyTransform, InventoryView inventoryView, int lockedSize = -1)
    {
        this._inventoryView = inventoryView;
        this._proxyTransform = proxyTransform;
        if (this._storage != null)
            this._storage.OnUpdate -= this.Refresh;
        this._storage = storage;
        this._currentObjs = new List<InventoryElement>();
        this._lockedSize = lockedSize;
        storage.OnUpdate += this.Refresh;
        this.Refresh();
    }

    private enum Filter
    {
        All = 0,
        Food = 1,
        Resources = 2,
        Equipment = 3,
        Tools = 4,
        Weapons = 5,
        Structures = 6,
    }
    /// <summary>
    /// One element per storage stack, in storage order; element i is bound to storage index i plus
    /// ElementsOffset.
    /// </summary>
    private List<InventoryElement> _currentObjs;
    private Filter _currentFilter;
    /// <summary>
    /// Replaced with an empty dictionary on every Refresh and cleared when the elements are
    /// destroyed.
    /// </summary>
    private Dictionary<GameObject, GameItem> _selectedObjects;
    /// <summary>
    /// The slot that received the last one-click; ProceedOneClickPointerUp reads it together with
    /// _canSelect.
    /// </summary>
    private IGameItemReciever _sender;
    private bool _canSelect;

    /// <summary>
    /// Destroys every child of _content, slot elements and locked placeholders alike, then drops
    /// the placeholder references.
    /// </summary>
    private void DestroyAllElements()
    {
        if (_selectedObjects != null)
        {
            _selectedObjects.Clear();
        }

        foreach (Transform item in _content.transform)
        {
            Destroy(item.gameObject);
        }

        _lockedSprites.Clear();
    }

    private bool restarted = false;
    /// <summary>
    /// With no tracked elements it wipes _content; otherwise it trims surplus elements from the
    /// tail. It then walks each stack index, instantiating an element past the end of the list or
    /// clearing and reusing the existing one. Each element is bound to its stack and its touch
    /// handler is reconfigured and resubscribed.
    /// </summary>
    public void Refresh()
    {
        int currentStacksCount = _storage.GetStorageStacksCount();
        
        if (!_currentObjs.Any()) {
            DestroyAllElements ();
        } else if (currentStacksCount < _currentObjs.Count) {
            // Example: 5 elements and 3 stacks takes elements 3 and 4 off the list and destroys
            // them.
            List<InventoryElement> elementsToRemove = _currentObjs.GetRange (currentStacksCount, _currentObjs.Count - currentStacksCount);
            _currentObjs.RemoveRange (currentStacksCount, _currentObjs.Count - currentStacksCount);
            foreach (InventoryElement element in elementsToRemove) {
                Destroy (element.gameObject);
            }
        }

        List <GameItemsStack> allItemsStacks = _storage.GetAllStorageStacksItems();
        for (int i = 0; i < currentStacksCount; i++)
        {
            GameItemsStack stack;
            try {
                stack = allItemsStacks.Count <= i ? null : allItemsStacks [i];
            } catch (Exception) {
                
                Debug.LogError (allItemsStacks.Count + " " + i);
                throw;
            }
            InventoryElement elem;
            if (i >= _currentObjs.Count)
            {
                elem = Instantiate(_sampleElement, _content.transform, false);
                _currentObjs.Add(elem);
            }
            else
            {
                elem = _currentObjs[i];
                // Reused elements are cleared before the handlers below are attached again.
                elem.ClearEvents();
            }

            elem.SetStorage(stack, i + _storage.ElementsOffset, _storage);
            // Empty stacks give the touch handler a null item.
            GameItem item = stack.IsEmpty() ? null : Definitions.Get<GameItem>(stack.ItemId);
               
            var touchHandler = elem.GetTouchHandler();
            touchHandler.CustomProxyTransfrom = this._proxyTransform;
            touchHandler.Configure(elem, item, _scrollRect);
            touchHandler.DragStartedEvent += ShowAvaliableSlots;
            touchHandler.DragEndedEvent += UnshowAvaliableSlots;

            touchHandler.DoubleClickEvent += ProceedDoubleClick;
            touchHandler.DragEndHitted += ProceedDragOnHit;
            touchHandler.OneClickEvent += ProceedOneClick;
            touchHandler.ScrollUseEvent += ProceedStartScroll;
            touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
        }

        if (_lockedSize != -1)
        {
            // Example: locked size 10, 6 slots, 3 placeholders gives delta 1, so one placeholder
            // is added. With 8 slots it gives -1, so the oldest placeholder is destroyed.
            var delta = _lockedSize - _currentObjs.Count - _lockedSprites.Count;
            if (delta < 0)
            {
                for (int i = 0; i < Mathf.Abs(delta); i++)
                {
                    Destroy(_lockedSprites[0]);
                    _lockedSprites.RemoveAt(0);
                }

                // The remaining placeholders are moved to the end of the sibling order, behind the
                // slot elements.
                for (int i = 0; i != _lockedSprites.Count; i++)
                {
                    _lockedSprites[i].transform.SetAsLastSibling();
                }
            }
            else if (delta > 0)
            {
                for (int i = 0; i < Mathf.Abs(delta); i++)
                {
                    var obj = Instantiate(_lockedObj, _content.transform, false);
                    _lockedSprites.Add(obj);
                }
            }
        }

        // After each refresh the selection state starts empty and the view clears all highlights.
        _selectedObjects = new Dictionary<GameObject, GameItem>();
        _inventoryView.DeselectAll(true);
    }

    private void ProceedStartScroll(IGameItemReciever sender, GameItem item)
    {
        _inventoryView.DeselectAll ();
    }

    private void ProceedDoubleClick(IGameItemReciever sender, GameItem item)
    {
        _inventoryView.ProccedDoubleClick (sender,item);
    }

    private void ProceedOneClick(IGameItemReciever sender, GameItem item)
    {
        // A click on the slot already clicked last turns selection off, unless a click elsewhere
        // has deselected it since; the pointer-up handler then clears _sender so the next click
        // selects again.
        _canSelect = _sender != sender || !((InventoryElement)sender).GetSelected();
        _sender = sender;

        // Nothing is selected yet; selection is applied on pointer-up, after the view clears every
        // highlight.
        _inventoryView.DeselectAll();
        PlayGUISound();
    }
    /// <summary>
    /// Selects the slot if the preceding click allowed it. Otherwise it forgets the sender, so the
    /// next click on the same slot counts as a fresh one.
    /// </summary>
    private void ProceedOneClickPointerUp(IGameItemReciever sender, GameItem item)
    {
        if (_canSelect)
        {
            _inventoryView.SetSelected(sender);
        }
        else
        {
            _sender = null;    
        }
    }

    /// <summary>
    /// Clears only this controller's elements and does nothing before Init, while _currentObjs is
    /// still null.
    /// </summary>
    public void DeselectAllAtThis()
    {
        if(_currentObjs != null)
            foreach (var element in _currentObjs)
                element.SetSelected(false);
    }

    /// <summary>
    /// The drop takes effect only if the target accepts the dragged source; otherwise it is
    /// ignored.
    /// </summary>
    private void ProceedDragOnHit(GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
    {
        if (reciever.CanRecieve(sender))
        {
            reciever.RecieveGameItem(sender);
        }
    }

    /// <summary>
    /// On drag start the view colours the receivers for the dragged slot; UnshowAvaliableSlots
    /// clears this through DeselectAll on drag end.
    /// </summary>
    public void ShowAvaliableSlots(IGameItemReciever sender, GameItem item)
    {
        _inventoryView.ColoriseRecievers (sender);
    }

    public void UnshowAvaliableSlots(IGameItemReciever item)
    {
        _inventoryView.DeselectAll();
    }

    /// <summary>
    /// Destroys all widgets and unsubscribes from the storage; Refresh needs a storage, so Init
    /// must run again before reuse.
    /// </summary>
    public void Clear()
    {
        DestroyAllElements();
        if (_storage != null)
            _storage.OnUpdate -= this.Refresh;
        _storage = null;
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    /// <summary>
    /// Stops running fly-outs and replaces the queue with values. It then starts the first entry
    /// whose item is shown in a slot; entries with no matching slot are discarded along the way.
    /// When a tween finishes, PlayAnim's callback calls this again with _anims, so the remaining
    /// entries play one after another.
    /// </summary>
    public void MoveItemImageTo(Dictionary<string, Vector3> values)
    {
        ClearAnimations();
        this._anims = values;

       
        if (_anims.Any())
        {
            // Keys are copied first because entries are removed from the dictionary inside the
            // loop.
            List<string> list = this._anims.Keys.ToList<string>();
            string str = string.Empty;
            foreach (string item in list)
            {
                Vector3 pos = this._anims[item];
                str = item;
                if (this.PlayAnim(str, pos))
                {
                    // The started entry is removed before returning, so the next callback moves on
                    // to the following one.
                    this._anims.Remove(str);
                    return;
                }
                this._anims.Remove(str);
            }
        }
    }

    /// <summary>
    /// Uses the first non-empty slot whose item id matches. It clones that slot's icon under the
    /// SimpleUI root, sets its alpha to 0.83 and tweens it to value over 1.5 seconds. Returns false
    /// when no slot holds the item.
    /// </summary>
    private bool PlayAnim(string nameOf, Vector3 value)
    {
        foreach (InventoryElement elem in _currentObjs)
        {
            if (elem.IsEmpty || elem.Item.Id != nameOf)
            {
                continue;
            }

            // Passing true keeps the icon's world position when it is reparented to the UI root.
            GameObject flyingObj = Instantiate(elem._icon.gameObject, SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.transform, true);
            var color = flyingObj.GetComponent<Image>().color;
            color.a = 0.83f;
            flyingObj.GetComponent<Image>().color = color;
            _flyingObjs.Add(flyingObj);

            // On completion the clone is destroyed and the next queued animation starts.
            flyingObj.transform.DOMove(value, 1.5f).OnComplete(() =>
            {
                Destroy(flyingObj);
                MoveItemImageTo(_anims);
            });
            
            return true;
        }
        return false;

    }

    /// <summary>
    /// Returns the icon of the first non-empty slot holding that item id, or null if none does.
    /// </summary>
    public RectTransform GetItemRectTransformByName(string nameOf)
    {
        foreach (InventoryElement elem in _currentObjs)
        {
            if (elem.IsEmpty || elem.Item.Id != nameOf)
            {
                continue;
            }

            return elem._icon.GetComponent<RectTransform>();
        }
        return null;
    }

    /// <summary>
    /// Reports the selection state of the first slot holding that item id; false if the item is not
    /// shown.
    /// </summary>
    public bool IsSelectedItemByName(string nameOf)
    {
        foreach (InventoryElement elem in _currentObjs)
        {
            if (elem.IsEmpty || elem.Item.Id != nameOf)
            {
                continue;
            }
            return elem.GetSelected();
        }
        return false;
    }

    /// <summary>
    /// Kills the tweens of flying icons that still exist and destroys them. Killed tweens do not
    /// fire OnComplete, so the chain in MoveItemImageTo stops. Icons already destroyed by finished
    /// tweens compare equal to null and are skipped.
    /// </summary>
    public void ClearAnimations()
    {
        for (int i = 0; i < _flyingObjs.Count; i++) 
        {
            var obj = _flyingObjs[i];
            if (obj != null)
            {
                obj.transform.DOKill();
                Destroy(obj);
            }

        }

        _flyingObjs.Clear();
    }

    /// <summary>
    /// Hiding the panel stops any fly-outs in progress.
    /// </summary>
    private void OnDisable()
    {
        ClearAnimations();
    }

    private Dictionary<string, Vector3> _anims = new Dictionary<string, Vector3>();
    private List<GameObject> _flyingObjs = new List<GameObject>();
}
