// A stand-in for Unity's player loop, time, input, screen, scenes and resources, written for this
// project; it is not Unity. Player is the host-facing part: it loads a scene built in code, runs its
// frames and turns a pointer's press, move and release into OnMouse messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Player
    {
        internal class Invocation
        {
            public MonoBehaviour behaviour;
            public string method;
            public float time, repeatRate;

            public Invocation(MonoBehaviour behaviour, string method, float time, float repeatRate)
            {
                this.behaviour = behaviour;
                this.method = method;
                this.time = time;
                this.repeatRate = repeatRate;
            }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static Action scene;
        static bool reload;
        static GameObject pressed;

        /// <summary>Set by Application.Quit.</summary>
        public static bool Ended { get; internal set; }

        /// <summary>Clears every object and builds the scene with the given action.</summary>
        public static void Load(Action scene)
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList())
                o.DestroyNow();
            invokes.Clear();
            pressed = null;
            reload = false;
            Player.scene = scene;
            scene();
        }

        internal static void Reload() => reload = true;

        /// <summary>Runs frames of 1/60 s for the given game time.</summary>
        public static void Step(float seconds)
        {
            for (int n = Mathf.RoundToInt(seconds * 60); n > 0; n--)
                Frame();
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = 1 / 60f;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Send("Start");
                }
            if (pressed != null)
                Send(pressed, "OnMouseDrag");
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                if (b.started && b.gameObject != null && b.gameObject.activeInHierarchy)
                    b.Send("Update");

            foreach (Invocation i in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                if (!invokes.Contains(i))
                    continue;
                if (i.repeatRate > 0 && i.behaviour != null)
                    i.time += i.repeatRate;
                else
                    invokes.Remove(i);
                if (i.behaviour != null)
                    i.behaviour.Send(i.method);
            }

            if (reload)
                Load(scene);
        }

        static void Send(GameObject target, string message)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
                b.Send(message);
        }

        static GameObject PointedAt()
        {
            Camera camera = Camera.main;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                return hit.collider.gameObject;
            return null;
        }

        /// <summary>Presses the pointer at a screen point: OnMouseDown to the collider under it.</summary>
        public static void Press(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            pressed = PointedAt();
            if (pressed != null)
                Send(pressed, "OnMouseDown");
        }

        public static void Move(Vector3 screenPoint) => Input.mousePosition = screenPoint;

        /// <summary>OnMouseUp to the pressed object, and OnMouseUpAsButton when still over it.</summary>
        public static void Release()
        {
            GameObject target = pressed;
            pressed = null;
            if (target == null)
                return;
            Send(target, "OnMouseUp");
            if (target != null && PointedAt() == target)
                Send(target, "OnMouseUpAsButton");
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Application
    {
        public static void Quit() => Player.Ended = true;
    }

    public static class Resources
    {
        /// <summary>Finds a file of that name, of any extension, under Resources/ beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, Path.GetFileName(full) + ".*").Length == 0)
                return null;
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            return asset;
        }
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
        public static Scene GetActiveScene() => new Scene();

        /// <summary>Like Unity, the load happens at the end of the frame; it clears every object and runs the scene again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Player.Reload();
    }
}
