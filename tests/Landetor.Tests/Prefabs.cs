using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	/// <summary>
	/// Entity prefabs and behaviour tree assets made in code; each prefab is kept under an inactive
	/// holder, as a prefab asset is never awake or processed itself.
	/// </summary>
	internal static class Prefabs
	{
		public static Entity Entity(string name, AllianceManager.Team team, params Type[] extensions)
		{
			GameObject holder = new GameObject(name + " Prefab");
			holder.SetActive(false);
			GameObject go = new GameObject(name);
			go.transform.SetParent(holder.transform, false);
			Entity entity = go.AddComponent<Entity>();
			Startup.Set(entity, "m_guid", name);
			Startup.Set(entity, "m_team", team);
			foreach (Type extension in extensions)
			{
				go.AddComponent(extension);
			}
			return entity;
		}

		/// <summary>
		/// A tree asset declaring the variables the game's trees declare.
		/// </summary>
		public static ExtendedExternalBehaviorTree Tree(Task root)
		{
			ExtendedExternalBehaviorTree tree = ScriptableObject.CreateInstance<ExtendedExternalBehaviorTree>();
			foreach (string name in new[] { "Self", "Owner", "Root", "Target" })
			{
				tree.BehaviorSource.SetVariable(name, new SharedEntity());
			}
			tree.BehaviorSource.SetVariable("Position", new SharedVector3());
			tree.BehaviorSource.RootTask = root;
			return tree;
		}
	}
}
