// Stand-in internals for the Unity player loop: scenes, message dispatch by name, Awake/OnEnable/Start bookkeeping, the frame order and the destroy queue.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>One loaded scene: its root GameObjects in order.</summary>
	internal sealed class SceneData
	{
		public int handle;
		public string name;
		public int buildIndex = -1;
		public bool isLoaded;
		public bool building;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	internal static class Engine
	{
		sealed class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationFocus;
		}

		sealed class SceneOp
		{
			public AsyncOperation operation;
			public bool load;
			public string name;
			public LoadSceneMode mode;
			public SceneData scene;
			public int frame;
		}

		static readonly Dictionary<string, Action<Scene>> sRegistered = new Dictionary<string, Action<Scene>>();
		static readonly List<string> sRegisteredOrder = new List<string>();
		internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
		static SceneData sActiveScene;
		static SceneData sPersistentScene;
		static SceneData sBuildingScene;
		static int sNextSceneHandle;
		internal static int sCreatingAsset;

		static readonly Dictionary<Type, Messages> sMessages = new Dictionary<Type, Messages>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<SceneOp> sSceneOps = new List<SceneOp>();

		// Scenes ----------------------------------------------------------------------------------

		internal static SceneData ActiveScene
		{
			get
			{
				EnsureScene();
				return sActiveScene;
			}
			set { sActiveScene = value; }
		}

		internal static SceneData PersistentScene
		{
			get { return sPersistentScene ??= new SceneData { handle = ++sNextSceneHandle, name = "DontDestroyOnLoad", isLoaded = true }; }
		}

		/// <summary>Where a new GameObject goes: the scene being built, else the active scene; none while an asset is built.</summary>
		internal static SceneData CurrentTargetScene
		{
			get { return sCreatingAsset > 0 ? null : sBuildingScene ?? ActiveScene; }
		}

		/// <summary>
		/// This stub makes a scene named Main on demand with build index -1. In Unity, the first
		/// scene comes from the build settings.
		/// </summary>
		static void EnsureScene()
		{
			if (sActiveScene != null)
				return;
			sActiveScene = new SceneData { handle = ++sNextSceneHandle, name = "Main", isLoaded = true };
			LoadedScenes.Add(sActiveScene);
		}

		internal static IEnumerable<SceneData> LoadedScenesWithPersistent()
		{
			EnsureScene();
			foreach (var scene in LoadedScenes.ToArray())
				yield return scene;
			if (sPersistentScene != null)
				yield return sPersistentScene;
		}

		internal static SceneData FindScene(int handle)
		{
			if (handle == 0)
				return null;
			foreach (var scene in LoadedScenes)
			{
				if (scene.handle == handle)
					return scene;
			}
			return sPersistentScene != null && sPersistentScene.handle == handle ? sPersistentScene : null;
		}

		internal static SceneData FindSceneByName(string name)
		{
			foreach (var scene in LoadedScenes)
			{
				if (scene.name == name)
					return scene;
			}
			return null;
		}

		internal static void RegisterScene(string name, Action<Scene> build)
		{
			if (!sRegistered.ContainsKey(name))
				sRegisteredOrder.Add(name);
			sRegistered[name] = build;
		}

		internal static bool IsSceneRegistered(string name)
		{
			return name != null && sRegistered.ContainsKey(name);
		}

		internal static bool CheckSceneRegistered(string name)
		{
			if (IsSceneRegistered(name))
				return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode)
		{
			var op = new SceneOp { operation = new AsyncOperation(), load = true, name = name, mode = mode, frame = Time.sFrameCount };
			sSceneOps.Add(op);
			return op.operation;
		}

		internal static AsyncOperation QueueSceneUnload(SceneData scene, string name)
		{
			if (scene == null || !scene.isLoaded || !LoadedScenes.Contains(scene))
			{
				Debug.LogError("Scene to unload is invalid: " + name);
				return null;
			}
			if (LoadedScenes.Count <= 1)
			{
				Debug.LogError("Unloading the last loaded scene " + name + " is not supported.");
				return null;
			}
			var op = new SceneOp { operation = new AsyncOperation(), scene = scene, frame = Time.sFrameCount };
			sSceneOps.Add(op);
			return op.operation;
		}

		/// <summary>Runs queued loads and unloads in order; a load held by allowSceneActivation holds the ones after it.</summary>
		static void ProcessSceneOps()
		{
			while (sSceneOps.Count > 0 && sSceneOps[0].frame < Time.sFrameCount)
			{
				var op = sSceneOps[0];
				if (op.load)
				{
					op.operation.progress = 0.9f;
					if (!op.operation.allowSceneActivation)
						break;
					sSceneOps.RemoveAt(0);
					LoadSceneNow(op.name, op.mode);
				}
				else
				{
					sSceneOps.RemoveAt(0);
					UnloadSceneNow(op.scene);
				}
				op.operation.Complete();
			}
		}

		/// <summary>Builds a registered scene; its objects wake (Awake, OnEnable) once the builder has laid all of them out.</summary>
		internal static void LoadSceneNow(string name, LoadSceneMode mode)
		{
			EnsureScene();
			var scene = new SceneData
			{
				handle = ++sNextSceneHandle,
				name = name,
				buildIndex = sRegisteredOrder.IndexOf(name),
				building = true,
			};
			LoadedScenes.Add(scene);
			if (mode == LoadSceneMode.Single)
			{
				foreach (var other in LoadedScenes.ToArray())
				{
					if (other != scene)
						UnloadSceneNow(other);
				}
				sActiveScene = scene;
				Time.sLevelLoadTime = Time.sTime;
			}
			var previous = sBuildingScene;
			sBuildingScene = scene;
			try
			{
				sRegistered[name](new Scene(scene.handle));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				sBuildingScene = previous;
				scene.building = false;
				scene.isLoaded = true;
			}
			foreach (var root in scene.roots.ToArray())
				ActivateHierarchy(root);
		}

		static void UnloadSceneNow(SceneData scene)
		{
			if (!LoadedScenes.Contains(scene))
				return;
			foreach (var root in scene.roots.ToArray())
				DestroyNow(root);
			LoadedScenes.Remove(scene);
			scene.isLoaded = false;
			if (sActiveScene == scene)
				sActiveScene = LoadedScenes.Count > 0 ? LoadedScenes[0] : null;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.mGameObject;
			if (go == null || go.mScene == null)
				return;
			if (go.mTransform.mParent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			var persistent = PersistentScene;
			if (go.mScene == persistent)
				return;
			go.mScene.roots.Remove(go);
			go.mTransform.SetScene(persistent);
			persistent.roots.Add(go);
		}

		// Messages --------------------------------------------------------------------------------

		static Messages GetMessages(Type type)
		{
			if (sMessages.TryGetValue(type, out var messages))
				return messages;
			messages = new Messages
			{
				Awake = FindMessage(type, "Awake"),
				OnEnable = FindMessage(type, "OnEnable"),
				Start = FindMessage(type, "Start"),
				Update = FindMessage(type, "Update"),
				LateUpdate = FindMessage(type, "LateUpdate"),
				FixedUpdate = FindMessage(type, "FixedUpdate"),
				OnDisable = FindMessage(type, "OnDisable"),
				OnDestroy = FindMessage(type, "OnDestroy"),
				OnApplicationQuit = FindMessage(type, "OnApplicationQuit"),
				OnApplicationFocus = FindMessage(type, "OnApplicationFocus", typeof(bool)),
			};
			sMessages[type] = messages;
			return messages;
		}

		static MethodInfo FindMessage(Type type, string name, params Type[] parameters)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				var method = t.GetMethod(name, flags, null, parameters, null);
				if (method != null && !method.IsGenericMethodDefinition)
					return method;
			}
			return null;
		}

		static object Send(Object target, MethodInfo method, object[] args = null)
		{
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				return null;
			}
		}

		/// <summary>True while the GameObject is in a loaded (not building) scene, alive and active in the hierarchy.</summary>
		internal static bool IsRunning(GameObject go)
		{
			return go != null && !go.mDestroyed && go.mScene != null && !go.mScene.building && go.activeInHierarchy;
		}

		internal static void OnActivationChanged(GameObject go, bool wasRunning)
		{
			bool running = IsRunning(go);
			if (running == wasRunning)
				return;
			if (running)
				ActivateHierarchy(go);
			else
				DeactivateHierarchy(go);
		}

		internal static void OnComponentAdded(Component component)
		{
			if (component is MonoBehaviour behaviour)
				Activate(behaviour);
		}

		internal static void OnEnabledChanged(MonoBehaviour behaviour)
		{
			if (!behaviour.mAwoken || !IsRunning(behaviour.mGameObject))
				return;
			if (behaviour.mEnabled)
				Enable(behaviour);
			else
				Disable(behaviour);
		}

		static void ActivateHierarchy(GameObject go)
		{
			if (!IsRunning(go))
				return;
			foreach (var component in go.mComponents.ToArray())
			{
				if (component is MonoBehaviour behaviour)
					Activate(behaviour);
				if (!IsRunning(go))
					return;
			}
			foreach (var child in go.mTransform.mChildren.ToArray())
			{
				if (child.mGameObject.mActiveSelf)
					ActivateHierarchy(child.mGameObject);
			}
		}

		static void DeactivateHierarchy(GameObject go)
		{
			foreach (var component in go.mComponents.ToArray())
			{
				if (component is MonoBehaviour behaviour)
				{
					CoroutineRunner.StopAll(behaviour);
					Disable(behaviour);
				}
			}
			foreach (var child in go.mTransform.mChildren.ToArray())
			{
				if (child.mGameObject.mActiveSelf)
					DeactivateHierarchy(child.mGameObject);
			}
		}

		static void Activate(MonoBehaviour behaviour)
		{
			if (behaviour.mDestroyed || !IsRunning(behaviour.mGameObject))
				return;
			if (!behaviour.mAwoken)
			{
				behaviour.mAwoken = true;
				if (!behaviour.mRegistered)
				{
					behaviour.mRegistered = true;
					sBehaviours.Add(behaviour);
				}
				Send(behaviour, GetMessages(behaviour.GetType()).Awake);
				if (behaviour.mDestroyed || !IsRunning(behaviour.mGameObject))
					return;
			}
			Enable(behaviour);
		}

		static void Enable(MonoBehaviour behaviour)
		{
			if (!behaviour.mEnabled || behaviour.mEnabledCalled || behaviour.mDestroyed)
				return;
			behaviour.mEnabledCalled = true;
			if (!behaviour.mStarted && !behaviour.mStartQueued)
			{
				behaviour.mStartQueued = true;
				sPendingStart.Add(behaviour);
			}
			Send(behaviour, GetMessages(behaviour.GetType()).OnEnable);
		}

		static void Disable(MonoBehaviour behaviour)
		{
			if (!behaviour.mEnabledCalled)
				return;
			behaviour.mEnabledCalled = false;
			Send(behaviour, GetMessages(behaviour.GetType()).OnDisable);
		}

		internal static void SendScriptableCreated(ScriptableObject scriptable)
		{
			var messages = GetMessages(scriptable.GetType());
			int creatingAsset = sCreatingAsset;
			sCreatingAsset = 0;
			try
			{
				Send(scriptable, messages.Awake);
				Send(scriptable, messages.OnEnable);
			}
			finally
			{
				sCreatingAsset = creatingAsset;
			}
		}

		static void RunStarts()
		{
			while (sPendingStart.Count > 0)
			{
				var pending = sPendingStart.ToArray();
				sPendingStart.Clear();
				foreach (var behaviour in pending)
				{
					behaviour.mStartQueued = false;
					if (behaviour.mDestroyed || behaviour.mStarted || !behaviour.mEnabledCalled)
						continue;
					behaviour.mStarted = true;
					if (Send(behaviour, GetMessages(behaviour.GetType()).Start) is System.Collections.IEnumerator routine && IsRunning(behaviour.mGameObject))
						CoroutineRunner.Start(behaviour, routine);
				}
			}
		}

		static void RunMessage(Func<Messages, MethodInfo> pick)
		{
			int count = sBehaviours.Count;
			for (int i = 0; i < count && i < sBehaviours.Count; ++i)
			{
				var behaviour = sBehaviours[i];
				if (behaviour.mDestroyed || !behaviour.mEnabledCalled || !behaviour.mStarted)
					continue;
				var method = pick(GetMessages(behaviour.GetType()));
				if (method != null)
					Send(behaviour, method);
			}
		}

		internal static void SendFocus(bool focus)
		{
			var args = new object[] { focus };
			foreach (var behaviour in sBehaviours.ToArray())
			{
				if (!behaviour.mDestroyed && behaviour.mEnabledCalled)
					Send(behaviour, GetMessages(behaviour.GetType()).OnApplicationFocus, args);
			}
		}

		// Frame -----------------------------------------------------------------------------------

		internal static void Frame(float deltaTime)
		{
			EnsureScene();
			if (deltaTime < 0f)
				deltaTime = 0f;
			Time.sFrameCount++;
			Time.sUnscaledDeltaTime = deltaTime;
			Time.sUnscaledTime += deltaTime;
			// Unlike Unity, this stub does not cap deltaTime or the fixed-step catch-up by
			// Time.maximumDeltaTime. So one long frame runs every fixed step it covers.
			Time.sDeltaTime = deltaTime * Time.sTimeScale;
			Time.sTime += Time.sDeltaTime;

			RunStarts();
			while (Time.sFixedTime + Time.sFixedDeltaTime <= Time.sTime + 1e-5f)
			{
				Time.sFixedTime += Time.sFixedDeltaTime;
				Time.sInFixedStep = true;
				try
				{
					RunMessage(m => m.FixedUpdate);
					CoroutineRunner.StepFixed();
				}
				finally
				{
					Time.sInFixedStep = false;
				}
			}
			RunStarts();
			RunMessage(m => m.Update);
			// A scene load is done before the coroutines that wait for it go on, so they see its
			// objects awake but before their first Start or Update.
			ProcessSceneOps();
			CoroutineRunner.Step();
			RunMessage(m => m.LateUpdate);
			CoroutineRunner.StepEndOfFrame();
			ProcessDestroyQueue();
			sBehaviours.RemoveAll(b => b.mDestroyed);
		}

		/// <summary>OnApplicationQuit to every live behaviour, once.</summary>
		internal static void SendQuit()
		{
			foreach (var behaviour in sBehaviours.ToArray())
			{
				if (!behaviour.mDestroyed)
					Send(behaviour, GetMessages(behaviour.GetType()).OnApplicationQuit);
			}
		}

		// Destroy ---------------------------------------------------------------------------------

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed)
				return;
			if (obj.mIsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (delay <= 0f)
			{
				if (obj.mDestroyQueued)
					return;
				obj.mDestroyQueued = true;
			}
			sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.sTime + Math.Max(0f, delay)));
		}

		static void ProcessDestroyQueue()
		{
			for (int pass = 0; pass < 64 && sDestroyQueue.Count > 0; ++pass)
			{
				var due = new List<Object>();
				sDestroyQueue.RemoveAll(entry =>
				{
					if (entry.Value > Time.sTime)
						return false;
					due.Add(entry.Key);
					return true;
				});
				if (due.Count == 0)
					break;
				foreach (var obj in due)
					DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed)
				return;
			if (obj.mIsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not allowed.");
					break;
				case Component component:
					DestroyComponent(component);
					break;
				case ScriptableObject scriptable:
					var messages = GetMessages(scriptable.GetType());
					Send(scriptable, messages.OnDisable);
					Send(scriptable, messages.OnDestroy);
					scriptable.mDestroyed = true;
					break;
				default:
					obj.mDestroyed = true;
					break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (IsRunning(go))
				DeactivateHierarchy(go);
			SendOnDestroy(go);
			if (go.mDestroyed)
				return;
			go.mTransform.Detach();
			MarkDestroyed(go);
		}

		static void SendOnDestroy(GameObject go)
		{
			foreach (var component in go.mComponents.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.mDestroyed)
				{
					CoroutineRunner.StopAll(behaviour);
					if (behaviour.mAwoken)
						Send(behaviour, GetMessages(behaviour.GetType()).OnDestroy);
				}
			}
			foreach (var child in go.mTransform.mChildren.ToArray())
				SendOnDestroy(child.mGameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.mDestroyed = true;
			foreach (var component in go.mComponents)
				component.mDestroyed = true;
			foreach (var child in go.mTransform.mChildren)
				MarkDestroyed(child.mGameObject);
		}

		static void DestroyComponent(Component component)
		{
			var go = component.mGameObject;
			if (component is MonoBehaviour behaviour)
			{
				if (IsRunning(go))
					Disable(behaviour);
				CoroutineRunner.StopAll(behaviour);
				if (behaviour.mAwoken)
					Send(behaviour, GetMessages(behaviour.GetType()).OnDestroy);
			}
			go?.mComponents.Remove(component);
			component.mDestroyed = true;
		}

		// Find ------------------------------------------------------------------------------------

		internal static List<Object> FindObjectsOfType(Type type, bool firstOnly)
		{
			var results = new List<Object>();
			foreach (var scene in LoadedScenesWithPersistent())
			{
				foreach (var root in scene.roots.ToArray())
				{
					Collect(root, type, results, firstOnly);
					if (firstOnly && results.Count > 0)
						return results;
				}
			}
			return results;
		}

		static void Collect(GameObject go, Type type, List<Object> results, bool firstOnly)
		{
			if (!go.mActiveSelf || go.mDestroyed)
				return;
			if (type.IsInstanceOfType(go))
				results.Add(go);
			foreach (var component in go.mComponents)
			{
				if (type.IsInstanceOfType(component))
					results.Add(component);
			}
			foreach (var child in go.mTransform.mChildren)
			{
				if (firstOnly && results.Count > 0)
					return;
				Collect(child.mGameObject, type, results, firstOnly);
			}
		}

		// Reset -----------------------------------------------------------------------------------

		/// <summary>Forgets every scene and object (no messages), the queues and the clocks.</summary>
		internal static void Reset()
		{
			foreach (var scene in LoadedScenesWithPersistent())
			{
				foreach (var root in scene.roots)
					MarkDestroyed(root);
				scene.roots.Clear();
				scene.isLoaded = false;
			}
			LoadedScenes.Clear();
			sActiveScene = null;
			sPersistentScene = null;
			sBuildingScene = null;
			sCreatingAsset = 0;
			sBehaviours.Clear();
			sPendingStart.Clear();
			sDestroyQueue.Clear();
			sSceneOps.Clear();
			CoroutineRunner.Clear();
			Time.Reset();
			Application.sQuitRequested = false;
			EnsureScene();
		}
	}
}
