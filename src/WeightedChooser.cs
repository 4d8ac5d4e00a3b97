/*
 * Keeps at most one of several child objects, also in edit mode. Inside the Layout random stream,
 * Initialize first rolls m_chanceToChoose. On success it picks one entry by weight, immediately
 * destroys every other entry's child and activates the chosen one. On failure it destroys all the
 * children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	public class WeightedChooser : MonoBehaviour
	{
		public void Initialize()
		{
			using (Rand.Scope scope = new Rand.Scope(Rand.StateType.Layout))
			{
				if (Rand.Chance(m_chanceToChoose))
				{
					Data chosen = default(Data);
					if (Rand.GetWeightedElement(m_data, out chosen))
					{
						foreach (Data data in m_data)
						{
							if (data != chosen)
							{
								GameObject.DestroyImmediate(data.child);
							}
						}
						chosen.child.SetActive(true);
					}
				}
				else
				{
					foreach (Data data in m_data)
					{
						GameObject.DestroyImmediate(data.child);
					}
				}
			}
		}

		[Serializable]
		public class Data : IWeighted
		{
			public int Weight { get { return weight; } }

			public int weight;
			public GameObject child;
		}

		[SerializeField, Range(0, 1)]
		private float m_chanceToChoose = 1.0f;

		[SerializeField]
		private List<Data> m_data;
	}
}
