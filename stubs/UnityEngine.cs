// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Audio), which can't run here:
// only the members the plugin and its host call. Asset bundles are zip archives of placeholder assets.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        DontUnloadUnusedAsset = 32
    }

    public class Object
    {
        static readonly List<Object> live = new();
        bool destroyed;
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public Object()
        {
            live.Add(this);
        }

        /// <summary>
        /// Takes effect at once: the object compares equal to null and a component leaves its
        /// GameObject immediately, whereas Unity carries out Destroy after the current frame's
        /// update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            live.Remove(obj);
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>
        /// A shallow member copy of the object alone; Unity's Instantiate clones a whole GameObject
        /// with its components and children.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copy = (T)((Object)original).MemberwiseClone();
            live.Add(copy);
            return copy;
        }

        /// <summary>
        /// Returns the earliest-created live instance, assets such as clips and textures included;
        /// Unity's search skips assets and inactive objects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return live.OfType<T>().FirstOrDefault();
        }

        // As in Unity, a destroyed object compares equal to null and is false as a bool.
        public static implicit operator bool(Object obj)
        {
            return obj is not null && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }

        /// <summary>
        /// Only RectTransform among the given types has an effect; Unity adds a component for each
        /// listed type.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        }

        // As in Unity, the new component's Awake runs at once, private or not.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        T Attach<T>(T component) where T : Component
        {
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new();
        Transform parentTransform;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform Find(string n)
        {
            Transform found = this;
            foreach (string part in n.Split('/'))
            {
                found = found?.children.FirstOrDefault(child => child.name == part);
            }
            return found;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public class MonoBehaviour : Component
    {
        // Runs the coroutine through at once: a WaitForSeconds does not wait here.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> parameters = new();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.GetValueOrDefault(name);
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, since no time passes; in Unity a clip that does not
        /// loop stops at its end.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            isPlaying = true;
        }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored here; Unity's sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new();

        // Null when the file is missing, as in Unity.
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        }

        // A .png entry is a Texture2D sized from its PNG header, any other entry an AudioClip.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            using var archive = new ZipArchive(new MemoryStream(binary));
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                Object asset = new AudioClip();
                if (entry.Name.EndsWith(".png"))
                {
                    var header = new byte[24];
                    entry.Open().ReadExactly(header);
                    asset = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
                }
                asset.name = entry.Name;
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return assets.OfType<T>().ToArray();
        }

        public Object LoadAsset(string name)
        {
            return assets.FirstOrDefault(asset => asset.name == name);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.Audio
{
    // The plugin's files name this namespace; nothing in it is called.
    public class AudioMixer : Object
    {
    }
}
