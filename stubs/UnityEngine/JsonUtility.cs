// Stands in for the Unity engine (UnityEngine): JsonUtility over Newtonsoft.Json, and the serialization rules (which fields Unity serializes) shared with Instantiate, Resources and the scene wiring.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // For a type derived from UnityEngine.Object, the converter's ReadJson gets the
            // top-level object, skips it and gives null. Unity's FromJson throws an
            // ArgumentException for such types, such as MonoBehaviour and ScriptableObject.
            return JsonConvert.DeserializeObject(json, type, Serialization.Settings);
        }
    }

    /// <summary>Unity's serialization rules, by reflection.</summary>
    internal static class Serialization
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new ObjectReferenceConverter() },
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>The engine's base classes: their own fields are engine state, never a script's serialized data.</summary>
        private static bool IsBase(Type type)
        {
            return type == null || type == typeof(object) || type == typeof(ValueType) || type == typeof(Object) || type == typeof(Component)
                || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject)
                || type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(GameObject);
        }

        private static bool IsStub(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        /// <summary>Fields Unity serializes: instance fields that are public or [SerializeField], not readonly, not [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Serialized)
            {
                if (s_Serialized.TryGetValue(type, out FieldInfo[] fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; !IsBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(DeclaredInstance))
                    {
                        if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        // Unlike Unity, the field's type is not checked here, so a public
                        // Dictionary, interface or delegate field is still listed and written to
                        // JSON. Only CopiedFields applies IsSerializableType.
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_Serialized[type] = fields;
                return fields;
            }
        }

        /// <summary>
        /// Fields Instantiate copies: every field of the stand-ins' own classes (their state stands for the engine's
        /// native data), and the serialized fields of serializable types in the game's classes.
        /// </summary>
        internal static FieldInfo[] CopiedFields(Type type)
        {
            lock (s_Copied)
            {
                if (s_Copied.TryGetValue(type, out FieldInfo[] fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; !IsBase(t); t = t.BaseType)
                {
                    bool stub = IsStub(t);
                    foreach (FieldInfo field in t.GetFields(DeclaredInstance))
                    {
                        if (stub)
                        {
                            if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                            {
                                list.Add(field);
                            }
                        }
                        else if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                            && (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                            && IsSerializableType(field.FieldType))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_Copied[type] = fields;
                return fields;
            }
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            // Every value type passes here, including custom structs without [Serializable], which
            // Unity does not serialize.
            if (type.IsValueType || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                return type.GetArrayRank() == 1 && !element.IsArray && IsSerializableType(element);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                // Nesting is not refused, so List<List<int>>, List<int[]> or an array of lists
                // passes, though Unity serializes neither nested lists nor jagged containers.
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type == typeof(object))
            {
                return false;
            }
            return IsStub(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Newtonsoft contracts by Unity's rules: serialized fields; for the stand-ins' classes also public settable properties.</summary>
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo field in SerializedFields(objectType))
                {
                    if (names.Add(field.Name))
                    {
                        members.Add(field);
                    }
                }
                if (IsStub(objectType) && !objectType.IsValueType)
                {
                    for (Type t = objectType; !IsBase(t); t = t.BaseType)
                    {
                        foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        {
                            if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && names.Add(property.Name))
                            {
                                members.Add(property);
                            }
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                return property;
            }
        }

        /// <summary>
        /// A reference to an engine object: read from a Resources path (the JSON asset format), written as Unity writes
        /// references ({"instanceID": n}). The object being written itself is written field by field.
        /// </summary>
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A string is read as a Resources path and loaded, which Unity's JsonUtility never
                // does. Any other token, including the {"instanceID": n} that WriteJson produces,
                // gives null, so references written by ToJson do not come back through FromJson.
                if (reader.TokenType == JsonToken.String)
                {
                    string path = (string)reader.Value;
                    return string.IsNullOrEmpty(path) ? null : Resources.Load(path, objectType);
                }
                if (reader.TokenType != JsonToken.Null)
                {
                    reader.Skip();
                }
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object engineObject = (Object)value;
                if (writer.Path.Length == 0 && writer.WriteState == WriteState.Start)
                {
                    JsonObjectContract contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
                    writer.WriteStartObject();
                    foreach (JsonProperty property in contract.Properties)
                    {
                        writer.WritePropertyName(property.PropertyName);
                        serializer.Serialize(writer, property.ValueProvider.GetValue(value));
                    }
                    writer.WriteEndObject();
                    return;
                }
                if (Object.IsNullOrDestroyed(engineObject))
                {
                    writer.WriteNull();
                    return;
                }
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(engineObject.GetInstanceID());
                writer.WriteEndObject();
            }
        }
    }
}
