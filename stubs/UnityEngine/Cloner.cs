// Stand-in helper (not in Unity) behind Object.Instantiate: clones a GameObject hierarchy with its
// components, copying the fields Unity serializes (SerializationRules); references to objects inside the
// cloned hierarchy are remapped to their clones, others are kept; [Serializable] values, arrays and lists
// are copied. The clone gets Awake/OnEnable once it is placed, if active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>();
			GameObject cloneRoot = CreateObjects(sourceRoot, map);
			cloneRoot.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is RectTransform srcRect) CopyFields(srcRect, pair.Value, map);

			Transform t = cloneRoot.transform;
			if (parent != null)
			{
				if (position.HasValue)
				{
					t.SetParentSilently(parent);
					t.position = position.Value;
					t.rotation = rotation ?? Quaternion.identity;
				}
				else if (worldSpace)
				{
					Vector3 p = sourceRoot.transform.position;
					Quaternion r = sourceRoot.transform.rotation;
					t.SetParentSilently(parent);
					t.position = p;
					t.rotation = r;
				}
				else
				{
					t.SetParentSilently(parent);
				}
			}
			else if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation ?? Quaternion.identity;
			}
			EngineLoop.ParentChanged(cloneRoot);
			if (cloneRoot.m_IsAsset == false) EngineLoop.Introduce(cloneRoot);
			return map[original];
		}

		// Makes the GameObjects and components of the hierarchy (no messages yet).
		private static GameObject CreateObjects(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = EngineLoop.NewDormant(source.name);
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			Transform st = source.transform;
			if (st is RectTransform)
			{
				var rt = new RectTransform();
				clone.SwapTransform(rt);
			}
			Transform ct = clone.transform;
			ct.m_LocalPosition = st.m_LocalPosition;
			ct.m_LocalRotation = st.m_LocalRotation;
			ct.m_LocalScale = st.m_LocalScale;
			map[st] = ct;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || !c) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(clone);
				clone.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject childClone = CreateObjects(child.m_GameObject, map);
				childClone.transform.m_Parent = ct;
				ct.m_Children.Add(childClone.transform);
			}
			return clone;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializationRules.Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, 0));
			// The stand-in's own engine components keep their state in plain fields and auto-properties:
			// those are copied too (collections as copies), except [NonSerialized] run-time state.
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				if (t.Assembly != typeof(Object).Assembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || Array.IndexOf(SerializationRules.Fields(source.GetType()), f) >= 0) continue;
					f.SetValue(target, CopyEngineValue(f.GetValue(source), map));
				}
			}
		}

		private static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Delegate _:
					return null;
				case ICollection c when !(value is Array) && value.GetType().Namespace == "System.Collections.Generic":
					return Activator.CreateInstance(value.GetType(), c);
				default:
					return value;
			}
		}

		private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (depth > 10) return null;
			if (value is Array array)
			{
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (SerializationRules.IsListType(t))
			{
				Type et = t.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, et, map, depth + 1));
				return copy;
			}
			if (t.IsValueType && SerializationRules.Fields(t).Length == 0) return value;
			object result = t.IsValueType ? value : Activator.CreateInstance(t, true);
			foreach (FieldInfo f in SerializationRules.Fields(t))
				f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
			return result;
		}

		// Clones a non-scene object (ScriptableObject, Material ...): a field-for-field copy in which the
		// serialized fields get copies of their [Serializable] values, arrays and lists.
		private static Object CloneAsset(Object original)
		{
			Object copy = original is Material m ? new Material(m) : original.CloneShallow();
			var map = new Dictionary<Object, Object> { { original, copy } };
			foreach (FieldInfo f in SerializationRules.Fields(original.GetType()))
				f.SetValue(copy, CopyValue(f.GetValue(original), f.FieldType, map, 0));
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
