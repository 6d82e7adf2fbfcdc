// Stand-in for UnityEngine.GameObject: holds its components, its active state, tag and layer, and finds live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		// Shown or hidden since it was made, as an alert, dialog or screen is.
		internal bool switched;
		internal bool inScene;
		internal bool dontDestroyOnLoad;
		string m_tag = "Untagged";
		Transform m_transform;

		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Engine.CreatingAsset == 0)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			m_transform = new Transform();
			m_transform.gameObject = this;
			components.Add(m_transform);
			if (inScene)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, and null becomes "Untagged". Unity rejects a tag that
			// is not defined in its tag manager.
			set { m_tag = value ?? "Untagged"; }
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!inScene || destroyed)
				{
					return false;
				}
				for (Transform t = m_transform; t != null; t = t.parentTransform)
				{
					if (!t.gameObject.activeSelfFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
			{
				return;
			}
			var before = Engine.ActiveStates(this);
			activeSelfFlag = value;
			switched = true;
			Engine.ApplyActivation(before);
		}

		public void SetActiveRecursively(bool state)
		{
			var before = Engine.ActiveStates(this);
			foreach (GameObject go in Engine.Hierarchy(this))
			{
				go.activeSelfFlag = state;
			}
			Engine.ApplyActivation(before);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no script class named '" + className + "'");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			Component c = Engine.CreateComponent(this, componentType);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				for (Type t = c.destroyed ? null : c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}

		internal Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in Engine.Hierarchy(this))
			{
				if (includeInactive || go.activeInHierarchy || !inScene)
				{
					found.AddRange(go.GetComponents(type));
				}
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parentTransform)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.parentTransform)
			{
				received |= Engine.SendMessageTo(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Engine.Hierarchy(this))
			{
				received |= Engine.SendMessageTo(go, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				if (parts.Length == 1 || Engine.MatchesPath(go, parts, rooted))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no live active object carries gives an empty array here, even if that tag
			// was never defined. Unity throws for a tag that is not defined in its tag manager.
			return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}
}
