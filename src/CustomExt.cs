/*
 * Calls a public parameterless method, chosen by name through reflection, on a serialized
 * MonoBehaviour, and reports whether it existed.
 */
using UnityEngine;
using System.Reflection;

namespace Landetor
{
	public class CustomExt : Extension
	{
		[Restorable][SerializeField]
		private MonoBehaviour				m_invoker;

		public bool							Invoke(string name)
		{
			MethodInfo method = m_invoker.GetType().GetMethod(name);
			if (method != null)
			{
				method.Invoke(m_invoker, null);

				return true;
			}

			return false;
		}
	}
}
