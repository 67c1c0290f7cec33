// Stand-in of the Unity engine (not the engine itself): scene objects, components, time, the
// camera, logging and the serialiser, with only the members the game's scripts and the example call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Makes a copy of a game object, named "(Clone)" as in the engine.</summary>
        public static Object Instantiate(Object original)
        {
            var gameObject = (GameObject)original;
            var copy = new GameObject(gameObject.name + "(Clone)");
            copy.SetActive(gameObject.activeSelf);
            return copy;
        }

        /// <summary>The engine frees the object's native memory; the stand-in holds none.</summary>
        public static void Destroy(Object obj)
        {
        }
    }

    public class Transform
    {
        public Transform parent;
        public Vector3 forward = new Vector3(0, 0, 1);
        public Vector3 up = new Vector3(0, 1, 0);
    }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> live = new List<GameObject>();

        public readonly Transform transform = new Transform();
        public bool activeSelf { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            this.activeSelf = true;
            lock (live)
                live.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>A live, active object of that name, else null.</summary>
        public static GameObject Find(string name)
        {
            lock (live)
                return live.FirstOrDefault(o => o.activeSelf && o.name == name);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class MonoBehaviour : Object
    {
        /// <summary>Calls the method of that name on this component, public or not, as the engine does.</summary>
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class Camera
    {
        private static readonly Camera mainCamera = new Camera();

        public readonly Transform transform = new Transform();

        public static Camera main { get { return mainCamera; } }
    }

    public static class Time
    {
        private static readonly DateTime start = Process.GetCurrentProcess().StartTime;

        /// <summary>Seconds since the program started.</summary>
        public static float timeSinceLevelLoad { get { return (float)(DateTime.Now - start).TotalSeconds; } }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Sets the public fields named in the JSON object on the given object; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            foreach (var property in JsonNode.Parse(json).AsObject())
            {
                var field = objectToOverwrite.GetType().GetField(property.Key);
                field.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, options));
            }
        }
    }
}
