// Stand-in for the Unity engine's services: time, random numbers, resources, input, sound,
// sprites, colliders, the inspector attributes and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static float Range(float min, float max) => min + rng.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1)
						return v;
				}
			}
		}
	}

	// There is no Assets/Resources folder: the start registers its prefabs here.
	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Stand-in only: the prefab and its children become an asset, out of the scene.
		public static void Register(string path, GameObject prefab)
		{
			assets[path] = prefab;
			foreach (GameObject go in prefab.Hierarchy())
				PlayerLoop.sceneObjects.Remove(go);
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
	}

	public enum KeyCode
	{
		None, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Space, LeftShift, Escape, Return,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, JoystickButton6, JoystickButton7
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldLastFrame = new HashSet<KeyCode>();

		// Stand-in only: the keys held from now on, each counting as newly pressed.
		public static void SetKeys(IEnumerable<KeyCode> keys)
		{
			held = new HashSet<KeyCode>(keys);
			heldLastFrame.Clear();
		}

		internal static void EndFrame() { heldLastFrame = new HashSet<KeyCode>(held); }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);
	}

	public class AudioClip : Object
	{
	}

	// There is no sound device: a played clip is written to standard output.
	public class AudioSource : Behaviour
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("sound: " + clip.name); }
	}

	// A blank placeholder: the art is missing.
	public class Sprite : Object
	{
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Collider2D : Behaviour
	{
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class HideInInspector : Attribute
	{
	}

	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
