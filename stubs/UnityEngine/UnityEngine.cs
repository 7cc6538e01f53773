// Stand-in for Unity (namespace UnityEngine): the objects, components and engine services that MainController
// and the example call, and no more. Unity itself is not on any registry; this lets the game's script run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Minimal engine objects that the scene and MainController run on: each GameObject keeps a
    /// list of its components, and its Transform links a parent to an ordered list of children.
    /// </summary>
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

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // 自己的组件在前，然后按子物体顺序深度优先，不论是否激活
        public T[] GetComponentsInChildren<T>()
        {
            // Unity's parameterless form skips components on inactive objects, but this stub
            // returns them too.
            List<T> found = components.OfType<T>().ToList();
            foreach (Transform child in transform.children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        // 按 "a/b" 路径逐级查找子物体
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.Find(child => child.name == part);
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1, 1, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        // 读取程序目录下的 Assets/Resources/<path>.*，没有该文件时返回 null
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // The stub returns a new object that carries only the file's name and none of its
            // content; Unity returns the loaded asset.
            return file == null ? null : new T { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }
    }

    public static class Time
    {
        // Unity 传给 FixedUpdate 的固定步长
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // The stub only raises quitting and returns, whereas Unity's Quit also closes the
            // player.
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
