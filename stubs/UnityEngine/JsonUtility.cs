// Stand-in for Unity's JsonUtility, on Newtonsoft.Json with Unity's rules: public and [SerializeField]
// fields of [Serializable] types, no properties, and the top level must be an object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
                return members;
            }

            /// <summary>As Unity's: a type without a parameterless constructor is made without
            /// running one (its fields then come from the JSON).</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsInterface && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                FieldInfo f = (FieldInfo)member;
                Type ft = f.FieldType;
                // Every generic field type passes, so a Dictionary field is written and read here.
                // Unity's serializer takes List<T> among generic types and skips dictionaries.
                bool serializable = ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsArray || ft.IsGenericType || ft.IsDefined(typeof(SerializableAttribute)) || typeof(Object).IsAssignableFrom(ft);
                if (!serializable) p.Ignored = true;
                return p;
            }
        }

        /// <summary>
        /// Null fields are written as JSON null here. Unity writes a null string as an empty string
        /// and a null field of a serializable class as an instance holding default values.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsArray || type.IsPrimitive || type == typeof(string) || typeof(System.Collections.IList).IsAssignableFrom(type))
                throw new ArgumentException("JSON must represent an object type.");
            JToken token = JToken.Parse(json);
            if (token.Type != JTokenType.Object) throw new ArgumentException("JSON must represent an object type.");
            return token.ToObject(type, JsonSerializer.Create(settings));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
