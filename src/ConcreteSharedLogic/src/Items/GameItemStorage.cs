/*
 * Keeps a fixed number of item slots as GameItemsStack objects and moves item counts in and out of
 * them. Add fills stacks that already hold the item, then empty slots. Remove takes units from the
 * lowest-durability or smallest stacks. Separate halves a stack into a free slot, and SetAt,
 * RemoveAt and ClearAt each act on one slot. Item data is looked up in Definitions by item id, and
 * stacks are changed through IGameItemStackInternal. Changes are reported through three delegates
 * that are not serialized; AddListener and RemoveListener chain onto OnStorageChange.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using ExportLib;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.src.Items {
    /// <summary>
    /// Хранит определенной длины массив с предметами
    /// </summary>
    [MessagePackObject]
    public class GameItemStorage : IStorage {
        /// <summary>
        /// Массив
        /// </summary>
        [Key(0)] public List<GameItemsStack> Stacks = new List<GameItemsStack>();

        /// <summary>
        /// Длина массива
        /// </summary>
        [Key(1)] public int MaxCapacity;


        /// <summary>
        /// Евент на изменение
        /// </summary>
        [IgnoreMember] public Action OnStorageChange = () => { };

        /// <summary>
        /// Евент на удаление елемента
        /// </summary>
        [IgnoreMember] public Action<string, int> OnItemRemoved = (a, b) => { };

        /// <summary>
        /// Евент на добавление елемента
        /// </summary>
        [IgnoreMember] public Action<string, int> OnItemAdd = (a, b) => { };

        /// <summary>
        /// Создает стореж с определенной заполностью
        /// </summary>
        /// <param name="capacity">Требуемая длина</param>
        /// <returns />
        public static GameItemStorage CreateByCapacity(int capacity) {
            // A capacity of 0 or less leaves the list empty, because the fill loop never runs.
            var storage = new GameItemStorage();
            storage.Stacks = new List<GameItemsStack>();
            storage.MaxCapacity = capacity;
            while (storage.Stacks.Count < storage.MaxCapacity)
                storage.Stacks.Add(new GameItemsStack());

            return storage;
        }

        /// <summary>
        /// Меняет длину массива
        /// </summary>
        public void Resize(int newSize) {
            // Shrinking drops the stacks past the new size along with their items; growing adds
            // empty stacks up to the new size.
            MaxCapacity = newSize;
            if (Stacks.Count > newSize)
                Stacks.RemoveRange(newSize, Stacks.Count - newSize);
            while (Stacks.Count < newSize)
                Stacks.Add(new GameItemsStack());
        }

        /// <summary>
        /// Очищает определенный индекс
        /// </summary>
        internal void ClearAt(int index) {
            // Replaces the object instead of clearing it, so code still holding the old stack sees
            // its former item and count.
            Stacks[index] = new GameItemsStack();
        }

        /// <summary>
        /// Возвращает весь массив
        /// </summary>
        /// <returns />
        public List<GameItemsStack> GetAllElements() {
            return Stacks;
        }

        /// <summary>
        /// Устанавливает определенный индекс массива
        /// </summary>
        /// <param name="index">индекс</param>
        /// <param name="item">ид</param>
        /// <param name="count">количество</param>
        /// <param name="collectedCount">собраное количество</param>
        /// <param name="durability">прочность(только для предметов c прочностью)</param>
        public void SetAt(int index, string item, byte count, byte collectedCount = 0, int durability = 0) {
            IGameItemStackInternal stack = Stacks[index];
            stack.Clear();

            // The slot was cleared just above, so nothing of its former item survives whatever id
            // is given here.
            stack.Item = Definitions.Get<GameItem>(item);
            stack.ItemId = item;
            stack.Durability = durability;
            
            // The stack was cleared above, so the given count replaces whatever it held.
            stack.Add(count, collectedCount);
            // Only OnStorageChange fires here; OnItemAdd is raised by Add alone.
            InvokeChange();
        }

        /// <summary>
        /// возвращает элемент по индексу из стореджа
        /// </summary>
        public GameItemsStack GetAt(int index) {
            return Stacks[index];
        }

        /// <summary>
        /// удаляет элемент по индексу из стореджа
        /// </summary>
        /// <param name="index">индекс</param>
        /// <param name="silence">удалить без события</param>
        public void RemoveAt(int index, bool silence = false) {
            // Captured before ClearAt swaps in a fresh stack, so the event below can still report
            // the old id and count.
            var stack = Stacks[index];
            ClearAt(index);
            // With silence set, the slot is still cleared but neither event fires.
            if (!silence) {
                OnItemRemoved(stack.ItemId, stack.Count);

                OnStorageChange();    
            }
        }

        /// <summary>
        /// убрать 1 элемент
        /// </summary>
        /// <param name="index">индекс</param>
        public void RemoveOneAt(int index) {
            IGameItemStackInternal stack = Stacks[index];

            // An empty slot throws before anything changes or any event fires.
            if (stack.Count < 1) {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            stack.RemoveOne();
            // Reports exactly one unit removed; this method never calls Clear, even if the stack
            // reaches zero.
            OnItemRemoved(stack.ItemId, 1);

            OnStorageChange();
        }

        /// <summary>
        /// Добавить элемент
        /// </summary>
        /// <param name="item">Ид</param>
        /// <param name="count">количество</param>
        /// <param name="collectedCount">количество собраное</param>
        /// <param name="durabilityMult">множитель прочности</param>
        /// <returns>Количество добавленных элементов</returns>
        public int Add(string item, int count, int collectedCount, float durabilityMult = 1f) {
            
            // An unknown id throws ArgumentException before any slot is touched.
            var itemConf = Definitions.TryGetClone<GameItem>(item);

            if (itemConf == null)
                throw new ArgumentException("item " + item);

            var leftCollected = collectedCount;
            // Null for items without durability, which PrepareStack turns into durability 0.
            var durability = itemConf as IDurabityble;
            var left = count;

            // Items with StackSize 1 or less skip this top-up pass; the second pass still accepts
            // same-id stacks that are not full.
            if (itemConf.StackSize > 1) {
                for (var i = 0; i < Stacks.Count; i++) {
                    var stack = Stacks[i];
                    if (stack.ItemId == item && !stack.IsFilled()) {
                        // A matching slot that reports empty gets fresh item data and durability
                        // before the first push.
                        if (stack.IsEmpty())
                            PrepareStack(stack, item, itemConf, durability, durabilityMult);

                        // The loop stops when nothing is left or Push returns false. The
                        // post-decrement runs on every Push attempt, including one that fails, so
                        // collected units are spent in order of attempts.
                        while (left > 0 && ((IGameItemStackInternal) stack).Push(leftCollected-- > 0))
                            left--;

                        if (left == 0)
                            break;
                    }
                }
            }

            // Second pass in index order: the first empty slot or non-full same-id stack takes the
            // rest. Example: count 5 where an existing stack accepts 3 leaves 2, which go into the
            // earliest empty slot.
            if (left > 0) {
                for (var i = 0; i < Stacks.Count; i++) {
                    var stack = Stacks[i];
                    if (stack.IsEmpty() || (stack.ItemId == item && !stack.IsFilled())) {
                        if (stack.IsEmpty())
                            PrepareStack(stack, item, itemConf, durability, durabilityMult);

                        while (left > 0 && ((IGameItemStackInternal) stack).Push(leftCollected-- > 0))
                            left--;

                        if (left == 0)
                            break;
                    }
                }
            }

            // Events fire only if at least one unit was placed. The return value can be below
            // count, and is 0 when no slot had room.
            if (left != count) {
                OnItemAdd(item, count - left);
                OnStorageChange();
            }

            return count - left;
        }

        /// <summary>
        /// Durability is the item's durability times the multiplier, truncated by the int cast: 100
        /// × 0.75 gives 75, 100 × 0.333 gives 33. Items without IDurabityble get 0.
        /// </summary>
        private static void PrepareStack(GameItemsStack stack, string item, GameItem itemConf,
            IDurabityble durability, float durabilityMult) {
            var internalStack = (IGameItemStackInternal) stack;
            internalStack.Clear();
            internalStack.ItemId = item;
            internalStack.Item = itemConf;
            internalStack.Durability = (int) ((durability?.GetDurability() ?? 0) * durabilityMult);
        }

        /// <summary>
        /// Подписаться на изменения
        /// </summary>
        public void AddListener(Action action) {
            // Standard delegate chaining; RemoveListener takes off the last matching registration.
            OnStorageChange += action;
        }

        /// <summary>
        /// отписаться от изменения
        /// </summary>
        /// <param name="action"></param>
        public void RemoveListener(Action action) {
            OnStorageChange -= action;
        }

        public void InvokeChange() {
            OnStorageChange();
        }

        /// <summary>
        /// количество свободных стаков
        /// </summary>
        /// <returns></returns>
        public int GetFreeStacksCount() {
            var result = 0;
            for (var i = 0; i < Stacks.Count; i++) {
                if (Stacks[i].IsEmpty())
                    result++;
            }

            return result;
        }

        /// <summary>
        /// возвращает длину стореджа
        /// </summary>
        /// <returns></returns>
        public int GetMaxCapacity() {
            return MaxCapacity;
        }

        /// <summary>
        /// индекс свободного стака
        /// </summary>
        /// <returns></returns>
        public int GetFreeStackIndex() {
            for (var i = 0; i < Stacks.Count; i++) {
                if (Stacks[i].IsEmpty())
                    return i;
            }

            // -1 means no slot is empty.
            return -1;
        }

        /// <summary>
        /// удалить определенное количество элементов
        /// </summary>
        /// <param name="id">ид</param>
        /// <param name="count">количество</param>
        public void Remove(string id, int count) {
            // The total over all stacks must cover count, otherwise it throws before any change. A
            // count of 0 removes nothing but still fires OnStorageChange.
            var resultCount = Count(id);
            if (resultCount < count)
                throw new ArgumentOutOfRangeException(nameof(id));

            var refType = Definitions.Get<GameItem>(id);

            // For durable items with more than one unit in total, each unit comes from the
            // lowest-Durability stack; the strict comparison sends ties to the lowest index.
            if (refType is IDurabityble && resultCount > 1) {
                for (var j = 0; j < count; j++) {
                    var durability = int.MaxValue;
                    var index = -1;

                    for (var i = 0; i < Stacks.Count; i++) {
                        var item = Stacks[i];

                        if (item.IsEmpty() || item.ItemId != id)
                            continue;

                        if (item.Durability < durability) {
                            durability = item.Durability;
                            index = i;
                        }
                    }

                    if (index > -1) {
                        ((IGameItemStackInternal) Stacks[index]).RemoveOne();
                        // A stack drained to zero is cleared so it counts as a free slot.
                        if (((IGameItemStackInternal) Stacks[index]).Count == 0)
                            ((IGameItemStackInternal) Stacks[index]).Clear();
                    }
                }
            } else {
                // Otherwise each unit comes from the smallest same-id stack, with ties going to
                // the lowest index. Example: stacks of 5 and 2, removing 3: 2→1, then 1→0
                // (cleared), then 5→4.
                for (var i = 0; i < count; i++) {
                    var index = -1;
                    // Starting at 256 means any matching stack holding fewer than 256 is picked on
                    // first sight.
                    var size = 256;

                    for (var j = 0; j < Stacks.Count; j++) {
                        var item = Stacks[j];

                        if (item.IsEmpty() || item.ItemId != id)
                            continue;

                        if (item.Count < size) {
                            index = j;
                            size = item.Count;
                        }
                    }

                    IGameItemStackInternal ss = Stacks[index];
                    ss.RemoveOne();

                    if (ss.Count == 0)
                        ss.Clear();
                }
            }

            // Only OnStorageChange fires; this method does not raise OnItemRemoved.
            OnStorageChange();
        }

        /// <summary>
        /// разделить стак
        /// </summary>
        /// <param name="index">индекс стака</param>
        public void Separate(int index) {
            // Needs at least one empty slot and at least two units in the source, otherwise it
            // throws ArgumentOutOfRangeException.
            if (GetFreeStacksCount() == 0) {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            var targetStack = GetAt(index);

            if (targetStack.Count < 2) {
                throw new ArgumentOutOfRangeException(nameof(index));
            }


            // The new stack gets the floor half, and its collected count is capped at that half.
            // Example: 7 units with 5 collected gives a new stack of 3 with 3 collected, and the
            // source keeps 4.
            var newCount = targetStack.Count / 2;
            var newCollected = targetStack.CollectedCount > newCount ? newCount : targetStack.CollectedCount;
            
            for (var i = 0; i < Stacks.Count; i++) {
                // The first empty slot other than the source, in index order, receives the split
                // with the same item and durability.
                if (i == index) continue;

                var stack = Stacks[i];

                if (stack.IsEmpty()) {
                    var newStack = (IGameItemStackInternal) stack;
                    newStack.ItemId = targetStack.ItemId;
                    newStack.Item = targetStack.Item;
                    newStack.Durability = targetStack.Durability;
                    newStack.Add((byte) newCount, (byte) newCollected);

                    ((IGameItemStackInternal) targetStack).RemoveCount((byte) newCount);

                    break;
                }
            }

            OnStorageChange();
        }

        /// <summary>
        /// возвращает количество определенных предметов в сторадже
        /// </summary>
        /// <param name="id">ид предмета</param>
        /// <returns>количество предметов</returns>
        public int Count(string id) {
            var result = 0;
            for (var i = 0; i < Stacks.Count; i++) {
                var rec = Stacks[i];
                // Only non-empty stacks whose id matches are summed.
                if (!rec.IsEmpty() && rec.ItemId == id) {
                    result += rec.Count;
                }
            }

            return result;
        }


        /// <summary>
        /// количество места под этот id
        /// </summary>
        public int FreeCountFor(string id) {
            // An empty slot offers a full StackSize, and a same-id stack offers StackSize minus
            // its Count. Example: StackSize 20 with one empty slot and one stack of 15 gives 25.
            var refType = Definitions.Get<GameItem>(id);

            var result = 0;
            for (var i = 0; i < Stacks.Count; i++) {
                var stack = Stacks[i];
                if (stack.IsEmpty()) {
                    result += refType.StackSize;
                } else if (stack.ItemId == id) {
                    result += refType.StackSize - stack.Count;
                }
            }

            return result;
        }
    }
}
