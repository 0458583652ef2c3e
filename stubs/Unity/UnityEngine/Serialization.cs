// Stand-in for Unity's serializer where the scripts feel it: serialized fields (public or
// [SerializeField]) start as the serializer leaves them (no null strings, lists, arrays or
// [Serializable] objects), Instantiate deep-copies a hierarchy with its serialized fields and
// remaps references into the copy, and SerializedFields.Set is how the host (the scene and
// prefab builders, the tests) fills serialized fields, as the inspector would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SerializedFields
    {
        /// <summary>Sets a serialized field by name, as a scene or prefab would hold it.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            var info = Serializer.Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            info.SetValue(target, Serializer.WithDefaults(value, info.FieldType, 0));
            return target;
        }

        /// <summary>Reads a field by name (serialized or not), for the host's checks.</summary>
        public static TValue Get<TValue>(this object target, string field) =>
            (TValue)(Serializer.Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field))
                .GetValue(target);
    }

    internal static class Serializer
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name, Instance) is { } f)
                    return f;
            return null;
        }

        internal static IEnumerable<FieldInfo> SerializedFieldsOf(Type type)
        {
            var types = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            return types.SelectMany(t => t.GetFields(Instance)).Where(IsSerialized);
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);

        private static bool IsSerializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t) ||
            ElementType(t) is { } e && ElementType(e) == null && IsSerializable(e);

        internal static bool IsPlainSerializable(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract &&
            t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray;

        internal static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static void ApplyDefaults(object target) => ApplyDefaults(target, 0);

        internal static void ApplyDefaults(object target, int depth)
        {
            // Filling stops past depth 7, a shallower cut-off than the 10 nesting levels Unity's
            // serializer allows.
            if (depth > 7) return;
            foreach (var f in SerializedFieldsOf(target.GetType()))
                f.SetValue(target, WithDefaults(f.GetValue(target), f.FieldType, depth));
        }

        // A null string becomes "", a null list or array an empty one, a null [Serializable] class
        // a new instance; structs and classes are filled the same way inside.
        internal static object WithDefaults(object value, Type type, int depth)
        {
            if (type == typeof(string)) return value ?? "";
            if (ElementType(type) is { } element)
            {
                if (value == null) return type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type);
                var list = (IList)value;
                if (IsPlainSerializable(element))
                    for (int i = 0; i < list.Count; i++)
                        list[i] = WithDefaults(list[i], element, depth + 1);
                return value;
            }

            if (!IsPlainSerializable(type) || depth > 7) return value;
            value ??= Activator.CreateInstance(type, true);
            ApplyDefaults(value, depth + 1);
            return value;
        }
    }

    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Vector3? position,
            Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return (T)(object)copy;
            }

            var source = original is Component c ? c.gameObject : (GameObject)(object)original;
            var map = new Dictionary<Object, Object>();
            var root = CloneObject(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);

            root.activeSelfValue = source.activeSelfValue;
            root.Tr.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.Tr.position = position.Value;
            if (rotation.HasValue) root.Tr.rotation = rotation.Value;
            if (parent == null || !parent.gameObject.isPrefab) UnmarkPrefab(root);
            if (root.activeInHierarchy) Engine.HierarchyActivationChanged(root);
            return (T)map[original];
        }

        private static void UnmarkPrefab(GameObject go)
        {
            go.isPrefab = false;
            foreach (var child in go.Tr.children) UnmarkPrefab(child.gameObject);
        }

        // Builds the copy's objects and components (no lifecycle yet: the copy is a prefab until
        // it is placed).
        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.Tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                isPrefab = true,
                layer = source.layer,
                activeSelfValue = source.activeSelfValue,
            };
            map[source] = copy;
            map[source.Tr] = copy.Tr;
            copy.Tr.localPosition = source.Tr.localPosition;
            copy.Tr.localRotation = source.Tr.localRotation;
            copy.Tr.localScale = source.Tr.localScale;
            if (source.Tr is RectTransform from && copy.Tr is RectTransform to) CopyFields(from, to, map);
            foreach (var component in source.components.Where(x => !(x is Transform) && !x.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }

            foreach (var child in source.Tr.children)
            {
                var childCopy = CloneObject(child.gameObject, map);
                childCopy.Tr.parentValue = copy.Tr;
                copy.Tr.children.Add(childCopy.Tr);
            }

            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serializer.SerializedFieldsOf(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map, 0));
        }

        private static object CloneValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null [Serializable] class value stays null in the copy, where Unity's serializer
            // would hold a new instance instead.
            if (value == null) return type == typeof(string) ? "" : null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (Serializer.ElementType(type) is { } element)
            {
                var source = (IList)value;
                var copy = type.IsArray ? Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = CloneValue(source[i], element, map, depth + 1);
                    if (type.IsArray) copy[i] = item;
                    else copy.Add(item);
                }

                return copy;
            }

            if (!Serializer.IsPlainSerializable(value.GetType()) || depth > 7) return value;
            var clone = Activator.CreateInstance(value.GetType(), true);
            foreach (var f in Serializer.SerializedFieldsOf(value.GetType()))
                f.SetValue(clone, CloneValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return clone;
        }
    }
}
