// Stand-in for the Unity engine, written for the fruit market's scripts: only the members that they and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<MonoBehaviour> behaviours = new();
    internal static List<(MonoBehaviour owner, IEnumerator routine, double wakeAt)> routines = new();
    internal static double time;

    // Not Unity's: plays one frame of the given length.
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        time += deltaTime;
        var waiting = routines.ToArray();
        foreach (var b in behaviours.ToArray())
            if (!b.started && b.gameObject.Live)
            {
                b.started = true;
                Call(b, "Start");
            }
        foreach (var b in behaviours.ToArray())
            if (b.started && b.gameObject.Live)
                Call(b, "Update");
        foreach (var r in waiting)
            if (r.wakeAt <= time)
            {
                routines.Remove(r);
                if (r.owner.gameObject.Live)
                    Step(r.owner, r.routine);
            }
        foreach (var g in objects.ToArray())
            if (g.destroyAt <= time)
                Remove(g);
    }

    internal static void Step(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }

    internal static void Call(MonoBehaviour b, string method) =>
        b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

    static void Remove(GameObject g)
    {
        // The object stays in its parent's children list in this stub, so childCount and GetChild
        // still count it; Unity drops a destroyed child from its parent.
        g.destroyed = true;
        objects.Remove(g);
        behaviours.RemoveAll(b => b.gameObject == g);
        foreach (var child in g.transform.children)
            Remove(child.gameObject);
    }
}

public class Object
{
    public string name;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        var root = Copy(original as GameObject ?? (original as Component).gameObject, map);
        foreach (var (from, to) in map.Where(p => p.Key is MonoBehaviour).ToArray())
            foreach (var field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (field.DeclaringType.Assembly != typeof(Object).Assembly)
                {
                    var value = field.GetValue(from);
                    field.SetValue(to, value is Object o && map.ContainsKey(o) ? map[o] : value);
                }
        root.name += "(Clone)";
        root.transform.position = position;
        root.transform.rotation = rotation;
        var copies = map.Values.OfType<MonoBehaviour>().ToArray();
        Engine.behaviours.AddRange(copies);
        foreach (var b in copies)
            if (b.gameObject.Live)
                Engine.Call(b, "Awake");
        return (T)map[original];
    }

    static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.position = original.transform.position;
        copy.transform.rotation = original.transform.rotation;
        map[original] = copy;
        map[original.transform] = copy.transform;
        foreach (var component in original.components.Skip(1))
        {
            var c = (Component)Activator.CreateInstance(component.GetType());
            c.gameObject = copy;
            copy.components.Add(c);
            map[component] = c;
        }
        foreach (var child in original.transform.children)
            Copy(child.gameObject, map).transform.SetParent(copy.transform);
        return copy;
    }

    public static void Destroy(Object obj, float t = 0f)
    {
        // A component passed in throws an invalid cast in this stub, while Unity's Destroy removes
        // just that component.
        var g = (GameObject)obj;
        g.destroyAt = Math.Min(g.destroyAt, Engine.time + t);
    }

    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.objects.Where(g => g.Live).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new();
    internal bool destroyed;
    internal double destroyAt = double.MaxValue;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.objects.Add(this);
    }

    public bool activeSelf { get; private set; } = true;

    internal bool Live => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.Live);

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b)
        {
            Engine.behaviours.Add(b);
            // A behaviour added while its object is not live never gets Awake in this stub, even
            // after activation; Unity calls Awake on first activation.
            if (Live)
                Engine.Call(b, "Awake");
        }
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.Live);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
}

public class Animator : Component
{
    public bool enabled = true;
    Dictionary<string, bool> bools = new();

    public void SetBool(string name, bool value) => bools[name] = value;

    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

public class WaitForSeconds
{
    public float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public enum Space { World }

public class Transform : Component
{
    internal Transform parent;
    internal List<Transform> children = new();
    Vector3 place;
    /// <summary>
    /// Setting rotation here moves no child, unlike Unity, where children turn with their parent.
    /// </summary>
    public Quaternion rotation = Quaternion.identity;

    public Vector3 position
    {
        get => place;
        set
        {
            var delta = value - place;
            place = value;
            foreach (var child in children)
                child.position = child.position + delta;
        }
    }

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    public void Translate(Vector3 translation, Space relativeTo) => position = position + translation;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : default;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;

    public static Quaternion identity => new() { w = 1 };

    // Yaw about y towards the forward vector, then pitch about x.
    public static Quaternion LookRotation(Vector3 forward)
    {
        var f = forward.normalized;
        if (f.magnitude == 0)
            return identity;
        float yaw = MathF.Atan2(f.x, f.z) / 2, pitch = -MathF.Asin(f.y) / 2;
        return new() { x = MathF.Cos(yaw) * MathF.Sin(pitch), y = MathF.Sin(yaw) * MathF.Cos(pitch), z = -MathF.Sin(yaw) * MathF.Sin(pitch), w = MathF.Cos(yaw) * MathF.Cos(pitch) };
    }
}

public static class Time
{
    public static float deltaTime;
}

public static class Random
{
    static System.Random random = new();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static event Action quitting;

    /// <summary>
    /// Only raises quitting in this stub; Unity's Quit also shuts a built player down.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}
