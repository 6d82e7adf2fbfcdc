// The engine's part of the Unity stand-in: the scene's live objects, the lifecycle messages, coroutines, Invoke
// timers, destruction, level loading and the frame loop that the start program and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Engine
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
		static int pendingLevel = -1;
		static string dataDirectory;

		internal static int CreatingAsset;
		static int building;
		static readonly List<MonoBehaviour> builtBehaviours = new List<MonoBehaviour>();

		// Exceptions thrown by the game's messages, coroutines and timers; each is logged and the frame goes on.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static bool QuitRequested { get; private set; }

		// The folder that holds the player's prefs, persistent data and Resources; `data/` in the working directory by default.
		public static string DataDirectory
		{
			get { return dataDirectory ?? Path.GetFullPath("data"); }
			set
			{
				dataDirectory = value == null ? null : Path.GetFullPath(value);
				PlayerPrefs.Reload();
			}
		}

		// Registers a level of the build: its index, its name and what builds its objects (null loads it empty).
		public static void RegisterLevel(int index, string name, Action build)
		{
			levels[index] = new KeyValuePair<string, Action>(name, build);
		}

		// Builds prefabs: GameObjects made inside `using (Engine.Prefabs()) { ... }` stay out of the scene until instantiated.
		public static IDisposable Prefabs()
		{
			CreatingAsset++;
			return new Scope();
		}

		sealed class Scope : IDisposable
		{
			public void Dispose()
			{
				CreatingAsset--;
			}
		}

		// Builds a scene as Unity loads one: the objects made by `build` all exist before the first Awake runs;
		// then each script gets Awake and OnEnable in the order it was added.
		public static void Build(Action build)
		{
			building++;
			try
			{
				build();
			}
			finally
			{
				building--;
			}
			if (building == 0)
			{
				MonoBehaviour[] built = builtBehaviours.ToArray();
				builtBehaviours.Clear();
				foreach (MonoBehaviour mb in built)
				{
					if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					{
						Activate(mb);
					}
				}
			}
		}

		// Empties the world: every object, timer and registered level goes, the clock starts again and
		// the prefs are read back from their file.
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (go.transform.parentTransform == null)
				{
					DestroyNow(go);
				}
			}
			scene.Clear();
			pendingStarts.Clear();
			coroutines.Clear();
			invokes.Clear();
			timedDestroys.Clear();
			pendingDestroys.Clear();
			levels.Clear();
			Exceptions.Clear();
			pendingLevel = -1;
			building = 0;
			builtBehaviours.Clear();
			QuitRequested = false;
			Time.Reset();
			Random.Reset();
			Application.loadedLevelIndex = 0;
			Application.loadedLevelNameValue = "";
			PlayerPrefs.Reload();
			ResetInput();
			ResetPhysics();
			ResetGUI();
			ResetMedia();
			ResetNetwork();
			ResetAccounts();
			ResetStores();
		}

		// Each part of the stand-in that keeps state of its own hooks in here, under its own names.
		static partial void ResetInput();
		static partial void StartInputFrame();
		static partial void EndInputFrame();
		static partial void ResetPhysics();
		static partial void StepPhysics();
		static partial void ResetGUI();
		static partial void RunGUI(ref bool handled);
		static partial void ResetMedia();
		static partial void ResetNetwork();
		static partial void StepNetwork();
		static partial void LevelLoadingNetwork();
		static partial void ResetAccounts();
		static partial void StepAccounts();
		static partial void ResetStores();

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			Time.Advance();
			StartInputFrame();
			StepAccounts();
			RunStarts();
			StepNetwork();
			// FixedUpdate runs exactly once in every frame here, and the frame always lasts the
			// same time. Unity instead runs it zero, one or several times per frame, depending on
			// how much time has passed against its fixed timestep.
			ForEachBehaviour("FixedUpdate");
			StepCoroutines(false, true);
			StepPhysics();
			ForEachBehaviour("Update");
			// A script made or enabled earlier in the frame starts after the Updates, before the timers and coroutines go on.
			RunStarts();
			RunInvokes();
			StepCoroutines(false, false);
			ForEachBehaviour("LateUpdate");
			bool handled = false;
			RunGUI(ref handled);
			if (!handled)
			{
				// OnGUI reaches each script once per frame here. Unity calls it at least twice per
				// frame, once for layout and once for repaint, and again for each input event.
				CallOnGUI();
			}
			StepCoroutines(true, false);
			RunDestroys();
			EndInputFrame();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevelNow(level);
			}
		}

		internal static void CallOnGUI()
		{
			ForEachBehaviour("OnGUI");
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in pendingStarts.ToArray())
			{
				if (mb.destroyed)
				{
					pendingStarts.Remove(mb);
				}
				else if (!mb.started && mb.m_enabled && mb.gameObject.activeInHierarchy)
				{
					pendingStarts.Remove(mb);
					mb.started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in scene)
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						all.Add(mb);
					}
				}
			}
			return all;
		}

		static void ForEachBehaviour(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.m_enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Messages.Call(mb, message);
				}
			}
		}

		// Sends a message that the engine itself raises (OnApplicationQuit, OnApplicationFocus, ...) to every active script.
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Messages.Call(mb, message, args);
				}
			}
		}

		internal static void Quit()
		{
			if (!QuitRequested)
			{
				Broadcast("OnApplicationQuit");
				QuitRequested = true;
			}
		}

		// ---- The scene registry ----

		internal static void Register(GameObject go)
		{
			scene.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return scene.Where(go => !go.destroyed).ToArray();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		internal static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			AddHierarchy(root.transform, all);
			return all;
		}

		static void AddHierarchy(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			foreach (Transform child in t.children.ToArray())
			{
				AddHierarchy(child, all);
			}
		}

		internal static bool MatchesPath(GameObject go, string[] parts, bool rooted)
		{
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (parts[i].Length == 0 && i == 0)
				{
					break;
				}
				if (t == null || t.gameObject.name != parts[i])
				{
					return false;
				}
				t = t.parentTransform;
			}
			return !rooted || t == null;
		}

		internal static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					return t;
				}
			}
			return null;
		}

		// A child takes its parent's place: in the scene, or among the prefabs.
		internal static void MoveToParentScene(GameObject child, GameObject parent)
		{
			if (child.inScene == parent.inScene)
			{
				return;
			}
			foreach (GameObject go in Hierarchy(child))
			{
				go.inScene = parent.inScene;
				if (go.inScene)
				{
					scene.Add(go);
				}
				else
				{
					scene.Remove(go);
				}
			}
		}

		// ---- Lifecycle ----

		internal static Component CreateComponent(GameObject go, Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type named by the attribute is added here. Unity adds every type
				// a RequireComponent names, and the attribute can name up to three.
				if (!require.m_Type0.IsAssignableFrom(type) && go.GetComponent(require.m_Type0) == null)
				{
					go.AddComponent(require.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is MonoBehaviour)
			{
				Cloner.FillSerializedDefaults(c, 0);
			}
			c.gameObject = go;
			go.components.Add(c);
			return c;
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.gameObject.activeInHierarchy)
			{
				Activate(mb);
			}
		}

		static void Activate(MonoBehaviour mb)
		{
			if (building > 0)
			{
				if (!builtBehaviours.Contains(mb))
				{
					builtBehaviours.Add(mb);
				}
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.m_enabled && !mb.enableSent && !mb.destroyed)
			{
				mb.enableSent = true;
				Messages.Call(mb, "OnEnable");
				if (!mb.started && !pendingStarts.Contains(mb))
				{
					pendingStarts.Add(mb);
				}
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.enableSent)
			{
				mb.enableSent = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
		{
			return Hierarchy(root).Select(go => new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy)).ToList();
		}

		internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (KeyValuePair<GameObject, bool> entry in before)
			{
				GameObject go = entry.Key;
				bool now = go.activeInHierarchy;
				if (now == entry.Value)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed)
					{
						continue;
					}
					if (now)
					{
						Activate(mb);
					}
					else
					{
						Deactivate(mb);
						StopCoroutines(mb, co => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy)
			{
				return;
			}
			if (mb.m_enabled)
			{
				Activate(mb);
			}
			else
			{
				Deactivate(mb);
			}
		}

		// ---- Messages sent by name ----

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (!go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed)
				{
					received |= Messages.Send(mb, methodName, value);
				}
			}
			return received;
		}

		// ---- Destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
			else if (!obj.destroyPending)
			{
				obj.destroyPending = true;
				pendingDestroys.Add(obj);
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in timedDestroys.ToArray())
			{
				if (Time.time >= entry.Value)
				{
					timedDestroys.Remove(entry);
					ScheduleDestroy(entry.Key, 0f);
				}
			}
			while (pendingDestroys.Count > 0)
			{
				Object obj = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = Hierarchy(go);
				foreach (GameObject member in all)
				{
					foreach (Component c in member.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.destroyed)
						{
							Deactivate(mb);
							if (mb.awoken)
							{
								Messages.Call(mb, "OnDestroy");
							}
						}
					}
				}
				if (go.transform.parentTransform != null)
				{
					go.transform.parentTransform.children.Remove(go.transform);
					go.transform.parentTransform = null;
				}
				foreach (GameObject member in all)
				{
					foreach (Component c in member.components)
					{
						Forget(c);
					}
					member.destroyed = true;
					scene.Remove(member);
				}
				return;
			}
			Component component = obj as Component;
			if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null)
				{
					Deactivate(mb);
					if (mb.awoken)
					{
						Messages.Call(mb, "OnDestroy");
					}
				}
				component.gameObject.components.Remove(component);
				Forget(component);
				return;
			}
			obj.destroyed = true;
		}

		// A destroyed script's coroutines, timers and pending Start end with it.
		static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				StopCoroutines(mb, co => true);
				invokes.RemoveAll(i => i.target == mb);
				pendingStarts.Remove(mb);
			}
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			try
			{
				co.Step();
			}
			catch (Exception e)
			{
				co.Stop();
				Report(e);
			}
			if (co.finished)
			{
				coroutines.Remove(co);
			}
		}

		static void StepCoroutines(bool endOfFrame, bool afterFixedUpdate)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.finished && co.Ready(endOfFrame, afterFixedUpdate))
				{
					Step(co);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == owner && which(co))
				{
					co.Stop();
					coroutines.Remove(co);
				}
			}
		}

		// ---- Invoke timers ----

		sealed class Invocation
		{
			public MonoBehaviour target;
			public string methodName;
			public float due;
			public float repeatRate;
			public int frame;
		}

		internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
		{
			invokes.Add(new Invocation { target = target, methodName = methodName, due = Time.time + time, repeatRate = repeatRate, frame = Time.frameCount });
		}

		internal static void CancelInvokes(MonoBehaviour target, string methodName)
		{
			invokes.RemoveAll(i => i.target == target && (methodName == null || i.methodName == methodName));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.frame >= Time.frameCount || Time.time < i.due)
				{
					continue;
				}
				if (i.repeatRate > 0f)
				{
					i.due += i.repeatRate;
				}
				else
				{
					invokes.Remove(i);
				}
				if (!Messages.Send(i.target, i.methodName, null))
				{
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.methodName + " couldn't be called.");
				}
			}
		}

		// ---- Levels ----

		internal static void RequestLevel(int index)
		{
			pendingLevel = index;
		}

		internal static bool LevelIndex(string name, out int index)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> level in levels)
			{
				if (level.Value.Key == name)
				{
					index = level.Key;
					return true;
				}
			}
			index = -1;
			return false;
		}

		internal static bool HasLevel(int index)
		{
			return levels.ContainsKey(index);
		}

		// Loads a level at once: every root object not kept by DontDestroyOnLoad goes, the level's objects
		// are built, and OnLevelWasLoaded reaches every active script.
		public static void LoadLevelNow(int index)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parentTransform == null && !go.dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			KeyValuePair<string, Action> level;
			levels.TryGetValue(index, out level);
			Application.loadedLevelIndex = index;
			Application.loadedLevelNameValue = level.Key ?? "";
			Time.LevelLoaded();
			LevelLoadingNetwork();
			if (level.Value != null)
			{
				Build(level.Value);
			}
			Broadcast("OnLevelWasLoaded", index);
		}

		internal static void Report(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}
}
