// Stand-in for the Unity engine, the host of src/, which is not rebuilt here. It holds only what src/
// and the start call: objects with components, the frame loop that calls the scripts' messages by
// name, Invoke and coroutines on scaled time, one-frame mouse input, PlayerPrefs in memory and scenes
// that the start builds in code. There is no physics, rendering or sound: the start hands positions,
// velocities and contacts in, as physics would, and renderers only hold what the scripts set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Destroys at once, while Unity's Destroy waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                GameObject.all.Remove(gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            if (obj is not null)
            {
                obj.destroyed = true;
            }
        }

        // The particle system of the original is not rebuilt: the copy is a new object at the position.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Also returns components on inactive objects, unlike Unity's FindObjectOfType, which
        /// skips them by default.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.all.SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => (other is null || other is Object) && this == other as Object;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool active = true;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour script)
            {
                Engine.Send(script, "Awake");
                Engine.Send(script, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.Later(this, time, () => Engine.Send(this, methodName));

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.Later(this, (routine.Current as WaitForSeconds)?.seconds ?? 0, () => StartCoroutine(routine));
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Runs the frames: Start before a script's first Update, then every Update, then what is due of
    // Invoke and coroutines. The start calls it; scripts never do.
    internal static class Engine
    {
        private static List<(MonoBehaviour owner, float at, Action run)> timers = new List<(MonoBehaviour, float, Action)>();

        internal static void Later(MonoBehaviour owner, float delay, Action run) => timers.Add((owner, Time.time + delay, run));

        internal static void Send(MonoBehaviour script, string message, params object[] args) =>
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);

        internal static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var scripts = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            foreach (var script in scripts.Where(s => !s.destroyed))
            {
                Send(script, "Update");
            }
            foreach (var timer in timers.Where(t => t.at <= Time.time).OrderBy(t => t.at).ToList())
            {
                timers.Remove(timer);
                if (!timer.owner.destroyed)
                {
                    timer.run();
                }
            }
            Input.down = Input.up = false;
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public static class Input
    {
        internal static bool down, up;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory for this run only, while Unity's PlayerPrefs persist between runs.
        /// </summary>
        internal static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public class HideInInspector : Attribute
    {
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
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

        public static Vector3 forward => new Vector3(0, 0, 1);

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            if (length > 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    // Rotations about z only, kept as that angle in degrees.
    public struct Quaternion
    {
        /// <summary>
        /// Holds the z angle in degrees, not a quaternion component as Unity's z is, and Euler
        /// drops x and y.
        /// </summary>
        internal float z;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float shortest = ((b.z - a.z) % 360 + 540) % 360 - 180;
            return Euler(0, 0, a.z + shortest * Math.Clamp(t, 0, 1));
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;

        public Vector3 localEulerAngles
        {
            set { rotation = Quaternion.Euler(value); }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            // Uses only the z part of the axis, so the turn always stays in the xy plane; Unity
            // rotates about any axis.
            float radians = angle * axis.z / Mathf.Rad2Deg, cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float x = position.x - point.x, y = position.y - point.y;
            position = new Vector3(point.x + x * cos - y * sin, point.y + x * sin + y * cos, position.z);
            rotation.z += angle * axis.z;
        }

        /// <summary>
        /// Matches direct children by plain name only, while Unity also accepts paths with slashes.
        /// </summary>
        public Transform Find(string name) => GameObject.all.FirstOrDefault(g => g.transform.parent == this && g.name == name)?.transform;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public bool freezeRotation;

        // Forces are physics, which is not simulated: the start hands velocities in.
        public void AddForce(Vector2 force)
        {
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class HingeJoint2D : Component
    {
        public Rigidbody2D connectedBody;
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collider2D : Component
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        internal Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Component
    {
    }

    public class ParticleSystem : Component
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Prints the clip name instead of playing any sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // Filled by the start: each scene's name and the code that builds it.
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // Destroys and rebuilds immediately, while Unity completes LoadScene in the next
            // frame.
            GameObject.all.ToList().ForEach(Object.Destroy);
            active.name = sceneName;
            scenes[sceneName]();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;

        private void OnEnable() => current = this;
    }
}
