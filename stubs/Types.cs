// Stand-in for the Unity engine's value types, input, time, settings, sound and animation (not
// Unity's code): plain versions of the members the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        // t is clamped to 0..1.
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
            t = Math.Clamp(t, 0, 1);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    // Kept as Euler angles.
    public struct Quaternion {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
    }

    public static class Mathf {
        public static float Abs(float f) => Math.Abs(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random {
        static System.Random random = new();

        public static void InitState(int seed) => random = new System.Random(seed);

        // max excluded.
        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * value;

        // 0 to 1, both included.
        public static float value => random.Next((1 << 24) + 1) / (float)(1 << 24);
    }

    public static class Time {
        public static float deltaTime => Engine.dt;
        public static float fixedDeltaTime => Engine.dt;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Screen {
        /// <summary>
        /// A fixed 1280 here, unlike Unity, where this is the current screen or window width in
        /// pixels.
        /// </summary>
        public static int width => 1280;
    }

    public enum TouchPhase { Began }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input {
        // Host: set for one frame.
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
    }

    // Kept in memory for the process.
    public static class PlayerPrefs {
        static readonly Dictionary<string, int> ints = new();

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class RequireComponent : Attribute {
        /// <summary>
        /// The required type is dropped here, while Unity's attribute keeps it and Unity adds that
        /// component to the GameObject when the script is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class SerializeField : Attribute { }

    // Plain: no animation, no sound.
    public class Animator : Component {
        public float speed = 1;

        public void SetTrigger(string name) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component {
        public float panStereo;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }
}
