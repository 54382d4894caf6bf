// Stands in for the Unity engine, which can't be had here: sprites, animators, sound, camera, mouse,
// UI text and scenes as the game's scripts call them. Nothing is drawn or heard: each keeps its state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public bool flipX;
        public int sortingOrder;
        public Bounds bounds => new Bounds { center = transform.position, size = Vector3.one };
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && value is true;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1, time;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // A plain 2D camera: screen and world share units, and its ray runs along z.
    public class Camera : Behaviour
    {
        public static Camera main { get; private set; }

        public Camera() { main = this; }

        public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = position, direction = new Vector3(0, 0, 1) };
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    // The host (the example, or a test) sets the mouse.
    public static class Input
    {
        static bool held, heldLastFrame;

        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => held && !heldLastFrame;
        public static void SetMouseButton(bool down) => held = down;
        internal static void EndFrame() => heldLastFrame = held;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // Scenes are registered by name with Engine.Register; a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
