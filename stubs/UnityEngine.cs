// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members that the
// scripts and the example call, and the engine's player loop. Bodies move by their velocity, with
// no gravity and no contact response; a collider is a box around its object's position.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new(0, 0);
    public static Vector2 right => new(1, 0);
    public static Vector2 operator *(Vector2 v, float f) => new(v.x * f, v.y * f);
    public static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 back => new(0, 0, -1);
    public static Vector3 down => new(0, -1, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
    public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

/// <summary>A rotation kept as Euler angles in degrees, turning about z, then x, then y.</summary>
public struct Quaternion
{
    public Vector3 eulerAngles { get; private set; }
    public static Quaternion identity => new();
    public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new(x, y, z) };

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Turn(ref v.x, ref v.y, q.eulerAngles.z);
        Turn(ref v.y, ref v.z, q.eulerAngles.x);
        Turn(ref v.z, ref v.x, q.eulerAngles.y);
        return v;
    }

    static void Turn(ref float a, ref float b, float degrees)
    {
        float c = MathF.Cos(degrees * MathF.PI / 180), s = MathF.Sin(degrees * MathF.PI / 180);
        (a, b) = (a * c - b * s, a * s + b * c);
    }
}

public struct Bounds { public Vector3 size; }

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public static class Random
{
    static readonly System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time
{
    /// <summary>
    /// A fixed 0.02 s for every frame here, where Unity's deltaTime is the measured time of the
    /// last frame.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public enum KeyCode { Space }

public static class Input
{
    internal static readonly Dictionary<string, float> axes = new();
    internal static readonly HashSet<KeyCode> down = new(), up = new();
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    /// <summary>Stand-in only: the axis keeps the value until it is set again.</summary>
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    /// <summary>Stand-in only: the key goes down, or up, in the next frame.</summary>
    public static void SetKey(KeyCode key, bool isDown) => (isDown ? down : up).Add(key);
}

public class Object
{
    public string name;
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = new(original.name + "(Clone)");
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
    /// <summary>
    /// Removes the object from the scene at once, where Unity destroys it at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj) => GameObject.scene.Remove(obj as GameObject);
}

public class GameObject : Object
{
    internal static readonly List<GameObject> scene = new();
    internal readonly List<Component> components = new();
    public readonly Transform transform;
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        transform = Attach(new Transform());
        scene.Add(this);
    }

    /// <summary>
    /// Only sets the flag here: no OnEnable or OnDisable is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    /// <summary>Adds the component and calls its Awake.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = Attach(new T());
        // Awake is sent at once, even on an inactive object, and OnEnable never follows. Unity
        // delays Awake until the object is active and then calls OnEnable.
        PlayerLoop.Send(component, "Awake");
        return component;
    }

    T Attach<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public Renderer renderer => GetComponent<Renderer>();
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() where T : Component => InChildren<T>(transform).ToArray();

    static IEnumerable<T> InChildren<T>(Transform t) where T : Component => !t.gameObject.activeSelf ? new T[0] :
        t.gameObject.components.OfType<T>().Concat(t.children.SelectMany(InChildren<T>));
}

/// <summary>The position adds up along the parents; rotation and scale are the object's own.</summary>
public class Transform : Component
{
    private Transform _parent;
    internal readonly List<Transform> children = new();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion rotation;
    public Vector3 eulerAngles => rotation.eulerAngles;

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent == null ? value : value - _parent.position;
    }

    public Transform parent
    {
        get => _parent;
        set { _parent?.children.Remove(this); (_parent = value)?.children.Add(this); }
    }

    public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour { }

public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

/// <summary>
/// aspect is a fixed 16/9 here, where Unity takes it from the screen or target size.
/// </summary>
public class Camera : Behaviour { public float orthographicSize = 5, aspect = 16f / 9; }

public class Renderer : Component
{
    public bool enabled = true;
    public virtual Bounds bounds => new();
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    /// <summary>
    /// Gives the sprite's own size with no position, where Unity's renderer bounds are in world
    /// space around the object.
    /// </summary>
    public override Bounds bounds => sprite.bounds;
}

public class Sprite : Object { public Bounds bounds; }

/// <summary>There is no sound device here: Play starts nothing.</summary>
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() { }
}

public class AudioClip : Object { }

public class Rigidbody : Component
{
    public Vector3 velocity, angularVelocity, centerOfMass;
    public float mass = 1, drag, angularDrag, maxAngularVelocity = 7;
    public bool isKinematic, freezeRotation;

    /// <summary>A torque over one physics step.</summary>
    public void AddTorque(Vector3 torque) => angularVelocity += torque * (Time.deltaTime / mass);

    /// <summary>A push over one physics step away from the point, lifted by upwardsModifier, weaker further off.</summary>
    public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier)
    {
        Vector3 away = transform.position - position + new Vector3(0, upwardsModifier, 0);
        if (away.magnitude < radius) velocity += away * (force * (1 / away.magnitude - 1 / radius) * Time.deltaTime / mass);
    }
}

