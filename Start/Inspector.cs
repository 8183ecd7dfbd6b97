// What Unity's inspector and scene file would hold: after the scene is built, every serialized field of the game's
// scripts that the scene leaves unset gets what Unity would give it. A field of a script the scene holds once points at
// it. A field the game's code assigns is runtime state: it stays unset, or an empty array. Any other field gets a blank
// placeholder named after it (missing art: a game object is a blank model; a script, an object carrying it), made a
// child of the script's object as the parts of a model are; a string gets "", a GUIStyle a new style; an array gets
// the length in Lengths (or the empty slots in Slots), else 64 blank elements for arrays of engine objects (enough for
// every index the code uses) and none for the others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Object = UnityEngine.Object;

static class Inspector
{
    public static readonly Dictionary<string, int> Lengths = new Dictionary<string, int> {
        { "SoundFXController.soundfx", (int)SoundFXController.fx.SFX_GARBAGE + 1 }, { "TentControl.allCharacters", 4 },
        { "HouseControl.windows", 5 }, { "HouseControl.extras", 5 }
    };

    /// <summary>Arrays whose elements the code fills itself (pools and caches): that many empty slots.</summary>
    public static readonly Dictionary<string, int> Slots = new Dictionary<string, int> {
        { "FarmingControl.vegObjects", 1024 }, { "PlayerBehaviourScript.furnitureIcons", 256 },
        { "TownFeatureUI.wallpaperTextures", 256 }, { "TownFeatureUI.flooringTextures", 256 },
        { "TownFeatureUI.maleTextures", 256 }, { "TownFeatureUI.femaleTextures", 256 },
        { "TownFeatureUI.furnitureItems", 256 }, { "TownFeatureUI.furnitureIcons", 256 },
        { "TownFeatureUI.maleClothesIcons", 256 }, { "TownFeatureUI.femaleClothesIcons", 256 }
    };

    /// <summary>Objects the scene holds hidden until the code shows them: the holiday decorations, a house's sale sign.</summary>
    public static readonly HashSet<string> Hidden = new HashSet<string> {
        "HolidayControl.halloweenPumpkins", "HolidayControl.christmasLights", "HouseControl.christmasLights",
        "HouseControl.halloween", "HouseControl.forSaleSign", "CharacterGeneration.faceMask"
    };

    /// <summary>Gives a component the inspector made what it carries in the scene (e.g. a character's model).</summary>
    public static Action<Component> Outfit;

    static readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();
    static readonly Queue<Component> toWire = new Queue<Component>();
    static readonly HashSet<Component> made = new HashSet<Component>();
    static readonly Texture2D blank = new Texture2D(64, 64) { name = "blank" };

    /// <summary>A script that the scene holds once: fields of its type point at it.</summary>
    public static T Single<T>(T script) where T : Component
    {
        singletons[script.GetType()] = script;
        return script;
    }

    public static void Clear()
    {
        singletons.Clear();
        toWire.Clear();
        made.Clear();
    }

    /// <summary>Fills every unset serialized field of every game script in the scene (and in the given prefabs).</summary>
    public static void WireAll(IEnumerable<GameObject> prefabs)
    {
        foreach (GameObject prefab in prefabs)
            foreach (Component c in prefab.GetComponentsInChildren<MonoBehaviour>(true))
                toWire.Enqueue(c);
        var done = new HashSet<Component>();
        for (;;)
        {
            foreach (Component c in (Component[])Object.FindObjectsOfType(typeof(MonoBehaviour)))
                if (!done.Contains(c))
                    toWire.Enqueue(c);
            if (toWire.Count == 0)
                return;
            while (toWire.Count > 0)
            {
                Component c = toWire.Dequeue();
                if (done.Add(c) && IsGameScript(c.GetType()))
                    Wire(c);
            }
        }
    }

    static HashSet<string> assigned;

