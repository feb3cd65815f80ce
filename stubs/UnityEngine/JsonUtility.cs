// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of the fields Unity serializes (public and
// [SerializeField] fields of [Serializable] types, arrays and List<T>; no properties, no dictionaries),
// handed on to Newtonsoft.Json with a contract resolver. As in Unity: the top level must be a JSON
// object, FromJson of null/"" gives default(T), lists are replaced (not appended to), null strings,
// arrays, lists and nested objects are written as "", [] and {...}, and enums are numbers. Objects are
// made with their parameterless constructor, or without running any constructor where they have none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			FloatParseHandling = FloatParseHandling.Double,
			Converters = { new ObjectReferenceConverter() },
		};

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			CheckObject(json);
			try
			{
				return JsonConvert.DeserializeObject(json, type, Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			CheckObject(json);
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		private static void CheckObject(string json)
		{
			foreach (char c in json)
			{
				if (char.IsWhiteSpace(c)) continue;
				if (c != '{') throw new ArgumentException("JSON must represent an object type.");
				return;
			}
			throw new ArgumentException("JSON parse error: The document is empty.");
		}

		private sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
				new List<MemberInfo>(SerializationRules.Fields(objectType));

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				p.PropertyName = member.Name;
				Type t = p.PropertyType;
				if (t == typeof(string) || t.IsArray || SerializationRules.IsListType(t)
					|| (!t.IsValueType && !typeof(Object).IsAssignableFrom(t)))
					p.ValueProvider = new NonNullValueProvider(p.ValueProvider, t);
				return p;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				// Unity structs and [Serializable] types are written field by field, never as a string
				// or an ISerializable.
				if (!objectType.IsPrimitive && objectType != typeof(string) && !objectType.IsEnum && !objectType.IsArray
					&& !typeof(IEnumerable).IsAssignableFrom(objectType) && !typeof(Object).IsAssignableFrom(objectType)
					&& !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>))
					&& (objectType.Namespace == null || !objectType.Namespace.StartsWith("System", StringComparison.Ordinal)))
					return CreateObjectContract(objectType);
				return base.CreateContract(objectType);
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType && !objectType.IsAbstract && !objectType.IsInterface
					&& objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					contract.OverrideCreator = null;
					contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
					contract.DefaultCreatorNonPublic = false;
				}
				return contract;
			}
		}

		// Unity writes null strings, collections and nested objects as empty ones.
		private sealed class NonNullValueProvider : IValueProvider
		{
			private readonly IValueProvider m_Inner;
			private readonly Type m_Type;

			public NonNullValueProvider(IValueProvider inner, Type type)
			{
				m_Inner = inner;
				m_Type = type;
			}

			public void SetValue(object target, object value) => m_Inner.SetValue(target, value);

			public object GetValue(object target)
			{
				object v = m_Inner.GetValue(target);
				if (v != null) return v;
				if (m_Type == typeof(string)) return string.Empty;
				if (m_Type.IsArray) return Array.CreateInstance(m_Type.GetElementType(), 0);
				if (m_Type.IsAbstract || m_Type.IsInterface) return null;
				return m_Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(m_Type, true)
					: RuntimeHelpers.GetUninitializedObject(m_Type);
			}
		}

		// Unity writes an engine object reference as its instance id; reading one back gives null here.
		private sealed class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("instanceID");
				writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				reader.Skip();
				return null;
			}
		}
	}
}
