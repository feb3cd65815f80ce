// Stand-in helper (not in Unity): Unity's rules for which fields are serialized, shared by JsonUtility
// and Instantiate. A field is serialized when it is public or [SerializeField], not static, readonly,
// const or [NonSerialized], and its type is a primitive, string, enum, Unity struct, UnityEngine.Object,
// [Serializable] class/struct, or a one-level array/List<T> of those. Base-class fields come first.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializationRules
	{
		private static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

		public static FieldInfo[] Fields(Type type)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(type, out FieldInfo[] cached)) return cached;
				var chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
				var result = new List<FieldInfo>();
				foreach (Type t in chain)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (f.Name.Contains("<")) continue;
						if (!IsSerializableType(f.FieldType, false)) continue;
						result.Add(f);
					}
				}
				return s_Cache[type] = result.ToArray();
			}
		}

		public static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		public static bool IsSerializableType(Type t, bool inCollection)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
			if (IsListType(t)) return !inCollection && IsSerializableType(t.GetGenericArguments()[0], true);
			if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}
