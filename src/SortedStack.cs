/*
 * Keeps items in a list that is re-sorted after every push and every successful removal, so index
 * 0 holds the first item in the comparer's order. Peek and Pop read index 0 and return default(T)
 * when the list is empty. Pop removes through Remove, which re-sorts the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SortedStack<T> 
{
    protected List<T> _items;
    protected IComparer<T> _comparer;

    public int Count { get { return _items.Count; } }

    public SortedStack(IComparer<T> comparer)
    {
        _comparer = comparer;
        _items = new List<T>();
    }

    /// <summary>
    /// With no comparer, List.Sort uses T's default comparer, which throws
    /// InvalidOperationException when T does not implement IComparable.
    /// </summary>
    public SortedStack() : this(null) { }

    /// <summary>
    /// Every push triggers a full sort of the list; the method always returns true.
    /// </summary>
    public virtual bool Push(T obj)
    {
        _items.Add(obj);
        Sort();
        return true;
    }

    public virtual T Peek()
    {
        if (!_items.IsNullOrEmpty())
            return _items[0];
        return default(T);
    }

    public virtual T Pop()
    {
        if (!_items.IsNullOrEmpty())
        {
            T item = _items[0];
            // List.Remove deletes the first element equal to item, which here is the element at
            // index 0 itself.
            Remove(item);
            return item;
        }
        return default(T);
    }

    protected bool Remove(T obj)
    {
        var result = _items.Remove(obj);

        if (result)
            Sort();

        return result;
    }

    protected virtual void Sort()
    {
        if (_comparer != null)
            _items.Sort(_comparer);
        else
            _items.Sort();
    }
}
