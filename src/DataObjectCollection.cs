/*
 * Provides two containers of data objects. One is a ScriptableObject asset whose serialized list
 * is edited through index, add, insert and remove calls. The other is a serializable list wrapper
 * with a shared empty instance, copy constructors, shuffling and predicate queries. Both hand back
 * their elements through enumeration, and the asset can also cast them into a typed list or map
 * them with a converter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class DataObjectCollection : ScriptableObject, IEnumerable<DataObject>
	{
		public DataObjectCollection() {}
		public DataObject this[int index] { get { return m_elements[index]; } }
		public int Count { get { return m_elements.Count; } }
		/// <summary>
		/// Picks an index with Rand.Range over the element count, so each read may return a
		/// different element.
		/// </summary>
		public DataObject RandomElement { get { return m_elements[Rand.Range(0, m_elements.Count)]; } }

		public bool Contains(DataObject data) { return m_elements.Contains(data); }
		public int IndexOf(DataObject data) { return m_elements.IndexOf(data); }
		public void Add(DataObject element) { m_elements.Add(element); }
		public void Insert(int index, DataObject element) { m_elements.Insert(index, element); }
		public void Remove(DataObject element) { m_elements.Remove(element); }

		/// <summary>
		/// Appends to destination without clearing it; an element that is not a T makes the cast
		/// throw, leaving destination partly filled.
		/// </summary>
		public void CopyTo<T>(List<T> destination)
			where T: DataObject
		{
			foreach(var current in m_elements)
			{
				var result = (T)current;
				destination.Add(result);
			}
		}
		public List<TOutput> ConvertAll<TOutput>(Converter<DataObject, TOutput> converter)
		{
			return m_elements.ConvertAll(converter);
		}

		public IEnumerator<DataObject> GetEnumerator() { return m_elements.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		[SerializeField]
		protected List<DataObject> m_elements = new List<DataObject>();
	}

	[Serializable]
	public class DataObjectList : IEnumerable<DataObject>
	{
		/// <summary>
		/// One instance shared by every caller, so anything added to it is seen wherever None is
		/// used.
		/// </summary>
		public static readonly DataObjectList None = new DataObjectList();
		private List<DataObject> m_values;

		public int Count { get { return m_values.Count; } }

		public DataObject this[int index]
		{
			get { return m_values[index]; }
			set { m_values[index] = value; }
		}

		/// <summary>
		/// The setter stores the given list itself, not a copy, so later changes through either
		/// reference show in both.
		/// </summary>
		public List<DataObject> values
		{
			get { return m_values; }
			set { m_values = value; }
		}

		public DataObjectList()
		{
			m_values = new List<DataObject>();
		}

		public DataObjectList(DataObject value)
		{
			m_values = new List<DataObject>();
			m_values.Add(value);
		}

		public DataObjectList(List<DataObject> values)
		{
			m_values = new List<DataObject>(values);
		}

		public DataObjectList(DataObjectList values)
		{
			m_values = new List<DataObject>();
			foreach(DataObject value in values)
			{
				m_values.Add(value);
			}
		}

		public void Shuffle()
		{
			m_values.Shuffle();
		}

		/// <summary>
		/// Walks by index and rereads Count on each step, so elements added during iteration are
		/// also yielded where the List enumerator would throw.
		/// </summary>
		public IEnumerator<DataObject> GetEnumerator()
	    {
	        for (int i = 0; i < m_values.Count; ++i)
	        {
	            yield return m_values[i];
	        }
	    }

	    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	    {
			return GetEnumerator();
	    }

		public void Add(DataObject value)
		{
			m_values.Add(value);
		}

		public void AddRange(DataObjectList values)
		{
			m_values.AddRange(values.values);
		}

		public void AddRange(List<DataObject> values)
		{
			m_values.AddRange(values);
		}

		public bool Contains(DataObject value)
		{
			return m_values.Contains(value);
		}

		public bool Remove(DataObject value)
		{
			return m_values.Remove(value);
		}

		public int RemoveAll(Predicate<DataObject> match)
		{
			return m_values.RemoveAll(match);
		}

		public void Clear()
		{
			m_values.Clear();
		}

		public DataObject Find(Predicate<DataObject> match)
		{
			return m_values.Find(match);
		}

		public bool Exists(Predicate<DataObject> match)
		{
			return m_values.Exists(match);
		}
	}
}
