// Stand-in for Unity's services (UnityEngine.Time, Input, PlayerPrefs, Application) and the components whose
// output a player would see or hear (Animation, AudioSource, Renderer, Light, Camera): these keep their state
// only, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        /// <summary>
        /// A settable field starting at 0.02 here, unlike Unity, where deltaTime is read-only and
        /// measured each frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float timeScale = 1;
        public static float time { get { return (float)now; } }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return key == Engine.keyDown; }
    }

    // Kept in a plain key=value text file whose path the host gives.
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, int> values = new Dictionary<string, int>();

        public static void Open(string file)
        {
            path = file;
            values = new Dictionary<string, int>();
            if (!File.Exists(file)) return;
            foreach (string[] pair in File.ReadAllLines(file).Select(line => line.Split('=')))
                if (pair.Length == 2 && int.TryParse(pair[1].Trim(), out int value)) values[pair[0].Trim()] = value;
        }

        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out int value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value)); }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress;
        public bool isDone;
    }

    public static class Application
    {
        // The scene is loaded at the end of the frame.
        public static void LoadLevel(string name) { Engine.sceneToLoad = name; }

        // The scene is loaded once progress has risen to 1, a few frames later.
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.loading = new AsyncOperation { scene = name }; }

        public static void Quit()
        {
            Console.WriteLine("application: Quit()");
            Engine.quit = true;
        }
    }

    public enum WrapMode { Once, Loop }

    public class AnimationState
    {
        public WrapMode wrapMode;
        public float speed = 1;
    }

    public class Animation : Component
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string playing { get; private set; }

        public void AddClip(string name) { states[name] = new AnimationState(); }
        public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState state) ? state : null; } }

        public bool Play(string name)
        {
            if (!states.ContainsKey(name)) return false;
            playing = name;
            return true;
        }

        internal override void Cloned() { states = states.ToDictionary(p => p.Key, p => new AnimationState { wrapMode = p.Value.wrapMode, speed = p.Value.speed }); }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true here until Stop is called, whereas in Unity it turns false on its
        /// own when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity creates a temporary object that plays the clip
        /// at that position and then destroys it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Light : Component
    {
        public bool enabled = true;
    }

    public class Camera : Component
    {
        public static Camera main { get { GameObject go = GameObject.FindWithTag("MainCamera"); return go ? go.GetComponent<Camera>() : null; } }
    }
}
