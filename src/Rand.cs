/*
 * Keeps separate random streams on top of Unity's single global Random by saving and restoring
 * Random.state per StateType. Initialize must run first, because it seeds Random, fills the state
 * map and pushes Default as the stack's base. PushState and PopState save the stream being left
 * and restore the next one. Scope pairs them in a using block, and every other helper draws from
 * whichever stream is current.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
	public static class Rand
	{
		public enum StateType
		{
			Default = 0,
			Layout,
			Relic,
			Blessing,
			Blueprint,
			BasicItem,
			Potion,
			Health,
			Resource,
			ShopRelic,
			ShopPotion,
			ShopHealth,
			ShopBasicItem,
			Legendary,
			Dibble,
			Misc,
			Shop,
			MajorCurse,
			MinorCurse,
			Familiar,
			Upgrade,
			Chaos,
			Table,
		}

		private static Dictionary<StateType, Random.State> sStateMap = new Dictionary<StateType, Random.State>();
		private static Stack<StateType> sStateStack = new Stack<StateType>();

		public static void Initialize(int seed)
		{
			Random.InitState(seed);

			sStateMap.Clear();
			sStateStack.Clear();

			foreach (StateType e in System.Enum.GetValues(typeof(StateType)))
			{
				// Each type is stored with the same freshly seeded state, so all streams start out
				// producing the same sequence.
				sStateMap.Add(e, Random.state);
			}

			PushState(StateType.Default);
		}

		public static void PushState(StateType stateType)
		{
			// Save state we're leaving
			if (sStateStack.Count > 0)
			{
				sStateMap[sStateStack.Peek()] = Random.state;
			}

			Random.State state = default(Random.State);
			if (sStateMap.TryGetValue(stateType, out state))
			{
				Random.state = state;
				sStateStack.Push(stateType);
			}
		}

		public static void PopState()
		{
			StateType state = sStateStack.Pop();
			sStateMap[state] = Random.state;

			Random.State prevState = default(Random.State);
			// Peek runs after the pop, so a pop must always leave an entry beneath it; popping the
			// Default base empties the stack and Peek throws.
			if (sStateMap.TryGetValue(sStateStack.Peek(), out prevState))
			{
				Random.state = prevState;
			}
		}

		public static int Range(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		public static int RangeInclusive(int min, int max)
		{
			// Unity's integer Range excludes max, so RangeInclusive(1, 3) calls Range(1, 4) and
			// yields 1, 2 or 3.
			return UnityEngine.Random.Range(min, max + 1);
		}

		public static float Range(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		public static bool Chance(int chance)
		{
			// The roll runs from 0 to 100, so Chance(30) is true on 30 of 101 values, while 100
			// and 0 short-circuit to always and never.
			return chance == 100 || (chance != 0.0f && chance > Rand.RangeInclusive(0, 100));
		}

		public static bool Chance(float chance)
		{
			return chance == 1.0f || (chance != 0.0f && chance > Rand.Value);
		}

		public static bool GetWeightedElement<T>(List<T> elements, out T result) where T : IWeighted
		{
			// Rolls from 1 to the weight sum and subtracts weights in order until the roll reaches
			// zero. With weights 2 and 3, rolls 1–2 pick the first entry and rolls 3–5 the second.
			// An empty list matches nothing and returns false.
			int totalWeight = Rand.RangeInclusive(1, elements.Sum((element) => element.Weight));
			foreach (var element in elements)
			{
				totalWeight -= element.Weight;
				if (totalWeight <= 0)
				{
					result = element;
					return true;
				}
			}

			result = default(T);
			return false;
		}

		public static float Value { get { return UnityEngine.Random.value; } }

		public static Vector2 InsideUnitCircle { get { return UnityEngine.Random.insideUnitCircle; } }

		public static Vector3 OnUnitSphere { get { return UnityEngine.Random.onUnitSphere; } }
	
		public static int NewSeed
		{
			get
			{
				int rseed = (int)System.DateTime.Now.Ticks;
				return Mathf.Abs(rseed >> 8);
			}
		}

		public struct Scope : System.IDisposable
		{
			public Scope(StateType state)
			{
				Rand.PushState(state);
			}

			public void Dispose()
			{
				Rand.PopState();
			}
		}
	}
}
