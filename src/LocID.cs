using System;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Names one localized string. Data files give the key text, the first column of the LocDB
	/// row, and Id is that text's hash in the running process, the same hash Localizer keys its
	/// table by (string hashes differ from one process to the next, so an Id is never stored).
	/// Text is the fallback shown when the table has no string for the key. A LocID without a key
	/// is the invalid one, equal to Localizer.InvalidLocID. Two LocIDs are equal when their Ids
	/// are.
	/// </summary>
	[Serializable]
	public class LocID : ISerializationCallbackReceiver
	{
		private const int kInvalidId = 0;

#pragma warning disable 0649
		[SerializeField]
		private string m_key;

		[SerializeField]
		private SharedString m_text = new SharedString();
#pragma warning restore 0649

		private int mId = kInvalidId;
		private bool mIdSet;

		/// <summary>
		/// The invalid LocID.
		/// </summary>
		public LocID()
		{
		}

		/// <summary>
		/// A LocID for a numeric id that is already known; it has no key.
		/// </summary>
		public LocID(int id)
		{
			mId = id;
			mIdSet = true;
		}

		/// <summary>
		/// The hash of the key text, 0 when there is no key.
		/// </summary>
		public int Id
		{
			get
			{
				if (!mIdSet)
				{
					mId = string.IsNullOrEmpty(m_key) ? kInvalidId : m_key.GetHashCode();
					mIdSet = true;
				}
				return mId;
			}
		}

		/// <summary>
		/// The fallback text; a string can be assigned directly.
		/// </summary>
		public SharedString Text
		{
			get { return m_text ?? (m_text = new SharedString()); }
			set { m_text = value; }
		}

		public void OnBeforeSerialize()
		{
		}

		/// <summary>
		/// A new key may have been read, so the Id is worked out again on next use.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (!string.IsNullOrEmpty(m_key))
			{
				mIdSet = false;
			}
		}

		public static implicit operator int(LocID locID)
		{
			return ReferenceEquals(locID, null) ? kInvalidId : locID.Id;
		}

		/// <summary>
		/// A LocID keyed by the given text, which is also its fallback text.
		/// </summary>
		public static implicit operator LocID(string key)
		{
			LocID locID = new LocID();
			if (!string.IsNullOrEmpty(key))
			{
				locID.m_key = key;
				locID.Text = key;
			}
			return locID;
		}

		public static bool operator ==(LocID lhs, LocID rhs)
		{
			if (ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
			{
				return false;
			}
			return lhs.Id == rhs.Id;
		}

		public static bool operator !=(LocID lhs, LocID rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			LocID other = obj as LocID;
			return !ReferenceEquals(other, null) && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id;
		}
	}
}
