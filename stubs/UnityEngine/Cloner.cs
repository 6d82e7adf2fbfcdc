// Part of the Unity stand-in: Instantiate's copy. A GameObject is cloned with its children and components; each
// component gets a new instance whose public fields are copied as Unity serializes them (arrays, lists and
// [Serializable] classes are copied, references into the cloned hierarchy point at the clone, other references stay).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (component != null)
			{
				go = component.gameObject;
			}
			if (go == null)
			{
				return original.Copy();
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneHierarchy(go.transform, null, map);
			root.name = go.name + "(Clone)";
			if (position.HasValue)
			{
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation.Value;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map, 0, !(pair.Key is MonoBehaviour));
				}
			}
			Engine.Register(root);
			foreach (GameObject member in Engine.Hierarchy(root))
			{
				if (member != root)
				{
					Engine.Register(member);
				}
				member.inScene = true;
			}
			foreach (GameObject member in Engine.Hierarchy(root))
			{
				foreach (Component c in member.components.ToArray())
				{
					Engine.ComponentAdded(c);
				}
			}
			return component != null ? map[component] : root;
		}

		static GameObject CloneHierarchy(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.gameObject.name, false);
			copy.tag = source.gameObject.tag;
			copy.layer = source.gameObject.layer;
			copy.activeSelfFlag = source.gameObject.activeSelfFlag;
			Transform t = copy.transform;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			map[source.gameObject] = copy;
			map[source] = t;
			foreach (Component c in source.gameObject.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)cc).m_enabled = b.m_enabled;
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.children)
			{
				CloneHierarchy(child, t, map);
			}
			return copy;
		}

		// A script's public fields, as Unity serializes them; all the fields of one of the engine's own components.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth, bool allFields)
		{
			// For a script this takes only public fields; Unity's Instantiate also copies private
			// fields marked [SerializeField], which keep their constructor values here.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (allFields ? BindingFlags.NonPublic : 0);
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (f.IsInitOnly || f.IsNotSerialized)
					{
						continue;
					}
					object value = CopyValue(f.GetValue(from), map, depth);
					if (value != Skip)
					{
						f.SetValue(to, value);
					}
				}
			}
		}

		// As Unity's serializer leaves a script: a public array, list, string or [Serializable] class field is never null.
		internal static void FillSerializedDefaults(object target, int depth)
		{
			// Like CopyFields, this fills only public fields; Unity's serializer also fills
			// private [SerializeField] fields of these kinds.
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(ft))
					{
						continue;
					}
					if (ft == typeof(string))
					{
						f.SetValue(target, "");
					}
					else if (ft.IsArray && ft.GetArrayRank() == 1)
					{
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(target, Activator.CreateInstance(ft));
					}
					else if (depth < 7 && ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft)
						&& !typeof(IEnumerable).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(ft);
						FillSerializedDefaults(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
			{
				return value;
			}
			if (depth > 7)
			{
				return Skip;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element = CopyValue(array.GetValue(i), map, depth + 1);
					copy.SetValue(element == Skip ? null : element, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element = CopyValue(item, map, depth + 1);
					copy.Add(element == Skip ? null : element);
				}
				return copy;
			}
			// The copy keeps the value's runtime type; Unity's serializer, without
			// [SerializeReference], rebuilds the field as its declared type, so a subclass's own
			// fields are lost there.
			if (type.IsSerializable && !(value is Delegate) && !(value is IEnumerable))
			{
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1, false);
				return copy;
			}
			return Skip;
		}
	}
}
