// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Object with Unity's null semantics, Destroy, Find*, Instantiate (deep copy with reference remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        private static bool IsNull(Object o)
        {
            return o is null || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Deferred to the end of the current frame (or after t seconds), as Unity does.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        // The array's runtime type is type[], as in Unity, so callers can cast it: (Collider[])FindObjectsOfType(typeof(Collider)).
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var c in EngineLoop.AllComponents())
                if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                    result.Add(c);
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var go in EngineLoop.AllGameObjects())
                    if (go.activeInHierarchy) result.Add(go);
            var array = (Object[])Array.CreateInstance(type, result.Count);
            for (int i = 0; i < array.Length; i++) array[i] = result[i];
            return array;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original);
        }

        // Assets (textures, clips, materials...) are copied with their fields; scene objects are deep copied.
        internal virtual Object CloneAsset()
        {
            // MemberwiseClone leaves every reference field shared with the original. Only
            // subclasses that override this (Texture2D, Material, Mesh) copy their data, whereas
            // Unity's Instantiate gives a copied asset its own data.
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }
    }

    // Deep copy of a GameObject hierarchy with Unity's serialization rules.
    internal static class Cloner
    {
        public static Object Clone(Object original)
        {
            GameObject root;
            if (original is GameObject g) root = g;
            else if (original is Component c) root = c.gameObject;
            else
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<Object, Object>();
            var copyRoot = CopyHierarchy(root, null, map);
            copyRoot.name = root.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    var dst = (Component)pair.Value;
                    dst.enabledState = src.enabledState;
                    dst.CopyBuiltinState(src, map);
                    if (src.GetType().Namespace != "UnityEngine")
                        CopyFields(src, dst, map, 0);
                }
            }
            return original is GameObject ? copyRoot : map[original];
        }

        private static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name);
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.SetActive(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            var t = copy.transform;
            t.SetParentRaw(parent);
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent == null)
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
            }
            foreach (var comp in src.components)
            {
                if (comp is Transform || comp.destroyed) continue;
                var cc = copy.AddComponentRaw(comp.GetType());
                map[comp] = cc;
            }
            foreach (Transform child in src.transform.children.ToList())
                CopyHierarchy(child.gameObject, t, map);
            return copy;
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsStatic) continue;
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                var arr = list.ToArray();
                fieldCache[type] = arr;
                return arr;
            }
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        private static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            // Plain [Serializable] classes/structs of the game are copied too (Unity serializes them).
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.")) return true;
            return false;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is GUIStyle style) return new GUIStyle(style);
            if (value is Object uo)
            {
                if (map.TryGetValue(uo, out var mapped)) return mapped;
                return uo;
            }
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (value is Array arr)
            {
                var et = type.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, et, map, depth));
                return copy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine") return value;
            // A plain serializable class or struct: new instance, its serialized fields copied (Unity stops at depth 7).
            if (depth >= 7) return null;
            var obj = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, obj, map, depth + 1);
            return obj;
        }
    }
}
