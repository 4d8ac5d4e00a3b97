/*
 * Holds a serialized root path string, exposed read-only through Root.
 */
using UnityEngine;

namespace Landetor
{
	public class TilesetRoot : MonoBehaviour
	{
		public string Root { get { return m_root; } }

		[SerializeField]
		private string m_root;
	}
}
