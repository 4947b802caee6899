// Stand-in for the Unity engine: only the members that NorlaTia, its start and its tests use.
// The engine's messages (Awake, Start, FixedUpdate, OnDestroy) are delivered by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the method of that name, of any visibility and with no arguments, on each component.
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Over this object and all its descendants; every caller includes the inactive ones.
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Cast<Transform>().SelectMany(child => child.GetComponentsInChildren<T>(includeInactive)).Prepend(GetComponent<T>()).Where(found => found != null).ToArray();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parent;

        public Transform Find(string name) => children.Find(child => child.name == name);

        public IEnumerator GetEnumerator() => children.GetEnumerator();

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class Renderer : Component
    {
        public Material material { get; } = new Material();
    }

    public class Material
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color;

        // Copies the property values; the shader stays as it is.
        public void CopyPropertiesFromMaterial(Material source)
        {
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public record struct Color(float r, float g, float b, float a);

    public class Shader : Object
    {
    }

    public class Texture : Object
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Reads the stand-in's plain text form: the asset path, then a line for each GameObject,
    // indented one space a level, its name (with a leading - when it starts inactive) and the
    // class names of its components.
    public class AssetBundle
    {
        private string path;
        private GameObject root;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            string[] lines = new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            AssetBundle bundle = new AssetBundle { path = lines[0].Trim() };
            Transform[] levels = new Transform[lines.Length];
            foreach (string line in lines.Skip(1))
            {
                int level = line.Length - line.TrimStart(' ').Length;
                string[] words = line.Trim().Split(' ');
                GameObject gameObject = new GameObject(words[0].TrimStart('-'));
                gameObject.SetActive(!words[0].StartsWith('-'));
                foreach (string type in words.Skip(1))
                {
                    gameObject.AddComponent(typeof(AssetBundle).Assembly.GetTypes().Single(known => known.Name == type));
                }
                levels[level] = gameObject.transform;
                gameObject.transform.SetParent(level > 0 ? levels[level - 1] : null);
                bundle.root ??= gameObject;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => name == path ? root as T : null;
    }
}
