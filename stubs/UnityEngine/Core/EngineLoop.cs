// Stand-in for the Unity engine's player loop (stand-in only, no Unity counterpart): the object registry, the lifecycle messages, coroutines, Invoke, Destroy and scene loads, driven one frame at a time by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		private sealed class PendingDestroy
		{
			public Object target;
			public float time;
		}

		private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		private static int s_LoadingScene;
		private static string s_PendingScene;
		private static AsyncOperation s_PendingOperation;
		private static Scene s_ActiveScene;

		/// Builds the named scene's objects; returns false when there is no such scene. Set by the host.
		public static Func<string, bool> SceneBuilder;

		/// Builds the prefab at a Resources path (e.g. "Prefabs/Props/Player") with GameObject.CreatePrefab, or returns null. Set by the host.
		public static Func<string, GameObject> PrefabProvider;

		/// Scene names in build order, for Scene.buildIndex. Set by the host.
		public static IList<string> BuildScenes = new List<string>();

		/// True once Application.Quit has been called.
		public static bool QuitRequested { get; internal set; }

		internal static Scene ActiveScene { get { return s_ActiveScene; } }

		#region Registry

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (!go.m_Destroyed && !go.IsPrefabHierarchy)
				{
					yield return go;
				}
			}
		}

		/// Every live scene object, root objects first in creation order (prefabs excluded).
		public static GameObject[] AllGameObjects()
		{
			return new List<GameObject>(LiveGameObjects()).ToArray();
		}

		/// The live root objects of the scene, in creation order.
		public static GameObject[] RootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.transform.parent == null)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		internal static int RootIndex(GameObject go)
		{
			return Array.IndexOf(RootGameObjects(), go);
		}

		internal static IEnumerable<Object> FindLiveObjects(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.activeInHierarchy)
					{
						yield return go;
					}
				}
				if (type == typeof(GameObject))
				{
					yield break;
				}
			}
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
				{
					yield return c;
				}
			}
		}

		#endregion

		#region Lifecycle

		internal static void ComponentAdded(Component c)
		{
			s_Components.Add(c);
			RefreshComponent(c);
		}

		internal static void HierarchyChanged(GameObject go)
		{
			RefreshHierarchy(go);
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				RefreshComponent(c);
			}
			foreach (Transform child in go.transform.ChildList.ToArray())
			{
				RefreshHierarchy(child.gameObject);
			}
		}

		/// Sends Awake, OnEnable or OnDisable to a component whose liveness has changed.
		internal static void RefreshComponent(Component c)
		{
			GameObject go = c.m_GameObject;
			if (c.m_Destroyed || go == null || s_LoadingScene > 0)
			{
				return;
			}
			bool live = go.activeInHierarchy;
			if (live && !c.m_Awoken)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				live = !c.m_Destroyed && go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool enabled = live && (b == null || b.enabled);
			if (enabled && !c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = true;
				Send(c, "OnEnable");
			}
			else if (!enabled && c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = false;
				Send(c, "OnDisable");
				if (!go.activeInHierarchy && c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c, r => true);
				}
			}
		}

		private static bool IsActive(Component c)
		{
			return c.m_OnEnableCalled && !c.m_Destroyed;
		}

		private static void CallStarts()
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Started && IsActive(c))
				{
					c.m_Started = true;
					Send(c, "Start");
				}
			}
		}

		private static void SendToAll(string message)
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (c.m_Started && IsActive(c))
				{
					Send(c, message);
				}
			}
		}

		/// Sends a message with one argument to every live, enabled component (e.g. OnApplicationFocus).
		public static void Broadcast(string message, object argument)
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (IsActive(c))
				{
					SendMessageTo(c, message, argument);
				}
			}
		}

		#endregion

		#region Messages

		private static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> cache;
			if (!s_Methods.TryGetValue(type, out cache))
			{
				cache = new Dictionary<string, MethodInfo>();
				s_Methods[type] = cache;
			}
			MethodInfo found;
			if (cache.TryGetValue(name, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			cache[name] = found;
			return found;
		}

		/// Calls a message method on a component, by reflection; a returned IEnumerator runs as a coroutine.
		internal static void Send(Component c, string message)
		{
			SendMessageTo(c, message, null);
		}

		internal static bool SendMessageTo(Component c, string message, object argument)
		{
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null)
			{
				return false;
			}
			object result = Call(c, m, argument);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = c as MonoBehaviour;
			if (routine != null && mb != null)
			{
				StartCoroutine(mb, routine);
			}
			return true;
		}

		internal static object CallMethod(Component c, string methodName, object argument)
		{
			MethodInfo m = FindMethod(c.GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Trying to call method " + c.GetType().Name + "." + methodName + " which does not exist.");
				return null;
			}
			return Call(c, m, argument);
		}

		private static object Call(Component c, MethodInfo m, object argument)
		{
			try
			{
				return m.GetParameters().Length == 0 ? m.Invoke(c, null) : m.Invoke(c, new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		private static void LogException(Exception e)
		{
			Debug.LogException(e);
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.m_Done = true;
				return c;
			}
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Owner == owner && !c.m_Done && match(c))
				{
					Finish(c);
				}
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
			foreach (Coroutine waiter in s_Coroutines.ToArray())
			{
				if (waiter.m_WaitFor == c && !waiter.m_Done)
				{
					waiter.m_WaitFor = null;
					waiter.m_Wait = Coroutine.WaitKind.None;
					Step(waiter);
				}
			}
		}

		/// Runs a coroutine to its next yield and records what it waits for.
		private static void Step(Coroutine c)
		{
			if (c.m_Done)
			{
				return;
			}
			if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
			{
				Finish(c);
				return;
			}
			c.m_LastStepFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (c.m_Done)
			{
				return;
			}
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.m_Routine.Current;
			c.m_Wait = Coroutine.WaitKind.NextFrame;
			c.m_WaitFor = null;
			c.m_Operation = null;
			if (y is WaitForSeconds)
			{
				c.m_Wait = Coroutine.WaitKind.Seconds;
				c.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				c.m_Wait = Coroutine.WaitKind.EndOfFrame;
			}
			else if (y is AsyncOperation)
			{
				c.m_Wait = Coroutine.WaitKind.Operation;
				c.m_Operation = (AsyncOperation)y;
			}
			else if (y is Coroutine || y is IEnumerator)
			{
				Coroutine child = y as Coroutine ?? StartCoroutine(c.m_Owner, (IEnumerator)y);
				if (!child.m_Done)
				{
					c.m_Wait = Coroutine.WaitKind.Coroutine;
					c.m_WaitFor = child;
				}
				else
				{
					Step(c);
				}
			}
		}

		private static void ResumeCoroutines(Coroutine.WaitKind kind)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done)
				{
					continue;
				}
				bool ready = c.m_Wait == kind;
				if (kind == Coroutine.WaitKind.NextFrame)
				{
					ready |= c.m_Wait == Coroutine.WaitKind.Seconds && Time.time >= c.m_ResumeTime;
					ready |= c.m_Wait == Coroutine.WaitKind.Operation && c.m_Operation.isDone;
					ready &= c.m_LastStepFrame != Time.frameCount;
				}
				if (ready)
				{
					Step(c);
				}
			}
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke i in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(i) || Time.time < i.time)
				{
					continue;
				}
				if (i.owner.m_Destroyed)
				{
					s_Invokes.Remove(i);
					continue;
				}
				if (i.repeat > 0f)
				{
					i.time += i.repeat;
				}
				else
				{
					s_Invokes.Remove(i);
				}
				if (i.owner.gameObject.activeInHierarchy)
				{
					CallMethod(i.owner, i.method, null);
				}
			}
		}

		#endregion

		#region Destroy

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new PendingDestroy { target = obj, time = delay > 0f ? Time.time + delay : float.NegativeInfinity });
		}

		// As in Unity, what OnDestroy marks for destruction during the pass goes in the same pass, before the next frame's updates.
		private static void RunDestroys()
		{
			PendingDestroy d;
			while ((d = s_Destroys.Find(p => p.time <= Time.time)) != null)
			{
				s_Destroys.Remove(d);
				DestroyNow(d.target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				if (go.transform.m_Parent != null)
				{
					go.transform.m_Parent.m_Children.Remove(go.transform);
				}
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c);
				c.m_GameObject.RemoveComponent(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			// As in Unity, the whole hierarchy hears OnDisable and OnDestroy, parents first, while all of it still exists;
			// only then is it gone.
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					SendDestroyMessages(c);
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MarkDestroyed(c);
				}
				g.m_Destroyed = true;
				s_GameObjects.Remove(g);
			}
		}

		private static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.ChildList.ToArray())
			{
				CollectHierarchy(child.gameObject, all);
			}
		}

		private static void DestroyComponent(Component c)
		{
			SendDestroyMessages(c);
			MarkDestroyed(c);
		}

		private static void SendDestroyMessages(Component c)
		{
			if (c.m_Destroyed)
			{
				return;
			}
			if (c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = false;
				Send(c, "OnDisable");
			}
			if (c.m_Awoken && !c.m_DestroySent)
			{
				c.m_DestroySent = true;
				Send(c, "OnDestroy");
			}
		}

		private static void MarkDestroyed(Component c)
		{
			if (c.m_Destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, r => true);
				CancelInvoke(mb, null);
			}
			c.m_Destroyed = true;
			s_Components.Remove(c);
		}

		#endregion

		#region Scenes and prefabs

		internal static AsyncOperation RequestSceneLoad(string sceneName)
		{
			s_PendingScene = sceneName;
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		/// Destroys the scene (all but DontDestroyOnLoad roots) and builds the named one through SceneBuilder, at once; the new objects get Awake and OnEnable once the builder has returned.
		public static void LoadSceneNow(string sceneName)
		{
			foreach (GameObject root in RootGameObjects())
			{
				if (!root.m_DontDestroyOnLoad)
				{
					DestroyNow(root);
				}
			}
			s_ActiveScene = new Scene { m_Name = sceneName, m_BuildIndex = BuildScenes.IndexOf(sceneName) };
			Time.LevelLoadTime = Time.s_Time;
			// As in a scene file, every object of the scene and its fields exist before the first Awake.
			bool built;
			s_LoadingScene++;
			try
			{
				built = SceneBuilder != null && SceneBuilder(sceneName);
			}
			finally
			{
				s_LoadingScene--;
			}
			foreach (GameObject root in RootGameObjects())
			{
				RefreshHierarchy(root);
			}
			if (!built)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			}
		}

		internal static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (s_Prefabs.TryGetValue(path, out prefab) && prefab != null)
			{
				return prefab;
			}
			prefab = PrefabProvider != null ? PrefabProvider(path) : null;
			if (prefab != null)
			{
				prefab.m_IsPrefab = true;
				s_Prefabs[path] = prefab;
			}
			return prefab;
		}

		#endregion

		#region Frame

		/// Runs one frame of 1/60 s: fixed steps, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys and a pending scene load.
		public static void RunFrame()
		{
			Time.frameCount++;
			// Each frame advances unscaled time by exactly Time.FrameLength, whatever the wall
			// clock shows, unlike Unity, which measures the real time since the last frame.
			Time.unscaledDeltaTime = (float)Time.FrameLength;
			Time.s_UnscaledTime += Time.FrameLength;
			double frameTime = Time.s_Time + Time.FrameLength * Time.timeScale;
			Input.BeginFrame();

			CallStarts();
			while (Time.s_FixedTime + Time.fixedDeltaTime <= frameTime + 1e-6 && Time.timeScale > 0f)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_Time = Time.s_FixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToAll("FixedUpdate");
				Physics2D.Simulate();
			}
			Time.s_Time = frameTime;
			Time.deltaTime = (float)(Time.FrameLength * Time.timeScale);

			CallStarts();
			Physics2D.MouseEvents();
			SendToAll("Update");
			RunInvokes();
			ResumeCoroutines(Coroutine.WaitKind.NextFrame);
			SendToAll("LateUpdate");
			// OnGUI goes out once per frame here, with no GUI event behind it, unlike Unity, which
			// calls it at least once for layout and once for repaint each frame, and again for
			// each input event.
			SendToAll("OnGUI");
			ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
			RunDestroys();
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				AsyncOperation op = s_PendingOperation;
				s_PendingScene = null;
				s_PendingOperation = null;
				LoadSceneNow(scene);
				op.m_IsDone = true;
			}
			// PlayerPrefs.SaveIfChanged runs at the end of every frame here, whereas Unity writes
			// PlayerPrefs to disk only on PlayerPrefs.Save or when the application quits.
			PlayerPrefs.SaveIfChanged();
			Input.EndFrame();
		}

		/// Destroys every object and resets time and input: a fresh start for another run in the same process.
		public static void Reset()
		{
			// Newest first, so that managers outlive what uses them; again for what OnDestroy made.
			for (int pass = 0; pass < 4 && s_GameObjects.Count > 0; pass++)
			{
				GameObject[] all = s_GameObjects.ToArray();
				for (int i = all.Length - 1; i >= 0; i--)
				{
					if (all[i].transform.parent == null)
					{
						DestroyNow(all[i]);
					}
				}
			}
			s_GameObjects.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Prefabs.Clear();
			s_PendingScene = null;
			s_PendingOperation = null;
			s_LoadingScene = 0;
			s_ActiveScene = default(Scene);
			QuitRequested = false;
			Time.Reset();
			Application.ResetPlatform();
			Input.Reset();
			Physics2D.Reset();
			PlayerPrefs.SaveIfChanged();
			PlayerPrefs.Forget();
		}

		#endregion
	}
}
