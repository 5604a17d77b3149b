// Stand-in for Unity's engine (UnityEngine): the serializer's rules (which fields it keeps, empty arrays and new [Serializable] members),
// Instantiate's deep copy with references remapped into the copy, and JsonUtility handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Serializer
    {
        const BindingFlags c_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(c_Fields)) yield return f;
        }

        /// <summary>The fields Unity's serializer keeps: public or [SerializeField], not static, readonly or [NonSerialized]; engine types keep all their state.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (IsEngine(f.DeclaringType)) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            // Arrays and lists are checked only by their element type, so arrays of arrays and
            // lists of lists count as serialized here, though Unity's serializer does not keep
            // them.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngine(t)
                || (t.IsDefined(typeof(SerializableAttribute)) && !t.IsGenericType && !typeof(IDictionary).IsAssignableFrom(t));
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute))
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        /// <summary>As the serializer leaves a new component or asset: arrays and lists empty, [Serializable] members new.</summary>
        internal static void InitFields(object obj, int depth = 0)
        {
            // Nesting stops after eight levels here, while Unity's serializer goes down ten levels
            // before it stops.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSerialized(f) || IsEngine(f.DeclaringType) || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (IsPlainClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(t);
                    InitFields(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        /// <summary>Sets a serialized field by name, private ones too, as the scene loader does.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = Fields(target.GetType()).FirstOrDefault(x => x.Name == field);
            if (f == null) throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, value);
        }

        public static object Get(object target, string field)
        {
            return Fields(target.GetType()).First(x => x.Name == field).GetValue(target);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Engine.Invoke(copy, "Awake");
                Engine.Invoke(copy, "OnEnable");
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, map, pairs);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            clone.name = source.name + "(Clone)";
            clone.transform.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(clone.transform);
            else { clone.transform.position = source.transform.position; clone.transform.rotation = source.transform.rotation; }
            if (clone.activeInHierarchy) Engine.Activated(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, m_ActiveSelf = source.m_ActiveSelf };
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                copy.name = c.name;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object || v is Type) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object o in list) copy.Add(CopyValue(o, map));
                return copy;
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute))) return v;
            if (t.IsClass && !t.IsDefined(typeof(SerializableAttribute)) && !IsEngine(t) && !t.IsDefined(typeof(CompilerGeneratedAttribute))) return v;
            object result = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = result;
            foreach (FieldInfo f in Fields(t)) if (!f.IsStatic) f.SetValue(result, CopyValue(f.GetValue(v), map));
            return result;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] parts = d.GetInvocationList();
            if (parts.Length > 1) return Delegate.Combine(parts.Select(p => RemapDelegate(p, map)).ToArray());
            if (d.Target == null) return d;
            object target = map.TryGetValue(d.Target, out object m) ? m
                : d.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute)) ? CopyValue(d.Target, map) : d.Target;
            return ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // A ScriptableObject type is created through CreateInstance and then filled, while
            // Unity's FromJson refuses MonoBehaviour and ScriptableObject types and requires
            // FromJsonOverwrite on an existing instance.
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object obj)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) Fill(doc.RootElement, obj);
        }

        static void Fill(JsonElement e, object obj)
        {
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                if (!Serializer.IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || !e.TryGetProperty(f.Name, out JsonElement v)) continue;
                f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
            }
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object Read(JsonElement v, Type t, object current)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetInt32() != 0);
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(x => Read(x, et, null)).ToArray();
                if (t.IsArray) { Array a = Array.CreateInstance(et, items.Length); Array.Copy(items, a, items.Length); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object o in items) list.Add(o);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t)) return current;
            object obj = current ?? Activator.CreateInstance(t, true);
            Fill(v, obj);
            return obj;
        }
    }
}
