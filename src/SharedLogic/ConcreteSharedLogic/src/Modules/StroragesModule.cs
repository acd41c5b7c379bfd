/*
 * Routes storage operations by integer id: 0 is the player inventory module, 1 is the equipment
 * module, and every other id is a GameItemStorage held in this module's state. Most commands
 * resolve the id with GetById and forward the call to the IStorage. Swap, the TakeAll methods and
 * AddFrom move stacks between two storages and then call InvokeChange so that listeners refresh.
 * RegisterStorage hands out ids from 2 upward. Other ids must be registered before use, because
 * GetById's dictionary lookup throws for an unknown id.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using Newtonsoft.Json;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.Items;
 

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{ 
	[MessagePackObject] 
	public class StoragesModuleState
	{ 
		[Key(0)] 
		public Dictionary<int, GameItemStorage> Storages;
	}
	
	public class StoragesModule : ModuleBase<StoragesModuleState> 
	{
		/// <summary>
		/// Looked up once in the constructor and returned whenever id 0 is asked for.
		/// </summary>
		private PlayerInventoryModule _playerInventoryModule;
		
		public StoragesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
		{
			_playerInventoryModule = sharedLogic.Get<PlayerInventoryModule>();
		}

		internal int RegisterStorage(int capacity)
		{
			int ret = -1;
			// Takes the lowest unused id from 2 upward, so ids freed by UnRegisterStorage get
			// reused; for example, with 2 and 4 registered, the next call returns 3.
			for (int i = 2; i < Int32.MaxValue; i++)
			{
				if (!State.Storages.ContainsKey(i))
				{ 
					State.Storages.Add(i, GameItemStorage.CreateByCapacity(capacity));
					ret = i;
					break;
				}
			}
			return ret;
		}

		public IStorage GetPlayerInventory()
		{
			return GetById(0);
		}

		internal void UnRegisterStorage(int indx)
		{
			if (State.Storages.ContainsKey(indx))
			{
				State.Storages.Remove(indx);
			}
		}

		public List<GameItemsStack> GetAllElements(int storageIndex)
		{
			return GetById(storageIndex).GetAllElements();
		}

		internal GameItemsStack GetAt(int storgaeIndex, int index)
		{
			return GetById(storgaeIndex).GetAt(index);
		}
		
		[SharedLogicCommand]
		internal void RemoveAt(int storageIndex, int index, bool silence = false)
		{
			GetById(storageIndex).RemoveAt(index, silence);
		}

		[SharedLogicCommand]
		internal void RemoveOneAt(int storageIndex, int index)
		{
			GetById(storageIndex).RemoveOneAt(index);
		}

		[SharedLogicCommand]
		internal int Add(int storgeindex, string item, int count, byte collectedCount = 0, float durabilityMult = 1f)
		{
			return GetById(storgeindex).Add(item, count, collectedCount, durabilityMult);
		}

		public int GetFreeStacksCount(int storageIndex)
		{
			return GetById(storageIndex).GetFreeStacksCount();
		}

		[SharedLogicCommand]
		internal void Swap(int storageindexFrom, int storageIndexTo, int from, int to)
		{
			if (storageindexFrom == storageIndexTo && from == to)
				return;
			var fromStorage = GetById(storageindexFrom);
			var toStorage = GetById(storageIndexTo);
			var fromStack = fromStorage.GetAt(from);
			var toStack = toStorage.GetAt(to);

			var colCount = fromStack.CollectedCount;

			// When both slots hold the same item, units move one at a time. The argument to Push
			// is true only for the first CollectedCount pushes. The loop ends when the target
			// refuses a unit or the source runs out.
			if (!toStack.IsEmpty() && fromStack.ItemId == toStack.ItemId && !fromStack.IsEmpty())
			{
				while (((IGameItemStackInternal)toStack).Push(colCount-- > 0))
				{
					((IGameItemStackInternal)fromStack).RemoveOne();
					if (fromStack.Count == 0)
					{
						((IGameItemStackInternal)fromStack).Clear();
						break;
					}
				}
			}
			else
			{
				// Otherwise the two slots are exchanged. Both originals are captured first, then
				// both slots get new cleared stacks, then each original is written into the other
				// slot. A slot is removed instead when the original it would receive was empty.
				var fromRes = fromStorage.GetAllElements()[from];
				var toRes = toStorage.GetAllElements()[to];

				fromStorage.GetAllElements()[from] = new GameItemsStack();
				((IGameItemStackInternal)fromStorage.GetAllElements()[from]).Clear();
				toStorage.GetAllElements()[to] = new GameItemsStack();
				((IGameItemStackInternal)toStorage.GetAllElements()[to]).Clear();

				if (!toRes.IsEmpty())
					fromStorage.SetAt(from, toRes.ItemId, toRes.Count, toRes.CollectedCount, toRes.Durability);
				else
					fromStorage.RemoveAt(from, false);

				if (!fromRes.IsEmpty())
					toStorage.SetAt(to, fromRes.ItemId, fromRes.Count, fromRes.CollectedCount, fromRes.Durability);
				else
					toStorage.RemoveAt(to, false);
			}
			// Both storages are notified, which fires twice when the swap happens inside one
			// storage.
			fromStorage.InvokeChange();
			toStorage.InvokeChange();
		}

		internal void Resize(int storageIndex, int newSize)
		{
			// Only State.Storages is checked, so ids 0 and 1 and unknown ids are ignored.
			if (State.Storages.ContainsKey(storageIndex))
			{
				State.Storages[storageIndex].Resize(newSize);
			}
		}

		protected override void AfterSetState()
		{ 
			
		}

		protected override void MakeDefaultStateProtected()
		{ 
			State = new StoragesModuleState
			{ 
				Storages = new Dictionary<int, GameItemStorage>()
			};
		}
		
		internal IStorage GetById(int id)
		{
			switch (id)
			{
				case 0:
					return _playerInventoryModule;
				case 1:
					return this.SharedLogic.Get<EquipmentModule>();
				default:
					return State.Storages[id];
			}
		}

		[SharedLogicCommand]
		internal void Separate(int storageIndex, int index)
		{
			GetById(storageIndex).Separate(index);
		}
		
		[SharedLogicCommand]
		internal void Remove(int storageIndex, string id, int count)
		{
			GetById(storageIndex).Remove(id, count);
		}
		
		[SharedLogicCommand]
		internal void TakeAllFromToPlayerInventory(int storgaindex)
		{
			// The player inventory is never emptied into itself.
			if (storgaindex == 0)
				return;

			var currentStorage = GetById(storgaindex);
			var playerStorage = GetById(0);
			bool needToRepeat = true;
			bool needToCheck = true;
			// Passes repeat while the previous pass both moved something and found a non-empty
			// slot. A pass that moves nothing, or finds the storage empty, ends the loop, so items
			// that do not fit stay where they are.
			while (needToRepeat && needToCheck)
			{
				needToRepeat = false;
				needToCheck = false;
				for (int i = 0; i < currentStorage.GetMaxCapacity(); i++)
				{
					var stack = currentStorage.GetAt(i);
					if (!stack.IsEmpty())
					{
						needToCheck = true;
						
						// Items with stack size 1 take one free player slot each; when no slot is
						// free, the item stays.
						if (stack.Item.StackSize == 1)
						{
							var freePlayerStack = playerStorage.GetFreeStackIndex();
							if (freePlayerStack != -1)
							{
								playerStorage.SetAt(freePlayerStack, stack.ItemId, 1, stack.CollectedCount, stack.Durability);
								needToRepeat = true;
								((IGameItemStackInternal)stack).Clear();
							}
						}
						else
						{
							// Add returns how many units were taken, and only that many leave the
							// source; for example, if 10 are offered and 6 fit, 4 remain.
							var count = playerStorage.Add(stack.ItemId, stack.Count, stack.CollectedCount, 1f);
							if (count > 0)
							{
								((IGameItemStackInternal)stack).RemoveCount((byte)count);
								if (stack.Count == 0)
								{
									((IGameItemStackInternal)stack).Clear();
								}
								needToRepeat = true;
							}
						}
					}
				}	
			}
			currentStorage.InvokeChange();
		}

		[SharedLogicCommand]
		internal void TakeAllFromConcreteStackToPlayerInventory(int storgaindex, int stackIndex)
		{
			if (storgaindex == 0)
				return;
			
			var currentStorage = GetById(storgaindex);
			var playerStorage = GetById(0);
			// Applies the same transfer rules as TakeAllFromToPlayerInventory once, to a single
			// slot, with no repeat passes.
			var stack = currentStorage.GetAt(stackIndex);

			if (stack.IsEmpty())
				return;

			if (stack.Item.StackSize == 1)
			{
				var freePlayerStack = playerStorage.GetFreeStackIndex();
				if (freePlayerStack != -1)
				{
					playerStorage.SetAt(freePlayerStack, stack.ItemId, 1, stack.CollectedCount, stack.Durability);
					((IGameItemStackInternal)stack).Clear();
				}
			}
			else
			{
				var count = playerStorage.Add(stack.ItemId, stack.Count, stack.CollectedCount, 1f);
				if (count > 0)
				{
					((IGameItemStackInternal)stack).RemoveCount((byte)count);
					if (stack.Count == 0)
					{
						((IGameItemStackInternal)stack).Clear();
					}
				}
			}
			currentStorage.InvokeChange();
		}

		public int Count(int storageIndex, string id)
		{
			return GetById(storageIndex).Count(id);
		}

		public void SubscribeToChange(Action onUpdate, int storageId)
		{
			GetById(storageId).AddListener(onUpdate);
		}

		public void UnsubscribeToChange(Action onUpdate, int storageId)
		{
			GetById(storageId).RemoveListener(onUpdate);
		}

		public bool Contains(int storageIndex)
		{
			return State.Storages.ContainsKey(storageIndex);
		}

		[SharedLogicCommand]
		internal void AddFrom(int fromIndex, int toIndex, int indexOfStack)
		{
			var fromStorage = GetById(fromIndex);
			var toStorage = GetById(toIndex);
			var stack = fromStorage.GetAt(indexOfStack);
			int result = 0;
			// Stackable items move through Add, and only the accepted count leaves the source. An
			// item with stack size 1 is instead swapped into a free target slot, which empties the
			// source slot.
			if (stack.Item.StackSize > 1)
			{
				result = toStorage.Add(stack.ItemId, stack.Count, stack.CollectedCount, 1f);
				((IGameItemStackInternal)stack).RemoveCount((byte)result);
				if (stack.Count == 0)
				{
					fromStorage.RemoveAt(indexOfStack, false);
				}
			}
			else
			{
				var freeStack = toStorage.GetFreeStackIndex();
				if (freeStack != -1)
				{
					Swap(fromIndex, toIndex, indexOfStack, freeStack);
					result = 1;
				}
			}

			// Swap already notifies both storages. Here only the source is notified, and only when
			// something moved.
			if (result != 0)
			{
				fromStorage.InvokeChange();
			}
		}

		internal bool IsEmpty(int inventoryId)
		{
			// Reads State.Storages directly, so an unregistered id, including 0 or 1 when absent
			// from that dictionary, counts as empty.
			if (!State.Storages.ContainsKey(inventoryId))
				return true;

			int count = State.Storages[inventoryId].Stacks.Count;
			for (int i = 0; i < count; i++)
			{
				if (!State.Storages[inventoryId].Stacks[i].IsEmpty())
					return false;
			}
			return true;
			
		}
	} 
}
