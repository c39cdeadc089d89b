// Stand-in for the engine's scene objects and player loop, not the engine: only what the scripts
// call and what the engine does for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    // A destroyed object compares equal to null, as the engine's objects do.
    static bool Gone(Object o) => o is null || ((o as Component)?.gameObject ?? (GameObject)o).gone;
    public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) == Gone(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Clones the object's components, not its children, under the parent.
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var clone = new GameObject(original.name);
        clone.transform.parent = parent;
        foreach (Component c in original.components.Where(c => c is not Transform))
        {
            var copy = (Component)c.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        return clone;
    }

    // The object leaves the scene at the end of the step.
    public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new();
    internal bool gone;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeSelf = true;
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    // World values go through the parent, so a child keeps its local offset.
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }
    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Transform Find(string name) => Engine.objects.Find(o => o.transform.parent == this && o.name == name)?.transform;
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 up => rotation * new Vector3(0, 1, 0);
    public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

    // Degrees 0 to 360, read back from the axes for the z, x, y turn order.
    public Vector3 eulerAngles
    {
        get
        {
            Vector3 f = forward;
            return new(Degrees(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(right.y, up.y)));
        }
    }
    static float Degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion turn = Quaternion.AngleAxis(angle, axis);
        position = point + turn * (position - point);
        rotation = turn * rotation;
    }
}

// The player loop: the host calls Step once a frame of one fixed step.
public static class Engine
{
    // The scene: clearing it loads an empty one.
    public static List<GameObject> objects = new();
    internal static List<GameObject> doomed = new();
    static HashSet<MonoBehaviour> awoken = new(), started = new();

    internal static T[] Active<T>() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();

    public static void Step()
    {
        MonoBehaviour[] scripts = Active<MonoBehaviour>();
        // Each script wakes once and starts once, every Awake before any Start.
        Send(scripts.Where(awoken.Add), "Awake");
        Send(scripts.Where(started.Add), "Start");
        Send(scripts, "FixedUpdate");
        Physics.Simulate();
        Send(Active<MonoBehaviour>(), "Update");
        Input.EndFrame();
        foreach (GameObject o in doomed)
        {
            o.gone = true;
            o.transform = null;
            objects.Remove(o);
        }
        doomed.Clear();
    }

    // Messages are private methods, called by name; a script's exception is printed and the loop goes on.
    internal static void Send(IEnumerable<MonoBehaviour> scripts, string message, params object[] args)
    {
        foreach (MonoBehaviour s in scripts)
        {
            try
            {
                s.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(s, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"{s.GetType().Name}.{message}: {e.InnerException.Message}");
            }
        }
    }
}

// One frame is one fixed step, so the scripts count 50 steps a second.
public static class Time
{
    public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
}

public enum KeyCode { LeftShift, LeftControl, Q, E, Space, F, Mouse0 }

public static class Input
{
    static HashSet<KeyCode> held = new(), released = new();
    static Dictionary<string, float> axes = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);
    // True on the one frame after the key is released.
    public static bool GetKeyUp(KeyCode key) => released.Contains(key);
    public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
    public static float GetAxis(string name) => axes.GetValueOrDefault(name);

    // For the host: what the player holds.
    public static void Hold(KeyCode key) => held.Add(key);
    public static void SetAxis(string name, float value) => axes[name] = value;
    public static void ReleaseAll()
    {
        released.UnionWith(held);
        held.Clear();
        axes.Clear();
    }

    internal static void EndFrame() => released.Clear();
}

public static class Application
{
    // The host ends once this is set.
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

public class SerializeField : Attribute
{
}
