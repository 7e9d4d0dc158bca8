//stand-in for the Unity engine
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => default;
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 toTarget = target - current;
        float distance = toTarget.magnitude;
        return distance == 0 || distance <= maxDistanceDelta ? target : current + toTarget / distance * maxDistanceDelta;
    }
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    static Quaternion AngleAxis(float degrees, Vector3 axis)
    {
        float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
        return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
    }
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }
    //keeps the world's up
    public static Quaternion LookRotation(Vector3 forward, Vector3 up) => Euler(-MathF.Asin(forward.normalized.y) * 180 / MathF.PI, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public override string ToString() => $"RGBA({r:F1}, {g:F1}, {b:F1}, {a:F1})";
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    public static float MoveTowards(float current, float target, float maxDelta) => MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
}

public static class Time
{
    public static float deltaTime;
}

public static class Random
{
    static System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
    /// <summary>
    /// Max is excluded here; Unity's float Random.Range can also return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class HideInInspector : Attribute { }

public class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
    public int order;
}

public class Object
{
    /// <summary>
    /// Only the root's components are copied, shallowly, and the copy is always activated. Unity
    /// clones the whole hierarchy with its serialized fields and keeps the original's active state.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject copy = new GameObject(original.name) { activeSelf = false };
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copy.components.AddRange(original.components.Skip(1).Select(c => c.CopyTo(copy)));
        copy.SetActive(true);
        return copy;
    }
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = Instantiate(original, null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
    /// <summary>
    /// The object and its children leave the frame loop and raycasts at once; Unity delays
    /// destruction until after the current Update loop.
    /// </summary>
    public static void Destroy(GameObject target)
    {
        target.transform.parent?.children.Remove(target.transform);
        foreach (Transform t in target.transform.GetComponentsInChildren<Transform>())
            GameObject.all.Remove(t.gameObject);
    }
}

public class GameObject : Object
{
    public static List<GameObject> all = new List<GameObject>();
    public string name;
    public bool activeSelf = true;
    public List<Component> components = new List<Component>();
    public Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour && activeSelf)
            behaviour.Awaken();
        return component;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public void SetActive(bool value)
    {
        activeSelf = value;
        if (value)
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
                behaviour.Awaken();
    }
    /// <summary>
    /// A missing receiver is skipped silently, and inactive objects still receive the message;
    /// Unity's SendMessage reports an error by default and skips inactive objects.
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, Engine.anyMethod);
            method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string name => gameObject.name;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    /// <summary>
    /// Inactive children are searched too; Unity's default skips them.
    /// </summary>
    public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    internal Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }
    public Transform root => parent == null ? this : parent.root;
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
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal void Call(string methodName) => GetType().GetMethod(methodName, Engine.anyMethod, Type.EmptyTypes)?.Invoke(this, null);
    internal bool awoken, started;
    internal void Awaken()
    {
        if (!awoken)
            Call("Awake");
        awoken = true;
    }
    public void Invoke(string methodName, float time) => StartCoroutine(Delayed(methodName, time));
    IEnumerator Delayed(string methodName, float time)
    {
        yield return new WaitForSeconds(time);
        Call(methodName);
    }
    public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.anyMethod).Invoke(this, null));
    public void StartCoroutine(IEnumerator steps)
    {
        if (steps.MoveNext())
            Engine.routines.Add((this, steps));
    }
}

public class WaitForSeconds
{
    public float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

//the frame loop
public static class Engine
{
    internal const BindingFlags anyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static List<(MonoBehaviour owner, IEnumerator steps)> routines = new List<(MonoBehaviour, IEnumerator)>();

    public static void Reset()
    {
        GameObject.all.Clear();
        routines.Clear();
    }
    public static void Run(float seconds)
    {
        // Time advances in fixed 1/60 s frames, unlike Unity's measured frame time: 0.5 s runs 30
        // frames, 1/60 s one frame, and anything under 1/120 s none.
        for (int i = 0; i < MathF.Round(seconds * 60); i++)
            Frame(1 / 60f);
    }
    static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        MonoBehaviour[] behaviours = GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Call("Start");
        }
        foreach (MonoBehaviour behaviour in behaviours)
            behaviour.Call("Update");
        //coroutines go on once a WaitForSeconds runs out
        foreach (var routine in routines.ToArray())
            if (!(routine.steps.Current is WaitForSeconds w && (w.seconds -= deltaTime) > 0) && !(GameObject.all.Contains(routine.owner.gameObject) && routine.steps.MoveNext()))
                routines.Remove(routine);
    }
}

public class Camera : Behaviour
{
    public float fieldOfView;
}

public class AudioListener : Behaviour { }

public class Animator : Behaviour
{
    Dictionary<string, float> floats = new Dictionary<string, float>();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public class AudioSource : Behaviour
{
    public bool isPlaying;
    public float pitch = 1;
    /// <summary>
    /// Play only flags the source and prints its name to the console; unlike Unity, no audio is
    /// produced.
    /// </summary>
    public void Play()
    {
        isPlaying = true;
        Console.WriteLine("sound: " + name);
    }
    public void Pause() => isPlaying = false;
}

public enum ParticleSystemStopBehavior
{
    StopEmittingAndClear
}

public class ParticleSystem : Component
{
    public bool isPlaying;
    /// <summary>
    /// Play here flags and prints the name instead of emitting particles.
    /// </summary>
    public void Play()
    {
        isPlaying = true;
        Console.WriteLine("effect: " + name);
    }
    public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
}

public class Mesh : Object { }

public class SkinnedMeshRenderer : Component
{
    public Mesh sharedMesh;
}

public class Rigidbody : Component
{
    public bool isKinematic;
}

public class Collider : Behaviour { }

public class BoxCollider : Collider
{
    public Vector3 size = new Vector3(1, 1, 1);
}

public class CharacterController : Collider
{
    public Vector3 velocity;
    public bool isGrounded;

    //the ground is at y = 0
    public void Move(Vector3 motion)
    {
        // No collider blocks the motion here, whereas Unity's CharacterController collides with
        // the scene.
        Vector3 start = transform.position, end = start + motion;
        isGrounded = end.y <= 0;
        if (isGrounded)
            end.y = 0;
        transform.position = end;
        velocity = (end - start) / Time.deltaTime;
    }
}

public struct RaycastHit
{
    public Vector3 normal;
    public Transform transform;
}

public static class Physics
{
    //boxes stand square to the world
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        direction = direction.normalized;
        // Only enabled BoxColliders on active objects are tested; Unity's Raycast tests every
        // collider type, CharacterController included.
        foreach (BoxCollider box in GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.enabled))
        {
            Vector3 o = origin - box.transform.position, normal = Vector3.zero;
            float near = float.NegativeInfinity, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (-box.size[i] / 2 - o[i]) / direction[i], t2 = (box.size[i] / 2 - o[i]) / direction[i];
                if (MathF.Min(t1, t2) > near)
                {
                    near = MathF.Min(t1, t2);
                    normal = new Vector3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0) * -MathF.Sign(direction[i]);
                }
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            if (near >= 0 && near <= far)
            {
                maxDistance = near;
                hit = new RaycastHit { normal = normal, transform = box.transform };
            }
        }
        return hit.transform != null;
    }
}

public class ScriptableObject : Object
{
    public string name;
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}
