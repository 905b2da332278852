/*
 * Maps each key to a list of values and keeps the keys in sorted order, using the default comparer
 * or one passed in. Add appends to the key's list and creates the list on first use, so duplicate
 * values under one key are all kept, in insertion order.
 */
using System.Collections.Generic;
 
public class MultiSortedDictionary<Key, Value>
{
	SortedDictionary<Key, List<Value>> dic_;

	public MultiSortedDictionary()
	{
		dic_ = new SortedDictionary<Key, List<Value>>();
	}

	public MultiSortedDictionary(IComparer<Key> comparer)
	{
		dic_ = new SortedDictionary<Key, List<Value>>(comparer);
	}

	public void Add(Key key, Value value)
	{
		List<Value> list = null;

		if (dic_.TryGetValue(key, out list))
		{
			list.Add(value);
		}
		else
		{
			list = new List<Value>();
			list.Add(value);
			dic_.Add(key, list);
		}
	}

	public bool ContainsKey(Key key)
	{
		return dic_.ContainsKey(key);
	}

	/// <summary>
	/// Reading a key that is absent creates and stores an empty list, so after this lookup
	/// ContainsKey returns true for it and keys includes it.
	/// </summary>
	public List<Value> this[Key key]
	{
		get{
			List<Value> list = null;

			if (dic_.TryGetValue(key, out list) == false)
			{
				list = new List<Value>();
                dic_.Add(key, list);
            }

            return list;
        }
    }

    public IEnumerable<Key> keys {
        get {
            return dic_.Keys;
        }
    }
}
