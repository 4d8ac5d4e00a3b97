/*
 * Lets a recyclable entity return its extensions to a recorded starting state. For each extension
 * type not yet seen under this pool id, Initialize reads the current value of every [Restorable]
 * field and property and stores a setter that writes that value back. The map is static, so the
 * first entity initialized for a given type and id supplies the values used by all later ones.
 * Setup replays those setters on each cached component.
 */
namespace Landetor
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Reflection;
	using System;

	public class PoolExt : Extension
	{
		[GUID]
		[SerializeField]
		private string m_id;

		[SerializeField]
		private int m_count;

		public string Id
		{
			get { return m_id; }
		}

		public int Count
		{
			get { return m_count; }
		}

		private static Dictionary<int, List<Action<Component>>> sActionMap = new Dictionary<int, List<Action<Component>>>();
		/// <summary>
		/// This scratch list is shared by all instances and is filled and cleared within a single
		/// Initialize call.
		/// </summary>
		private static List<Component> sComponents = new List<Component>();

		private List<Component> mComponents = new List<Component>();

		public override void Initialize()
		{
			// Cache all extensions.
			sComponents.Add(GetComponent<Entity>());
			sComponents.AddRange(GetComponents<Extension>());

			// Go through extensions and cache members with [Restorable].
			foreach (Component element in sComponents)
			{
				mComponents.Add(element);

				Type extensionType = element.GetType();
				List<Action<Component>> setActions;
				if (!sActionMap.TryGetValue(GetKey(extensionType), out setActions))
				{
					setActions = new List<Action<Component>>();
					foreach (MemberInfo member in extensionType.GetMembers(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
					{
						// Attributes are looked up including inherited ones. Each captured value
						// is read once here, not at replay time.
						object[] attributes = member.GetCustomAttributes(typeof(RestorableAttribute), true);
						if (attributes.Length > 0)
						{
							object initialValue = null;
							if (member is FieldInfo)
							{
								initialValue = (member as FieldInfo).GetValue(element);
							}
							else if (member is PropertyInfo)
							{
								initialValue = (member as PropertyInfo).GetValue(element, null);
							}

							setActions.Add((Component toSet) =>
							{
								if (member is FieldInfo)
								{
									(member as FieldInfo).SetValue(toSet, initialValue);
								}
								else if (member is PropertyInfo)
								{
									(member as PropertyInfo).SetValue(toSet, initialValue, null);
								}
							});
						}
					}
					sActionMap.Add(GetKey(extensionType), setActions);
				}
			}

			Entity.IsRecycleable = true;
			sComponents.Clear();
		}

		public override void Shutdown()
		{
			Entity.RebindAnimator();
		}

		public override void Setup()
		{
			// Go through cached extensions.
			foreach (Component element in mComponents)
			{
				Type extensionType = element.GetType();
				List<Action<Component>> setActions;
				if (sActionMap.TryGetValue(GetKey(extensionType), out setActions))
				{
					// Go through cached members and set them.
					foreach (var action in setActions)
					{
						action(element);
					}
				}
			}
		}

		private int GetKey(Type extensionType)
		{
			// The key is the sum of the type's hash and the pool id's hash, so one type keeps a
			// separate snapshot per pool id.
			return extensionType.GetHashCode() + m_id.GetHashCode();
		}
	}
}
