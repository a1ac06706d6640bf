// Stand-in for the Unity engine, its UI and TextMeshPro: the members that are called, and a frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<Transform> roots = new();
        internal static List<(GameObject obj, float time)> destroys = new();
        internal static float time;
        private static float fixedTime;
        private static HashSet<(Collider, Collider)> touching = new();

        public static List<Component> Components() => Active(roots).SelectMany(transform => transform.gameObject.components).ToList();

        private static IEnumerable<Transform> Active(IEnumerable<Transform> transforms) => transforms.Where(transform => transform.gameObject.activeSelf).SelectMany(transform => Active(transform.children).Prepend(transform));

        private static void Send(IEnumerable<Component> components, string message, params object[] args)
        {
            foreach (Component component in components)
                component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, args);
        }

        private static void Send(string message)
        {
            // Awake and Start run together just before the first message after a component
            // appears. Unity runs Awake as soon as the component is created.
            List<Component> fresh = Components().Where(component => !component.started).ToList();
            fresh.ForEach(component => component.started = true);
            Send(fresh, "Awake");
            Send(fresh, "Start");
            Send(Components(), message);
        }

        public static void Frame(float seconds)
        {
            for (fixedTime += seconds * Time.timeScale; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Send("FixedUpdate");
                Triggers();
            }

            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            Send("Update");

            foreach (var due in destroys.Where(due => due.time <= time))
                (due.obj.transform.parent?.children ?? roots).Remove(due.obj.transform);
            destroys.RemoveAll(due => due.time <= time);
            Input.keys.Clear();
            Input.mouseX = Input.mouseY = 0;
        }

        private static void Triggers()
        {
            List<Collider> colliders = Components().OfType<Collider>().ToList();
            // Triggers here are spheres that overlap by centre distance, with no Rigidbody needed
            // and no OnTriggerExit or OnTriggerStay, unlike Unity.
            HashSet<(Collider, Collider)> now = colliders.Where(collider => collider.isTrigger).SelectMany(trigger => colliders.Where(other => other != trigger && Physics.Distance(trigger.transform.position, other.transform.position) < trigger.radius + other.radius).Select(other => (trigger, other))).ToHashSet();
            foreach (var (trigger, other) in now.Except(touching))
            {
                Send(trigger.gameObject.components, "OnTriggerEnter", other);
                Send(other.gameObject.components, "OnTriggerEnter", trigger);
            }
            touching = now;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, LayerMask layerMask)
        {
            hit = new RaycastHit();
            direction = direction * (1 / Distance(direction, Vector3.zero));
            foreach (Collider collider in Engine.Components().OfType<Collider>().Where(collider => (layerMask.value >> collider.gameObject.layer & 1) == 1))
            {
                Vector3 toCenter = collider.transform.position - origin;
                float along = Dot(toCenter, direction);
                float inside = collider.radius * collider.radius - (Dot(toCenter, toCenter) - along * along);
                float distance = along - MathF.Sqrt(inside);
                if (inside >= 0 && distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit.collider = collider;
                }
            }
            return hit.collider != null;
        }

        private static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        internal static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt(Dot(a - b, a - b));
    }

    public class SerializeField : Attribute
    {
    }

    public class CreateAssetMenu : Attribute
    {
        public string fileName, menuName;
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = original.Copy(parent);
            (copy.transform.position, copy.transform.rotation) = (position, rotation);
            return copy;
        }

        public static void Destroy(GameObject obj, float seconds = 0) => Engine.destroys.Add((obj, Engine.time + seconds));
    }

    public class ScriptableObject : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class GameObject : Object
    {
        public string tag;
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(transform);
        }

        /// <summary>
        /// This only sets the flag, while Unity also sends OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.transform.parent = parent;
            (copy.transform.localPosition, copy.transform.localEulerAngles) = (transform.localPosition, transform.localEulerAngles);
            // Components are shallow copies, so their references still point into the original.
            // Unity's Instantiate remaps references inside the copied hierarchy.
            copy.components.AddRange(components.Skip(1).Select(component => component.CopyTo(copy)));
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal Component CopyTo(GameObject copy)
        {
            Component clone = (Component)MemberwiseClone();
            (clone.gameObject, clone.started) = (copy, false);
            return clone;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        public List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                (parentTransform?.children ?? Engine.roots).Remove(this);
                parentTransform = value;
                (parentTransform?.children ?? Engine.roots).Add(this);
            }
        }

        public Vector3 position
        {
            // Parent rotation and scale are ignored and local offsets are simply added, unlike in
            // Unity.
            get => (parentTransform?.position ?? Vector3.zero) + localPosition;
            set => localPosition = value - (parentTransform?.position ?? Vector3.zero);
        }

        public Quaternion rotation
        {
            // Rotations combine by adding Euler angles, whereas Unity multiplies quaternions.
            get => new Quaternion { eulerAngles = (parentTransform?.rotation.eulerAngles ?? Vector3.zero) + localEulerAngles };
            set => localEulerAngles = value.eulerAngles - (parentTransform?.rotation.eulerAngles ?? Vector3.zero);
        }

        public Vector3 forward
        {
            get
            {
                Vector3 angles = rotation.eulerAngles * (MathF.PI / 180);
                return new Vector3(MathF.Sin(angles.y) * MathF.Cos(angles.x), -MathF.Sin(angles.x), MathF.Cos(angles.y) * MathF.Cos(angles.x));
            }
        }

        public void Rotate(float x, float y, float z) => localEulerAngles += new Vector3(x, y, z);

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
                found = found.children.Find(child => child.gameObject.name == name);
            return found;
        }
    }

    public class Animator : Component
    {
        private Dictionary<string, bool> parameters;

        public void SetBool(string name, bool value) => (parameters ??= new Dictionary<string, bool>())[name] = value;

        public bool GetBool(string name) => parameters?.GetValueOrDefault(name) ?? false;
    }

    public class Collider : Component
    {
        public float radius;
        public bool isTrigger;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;
    }

    public struct LayerMask
    {
        public int value;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public enum KeyCode
    {
        Escape, E, Q, W, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Minus, Plus, Space
    }

    public static class Input
    {
        public static HashSet<KeyCode> keys = new();
        public static float mouseX, mouseY;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        /// <summary>
        /// Any axis name other than Mouse X reads mouseY. Unity only knows the axes set up in its
        /// input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : mouseY;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Cursor
    {
        /// <summary>
        /// The cursor starts hidden in this stub, whereas Unity's cursor starts visible.
        /// </summary>
        public static bool visible;
    }

    public static class Application
    {
        public static bool quitCalled;

        public static void Quit() => quitCalled = true;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>
        /// This is a plain field with no clamping to a range and no change event, unlike Unity's
        /// Slider.
        /// </summary>
        public float value;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public void SetText(string sourceText) => text = sourceText;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Action builder;

        public static Scene GetActiveScene() => new Scene();

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.roots.Clear();
            // The scene loads at once and the index is ignored. Unity finishes a LoadScene in the
            // next frame.
            builder();
        }
    }
}