    /// <summary>The fields that the game's code stores into outside constructors, read off its IL.</summary>
    static HashSet<string> AssignedInCode()
    {
        var opcodes = new Dictionary<short, OpCode>();
        foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            var op = (OpCode)f.GetValue(null);
            opcodes[op.Value] = op;
        }
        var fields = new HashSet<string>();
        foreach (Type type in typeof(PlayerBehaviourScript).Assembly.GetTypes())
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            byte[] il = method.GetMethodBody()?.GetILAsByteArray();
            for (int i = 0; il != null && i < il.Length;)
            {
                short value = il[i++];
                if (value == 0xFE)
                    value = (short)(0xFE00 | il[i++]);
                OpCode op = opcodes[value];
                if (op == OpCodes.Stfld || op == OpCodes.Stsfld)
                    fields.Add(Key(method.Module.ResolveField(BitConverter.ToInt32(il, i), type.GetGenericArguments(), null)));
                i += op.OperandType == OperandType.InlineNone ? 0
                    : op.OperandType == OperandType.ShortInlineBrTarget || op.OperandType == OperandType.ShortInlineI || op.OperandType == OperandType.ShortInlineVar ? 1
                    : op.OperandType == OperandType.InlineVar ? 2
                    : op.OperandType == OperandType.InlineI8 || op.OperandType == OperandType.InlineR ? 8
                    : op.OperandType == OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, i) : 4;
            }
        }
        return fields;
    }

    static string Key(FieldInfo field)
    {
        return field.DeclaringType.Name + "." + field.Name;
    }

    static bool IsGameScript(Type type)
    {
        return type.Assembly == typeof(PlayerBehaviourScript).Assembly;
    }

    static void Wire(Component script)
    {
        for (Type type = script.GetType(); type != null && IsGameScript(type); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false);
                if (!serialized)
                    continue;
                object value = field.GetValue(script);
                if (value is Object unityObject ? unityObject != null : value != null)
                    continue;
                Component single;
                if (singletons.TryGetValue(field.FieldType, out single))
                {
                    field.SetValue(script, single);
                    continue;
                }
                if (made.Contains(script) && IsGameScript(field.FieldType))
                    continue;
                object filled;
                if (!(assigned ??= AssignedInCode()).Contains(Key(field)))
                    filled = Make(field.FieldType, Key(field), field.Name, script.transform);
                else if (field.FieldType.IsArray)
                    filled = Array.CreateInstance(field.FieldType.GetElementType(), new int[field.FieldType.GetArrayRank()]);
                else
                    continue;
                if (filled != null)
                    field.SetValue(script, filled);
            }
        }
    }

    /// <summary>Missing art: a blank model of two parts, each with a renderer of four material slots, and animations.</summary>
    public static GameObject BlankModel(GameObject go)
    {
        var part = new GameObject(go.name + " Part");
        part.transform.SetParent(go.transform, false);
        foreach (GameObject g in new[] { go, part })
        {
            MeshRenderer renderer = g.AddComponent<MeshRenderer>();
            renderer.materials = Enumerable.Range(0, 4).Select(i => new Material(renderer.sharedMaterial)).ToArray();
        }
        go.AddComponent<Animation>();
        return go;
    }

    static object Make(Type type, string key, string name, Transform parent)
    {
        if (type == typeof(string))
            return "";
        if (type == typeof(GUIStyle))
            return new GUIStyle();
        int slots;
        if (type.IsArray && key != null && Slots.TryGetValue(key, out slots))
            return Array.CreateInstance(type.GetElementType(), slots);
        if (type.IsArray)
        {
            Type element = type.GetElementType();
            bool objects = typeof(Object).IsAssignableFrom(element);
            int length;
            if (!Lengths.TryGetValue(key, out length))
                length = objects && !IsGameScript(element) ? 64 : 0;
            if (type.GetArrayRank() > 1)
                return Array.CreateInstance(element, length, length);
            Array array = Array.CreateInstance(element, length);
            if (objects)
                for (int i = 0; i < length; i++)
                    array.SetValue(Make(element, null, name + " " + i, parent), i);
            return array;
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            var placeholder = new GameObject(name);
            placeholder.transform.SetParent(parent, false);
            placeholder.SetActive(key == null || !Hidden.Contains(key));
            if (type == typeof(GameObject))
                return BlankModel(placeholder);
            if (type == typeof(Transform))
                return placeholder.transform;
            Component component = placeholder.AddComponent(type);
            made.Add(component);
            if (Outfit != null)
                Outfit(component);
            toWire.Enqueue(component);
            return component;
        }
        if (type.IsAssignableFrom(typeof(Texture2D)))
            return blank;
        if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        return null;
    }
}
