// Stand-in for the Unity engine: Object (null semantics of destroyed objects, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal int m_world = Engine.s_world;
		internal bool m_destroyed;
		private string m_name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_name;
		}

		internal virtual void SetName(string value)
		{
			m_name = value;
		}

		internal bool Alive
		{
			get { return !m_destroyed && m_world == Engine.s_world; }
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || !o.Alive;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>
		/// Plain reference equality: a destroyed object's Equals(null) returns false here, while
		/// Unity's Equals follows the same null rules as ==.
		/// </summary>
		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				Engine.s_destroyQueue.Add(obj);
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Engine.Find(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectOfType(typeof(T)) as T;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.Find(type, false);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_world = Engine.s_world;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			Dictionary<object, object> memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, memo);
			}
			Engine.Refresh(root);
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_activeSelf = source.m_activeSelf;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.m_parent = parent;
			if (parent is not null)
				parent.m_children.Add(t);
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_children)
				CloneTree(child.gameObject, t, map);
			return go;
		}

		private static bool IsEngineLevel(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map, Dictionary<object, object> memo)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineLevel(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSerialized(f))
						continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map, memo));
				}
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
				return false;
			return IsSerializableType(f.FieldType);
		}

		private static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
				return false;
			return IsEngineLevel(t) || t.IsDefined(typeof(SerializableAttribute), false) && IsOwnType(t);
		}

		private static bool IsOwnType(Type t)
		{
			string a = t.Assembly.GetName().Name;
			return IsEngineLevel(t) || a == "Assembly-CSharp" || a == "Plugins";
		}

		private static object CloneValue(object v, Dictionary<object, object> map, Dictionary<object, object> memo)
		{
			// A null field stays null in the clone; Unity's serializer gives a null field of a
			// serializable class type a new default instance instead.
			if (v == null)
				return null;
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate)
				return v;
			if (memo.TryGetValue(v, out mapped))
				return mapped;
			if (v is Array && t.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array ca = Array.CreateInstance(t.GetElementType(), a.Length);
				memo[v] = ca;
				for (int i = 0; i < a.Length; i++)
					ca.SetValue(CloneValue(a.GetValue(i), map, memo), i);
				return ca;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList cl = (IList)Activator.CreateInstance(t);
				memo[v] = cl;
				foreach (object item in (IList)v)
					cl.Add(CloneValue(item, map, memo));
				return cl;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary cd = (IDictionary)Activator.CreateInstance(t);
				memo[v] = cd;
				foreach (DictionaryEntry e in (IDictionary)v)
					cd[e.Key] = CloneValue(e.Value, map, memo);
				return cd;
			}
			if (!IsOwnType(t))
				return v;
			// Every field of a nested own type is copied, serialized or not, and shared or cyclic
			// references stay shared through the memo; Unity's serializer copies only serialized
			// fields and gives each reference its own copy.
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			memo[v] = copy;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CloneValue(f.GetValue(v), map, memo));
			}
			return copy;
		}
	}
}
