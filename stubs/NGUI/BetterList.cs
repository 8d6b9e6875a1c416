// Stand-in for NGUI: BetterList<T>, NGUI's list with a public buffer and size.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unlike NGUI's BetterList, this one has no Pop, Trim or Release.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size = 0;

	/// The game's callers also read the size as Count.
	public int Count { get { return size; } }

	public delegate int CompareFunc(T left, T right);

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	void AllocateMore()
	{
		T[] more = (buffer != null) ? new T[Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0) Array.Copy(buffer, more, size);
		buffer = more;
	}

	public void Clear() { size = 0; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}

	public void Insert(int index, T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		if (index > -1 && index < size)
		{
			Array.Copy(buffer, index, buffer, index + 1, size - index);
			buffer[index] = item;
			++size;
		}
		else Add(item);
	}

	public bool Contains(T item) { return IndexOf(item) != -1; }

	public int IndexOf(T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> cmp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (buffer == null || index < 0 || index >= size) return;
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public T[] ToArray()
	{
		T[] arr = new T[size];
		if (size > 0) Array.Copy(buffer, arr, size);
		return arr;
	}

	public void Sort(CompareFunc comparer)
	{
		if (size < 2) return;
		// stable, as NGUI's bubble sort is
		KeyValuePair<int, T>[] keyed = new KeyValuePair<int, T>[size];
		for (int i = 0; i < size; ++i) keyed[i] = new KeyValuePair<int, T>(i, buffer[i]);
		Array.Sort(keyed, (a, b) => { int c = comparer(a.Value, b.Value); return c != 0 ? c : a.Key.CompareTo(b.Key); });
		for (int i = 0; i < size; ++i) buffer[i] = keyed[i].Value;
	}
}
