// Stand-in for Behavior Designer's GlobalVariables: the one set of named variables every tree can bind to.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Instance is the asset Resources/BehaviorDesignerGlobalVariables if one exists, else an empty
	/// set made on first use. The asset declares the variables by name and shared-variable type
	/// (full or short type name, optional initial value as text), e.g.
	///   { "$type": "BehaviorDesigner.Runtime.GlobalVariables",
	///     "m_variables": [ { "name": "Entities", "type": "Landetor.SharedEntityList" },
	///                      { "name": "Seed", "type": "BehaviorDesigner.Runtime.SharedInt", "value": "0" } ] }
	/// Code can also declare them with SetVariable.
	/// </summary>
	public class GlobalVariables : ScriptableObject
	{
		[System.Serializable]
		public class Declaration
		{
			public string name;
			public string type;
			public string value;
		}

		const string kResourcePath = "BehaviorDesignerGlobalVariables";

		static GlobalVariables sInstance;

		[SerializeField] List<Declaration> m_variables = new List<Declaration>();

		[System.NonSerialized] List<SharedVariable> mVariables;

		public static GlobalVariables Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = Resources.Load<GlobalVariables>(kResourcePath);
					if (sInstance == null)
					{
						sInstance = CreateInstance<GlobalVariables>();
					}
				}

				return sInstance;
			}
		}

		public SharedVariable GetVariable(string name)
		{
			return Variables.Find(v => v.Name == name);
		}

		/// <summary>
		/// Declares the variable, or copies its value into the one already declared under that name
		/// (trees bound to it keep seeing the same instance).
		/// </summary>
		public void SetVariable(string name, SharedVariable variable)
		{
			SharedVariable existing = GetVariable(name);
			if (existing == null)
			{
				variable.Name = name;
				variable.IsGlobal = true;
				Variables.Add(variable);
			}
			else if (existing != variable)
			{
				existing.SetValue(variable.GetValue());
			}
		}

		public void SetVariableValue(string name, object value)
		{
			SharedVariable existing = GetVariable(name);
			if (existing != null)
			{
				existing.SetValue(value);
			}
			else
			{
				Debug.LogWarning(string.Format("No global variable named '{0}'", name));
			}
		}

		List<SharedVariable> Variables
		{
			get
			{
				if (mVariables == null)
				{
					mVariables = new List<SharedVariable>();
					if (m_variables != null)
					{
						foreach (var declaration in m_variables)
						{
							Declare(declaration);
						}
					}
				}

				return mVariables;
			}
		}

		void Declare(Declaration declaration)
		{
			System.Type type = FindVariableType(declaration.type);
			if (type == null || string.IsNullOrEmpty(declaration.name))
			{
				Debug.LogWarning(string.Format("Global variable '{0}': unknown shared variable type '{1}'", declaration.name, declaration.type));
				return;
			}

			var variable = (SharedVariable)System.Activator.CreateInstance(type, true);
			variable.Name = declaration.name;
			variable.IsGlobal = true;
			if (!string.IsNullOrEmpty(declaration.value))
			{
				variable.SetValue(declaration.value);
			}

			mVariables.Add(variable);
		}

		static System.Type FindVariableType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			System.Type byShortName = null;
			foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				System.Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException exception)
				{
					types = exception.Types;
				}

				foreach (var type in types)
				{
					if (type == null || type.IsAbstract || !typeof(SharedVariable).IsAssignableFrom(type))
					{
						continue;
					}

					if (type.FullName == typeName)
					{
						return type;
					}

					if (type.Name == typeName && byShortName == null)
					{
						byShortName = type;
					}
				}
			}

			return byShortName;
		}
	}
}
