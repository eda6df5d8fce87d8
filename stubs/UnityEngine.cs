// A plain stand-in for the Unity engine, not Unity: what src/ calls, and Engine.Frame for a host.
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public enum Space { World }
public enum QueryTriggerInteraction { Ignore }
public enum KeyCode { A, D, E, Q, R, S, W, LeftArrow, RightArrow, UpArrow, DownArrow }

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a) => -1 * a;
    public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(Vector3 a, float d) => d * a;

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public static class Mathf
{
    public static float Round(float f) => MathF.Round(f);
}

public struct LayerMask
{
    private int _mask;

    public static implicit operator int(LayerMask mask) => mask._mask;
    public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };

    // Terrain is the game's own user layer 8
    public static int NameToLayer(string layerName) => layerName == "Terrain" ? 8 : -1;
}

public class Object
{
    // The object leaves at the end of the frame where t seconds have passed
    public static void Destroy(Object obj, float t) => ((GameObject)obj)._dueFrame = Engine._frame + (int)Math.Ceiling((decimal)t * 50);

    public static T[] FindObjectsOfType<T>() => GameObject._scene.SelectMany(g => g._components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> _scene = new();
    internal readonly List<Component> _components = new();
    internal int _dueFrame = int.MaxValue;
    public string name, tag = "Untagged";
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        _scene.Add(this);
    }

    public Transform transform => (Transform)_components[0];

    public T AddComponent<T>() where T : Component, new()
    {
        _components.Add(new T { gameObject = this });
        return (T)_components[^1];
    }

    public static GameObject Find(string name) => _scene.FirstOrDefault(g => g.name == name);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string name => gameObject.name;

    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

    // The object itself and all under it
    public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.GetComponents<T>()).ToArray();

    internal T[] GetComponents<T>() => gameObject._components.OfType<T>().ToArray();
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 position { get; set; }
    private float _yaw;

    public Vector3 forward => new Vector3(MathF.Sin(_yaw), 0, MathF.Cos(_yaw));
    public Vector3 right => new Vector3(forward.z, 0, -forward.x);

    // Clockwise seen from above, about the object's position, carrying all under it
    public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
    {
        var (angle, pivot) = (yAngle * MathF.PI / 180, position);
        var (sin, cos) = MathF.SinCos(angle);
        foreach (var t in Tree())
        {
            var o = t.position + -pivot;
            t.position = pivot + new Vector3(o.x * cos + o.z * sin, o.y, o.z * cos - o.x * sin);
            t._yaw += angle;
        }
    }

    internal Transform[] Tree() => GameObject._scene.Where(g => g.transform.parent == this).SelectMany(g => g.transform.Tree()).Prepend(this).ToArray();
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool freezeRotation;
}

// A unit box centred on its object; no collision response
public class Collider : Component
{
    public bool isTrigger;

    // The point's largest distance from the centre on an axis: within 0.5 is in the box
    internal float Reach(Vector3 point)
    {
        var d = point + -transform.position;
        return Math.Max(Math.Abs(d.x), Math.Max(Math.Abs(d.y), Math.Abs(d.z)));
    }
}

public class MonoBehaviour : Component
{
    public static void print(object message) => Console.WriteLine(message);
}

public static class Physics
{
    // For the level rays cast here, along an axis and shorter than a box: one meets a box that it
    // ends in or on and does not start in
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        return Object.FindObjectsOfType<Collider>().Any(box => (layerMask & 1 << box.gameObject.layer) != 0 && !box.isTrigger
            && box.Reach(origin + direction * maxDistance) <= 0.5f && box.Reach(origin) >= 0.5f);
    }
}

public static class Input
{
    internal static KeyCode[] _held = { }, _last = { };

    public static bool anyKey => _held.Length > 0;

    public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_last.Contains(key);

    public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
        ? Held(KeyCode.D, KeyCode.RightArrow) - Held(KeyCode.A, KeyCode.LeftArrow)
        : Held(KeyCode.W, KeyCode.UpArrow) - Held(KeyCode.S, KeyCode.DownArrow);

    private static int Held(KeyCode key, KeyCode arrow) => _held.Contains(key) || _held.Contains(arrow) ? 1 : 0;
}

public static class Application
{
    public static event Action quitting;

    public static void Quit() => quitting?.Invoke();
}

// For a host: a frame of 0.02 s with these keys held, in Unity's order
public static class Engine
{
    internal static int _frame;
    private static List<(Collider a, Collider b)> _touching = new();
    private static readonly HashSet<MonoBehaviour> _started = new();

    public static void Frame(params KeyCode[] held)
    {
        (Input._last, Input._held) = (Input._held, held);
        var scripts = Object.FindObjectsOfType<MonoBehaviour>();
        Send(scripts.Where(_started.Add), "Start");
        Send(scripts, "FixedUpdate");
        Array.ForEach(Object.FindObjectsOfType<Rigidbody>(), body => body.transform.position += body.velocity * 0.02f);
        // A box with a Rigidbody and one it overlaps, either a trigger
        var boxes = Object.FindObjectsOfType<Collider>();
        var touching = (from a in boxes from b in boxes
            where a != b && (a.isTrigger || b.isTrigger) && a.GetComponent<Rigidbody>() != null && a.Reach(b.transform.position) < 1
            select (a, b)).ToList();
        foreach (var (a, b, message) in _touching.Except(touching).Select(p => (p.a, p.b, "OnTriggerExit"))
            .Concat(touching.Except(_touching).Select(p => (p.a, p.b, "OnTriggerEnter"))).ToList())
        {
            Send(a.GetComponents<MonoBehaviour>(), message, b);
        }
        _touching = touching;
        Send(scripts, "Update");
        _frame++;
        GameObject._scene.RemoveAll(g => g._dueFrame <= _frame);
        SceneManager.Load();
    }

    // By name, private or not, as Unity sends messages
    private static void Send(IEnumerable<MonoBehaviour> scripts, string message, params object[] args)
    {
        foreach (var script in scripts)
        {
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
        }
    }
}