public class Collider : Component
{
    public bool enabled = true;
    internal virtual Vector3 extents => Vector3.zero;
    internal Vector3 min => transform.position - extents;
    internal Vector3 max => transform.position + extents;
}

public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;
    internal override Vector3 extents => size * 0.5f;
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;
    internal override Vector3 extents => new(radius, radius, radius);
}

public class Collision { public Vector3 relativeVelocity; }

public struct RaycastHit { public float distance; }

public static class Physics
{
    internal static HashSet<(Collider, Collider)> touching = new();

    static Collider[] Colliders() => PlayerLoop.Live<Collider>().Where(c => c.enabled).ToArray();

    /// <summary>The nearest collider along the ray, past those on layer 2 (Ignore Raycast).</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
    {
        // A collider that contains the origin is hit at distance 0 here, where Unity's raycast
        // does not detect colliders the ray starts inside.
        hit = new RaycastHit { distance = maxDistance };
        bool found = false;
        Vector3 unit = direction * (1 / direction.magnitude);
        foreach (Collider c in Colliders().Where(c => c.gameObject.layer != 2))
        {
            Vector3 min = c.min - origin, max = c.max - origin;
            float near = 0, far = hit.distance;
            for (int i = 0; i < 3; i++)
            {
                if (unit[i] == 0)
                {
                    if (min[i] > 0 || max[i] < 0) far = -1;
                    continue;
                }
                near = Math.Max(near, Math.Min(min[i] / unit[i], max[i] / unit[i]));
                far = Math.Min(far, Math.Max(min[i] / unit[i], max[i] / unit[i]));
            }
            if (near <= far) (hit.distance, found) = (near, true);
        }
        return found;
    }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) => Raycast(start, end - start, out hit, (end - start).magnitude);

    public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
    {
        Vector3 min = c.min, max = c.max;
        Vector3 nearest = new(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
        return (nearest - position).magnitude <= radius;
    }).ToArray();

    /// <summary>
    /// Moves the bodies, then sends OnCollisionEnter to both objects of each pair of colliders, one
    /// with a body, that overlap now and did not in the last step.
    /// </summary>
    internal static void Step()
    {
        foreach (Rigidbody body in PlayerLoop.Live<Rigidbody>().Where(b => !b.isKinematic))
        {
            // Angular velocity is only capped or zeroed here and never turns the transform, unlike
            // Unity, which rotates the body by it.
            body.angularVelocity = body.freezeRotation ? Vector3.zero : Vector3.ClampMagnitude(body.angularVelocity, body.maxAngularVelocity);
            body.transform.position += body.velocity * Time.deltaTime;
        }
        Collider[] all = Colliders();
        HashSet<(Collider, Collider)> now = new();
        for (int i = 0; i < all.Length; i++)
            for (int j = i + 1; j < all.Length; j++)
            {
                Collider a = all[i], b = all[j];
                if ((a.rigidbody ?? b.rigidbody) == null || !Enumerable.Range(0, 3).All(k => a.min[k] < b.max[k] && b.min[k] < a.max[k])) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                Collision collision = new() { relativeVelocity = (a.rigidbody?.velocity ?? default) - (b.rigidbody?.velocity ?? default) };
                foreach (Component c in a.gameObject.components.Concat(b.gameObject.components).ToArray())
                    PlayerLoop.Send(c, "OnCollisionEnter", collision);
            }
        touching = now;
    }
}

/// <summary>Stand-in only: the engine's frames, and an empty scene for a new level.</summary>
public static class PlayerLoop
{
    static readonly HashSet<MonoBehaviour> started = new();

    public static void Clear()
    {
        GameObject.scene.Clear();
        started.Clear();
        Physics.touching.Clear();
        DOVirtual.tweens.Clear();
        Input.axes.Clear();
    }

    /// <summary>
    /// One frame of Time.deltaTime: Start once, FixedUpdate, a physics step, Update, the tweens,
    /// LateUpdate, then the keys that went down or up are cleared.
    /// </summary>
    public static void Frame()
    {
        Call("Start", b => started.Add(b));
        // Runs exactly one FixedUpdate and one physics step per frame, where Unity runs as many
        // fixed steps as the elapsed time needs, possibly none.
        Call("FixedUpdate");
        Physics.Step();
        Call("Update");
        DOVirtual.Advance(Time.deltaTime);
        Call("LateUpdate");
        Input.down.Clear();
        Input.up.Clear();
    }

    internal static T[] Live<T>() => GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    static void Call(string method, Func<MonoBehaviour, bool> when = null)
    {
        foreach (MonoBehaviour b in Live<MonoBehaviour>())
            if (b.enabled && b.gameObject.activeInHierarchy && (when == null || when(b))) Send(b, method);
    }

    /// <summary>Calls the component's method of that name, public or not, where it has one.</summary>
    internal static void Send(Component component, string method, params object[] args) =>
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
}
