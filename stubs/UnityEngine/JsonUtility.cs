// Stand-in for Unity's JsonUtility (plain, not Unity's code): public and [SerializeField] fields of [Serializable]
// classes and structs, arrays and List<T>, read and written through System.Text.Json nodes; loads apply Unity's
// serialisation rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions numbers = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return WriteFields(obj, obj.GetType(), 0).ToJsonString(new JsonSerializerOptions(numbers) { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = Engine.New(type);
            if (!string.IsNullOrEmpty(json)) ReadFields(JsonNode.Parse(json) as JsonObject, obj);
            Engine.ApplySerializationRule(obj, 0);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!string.IsNullOrEmpty(json)) ReadFields(JsonNode.Parse(json) as JsonObject, objectToOverwrite);
            Engine.ApplySerializationRule(objectToOverwrite, 0);
        }

        static bool Supported(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }
        static bool Element(Type t)
        {
            // Any non-generic struct counts as serialisable here, even one without [Serializable],
            // whereas Unity writes only its own built-in structs and those that carry the
            // attribute.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && !t.IsGenericType) || Engine.IsSerializableClass(t);
        }

        // Serialised fields, base class first, as Unity writes them.
        static List<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Engine.IsSerialized(f) && Supported(f.FieldType)) fields.Add(f);
            return fields;
        }

        static JsonNode Write(object v, Type t, int depth)
        {
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t.IsPrimitive) return JsonSerializer.SerializeToNode(v, t, numbers);
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = v is Object o && o ? o.GetInstanceID() : 0 };
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                JsonArray a = new JsonArray();
                if (v != null) foreach (object e in (IList)v) a.Add(Write(e, et, depth + 1));
                return a;
            }
            return WriteFields(v ?? Engine.New(t), t, depth);
        }

        static JsonObject WriteFields(object v, Type t, int depth)
        {
            JsonObject obj = new JsonObject();
            if (depth > 10) return obj;
            foreach (FieldInfo f in Fields(t)) obj[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return obj;
        }

        static void ReadFields(JsonObject jo, object obj)
        {
            if (jo == null) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (jo.TryGetPropertyValue(f.Name, out JsonNode n)) f.SetValue(obj, Read(n, f.FieldType, f.GetValue(obj)));
        }

        static object Read(JsonNode n, Type t, object existing)
        {
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (n == null) return t.IsValueType ? existing : null;
            if (t.IsEnum)
            {
                JsonValue jv = n.AsValue();
                return jv.TryGetValue(out string s) ? Enum.Parse(t, s) : Enum.ToObject(t, jv.Deserialize<long>(numbers));
            }
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue(out string str) ? str : n.ToJsonString();
            if (t.IsPrimitive) return n.Deserialize(t, numbers);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                JsonArray a = n as JsonArray ?? new JsonArray();
                IList old = existing as IList;
                IList l = t.IsArray ? Array.CreateInstance(et, a.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < a.Count; i++)
                {
                    object e = Read(a[i], et, old != null && i < old.Count ? old[i] : null);
                    if (t.IsArray) l[i] = e; else l.Add(e);
                }
                return l;
            }
            object target = existing ?? Engine.New(t);
            ReadFields(n as JsonObject, target);
            return target;
        }
    }
}
