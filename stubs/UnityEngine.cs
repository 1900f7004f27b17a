// Stand-in for the Unity engine (UnityEngine): not Unity, only the members that this project calls, and a
// plain player loop (Engine) that the host drives. Nothing is drawn or heard: sounds, links and quitting print.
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
		public string name;

		/// <summary>
		/// Only GameObject originals work here, since the argument is cast to one. Unity also
		/// clones components and assets.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return ((GameObject)original).Clone(null);
		}

		/// <summary>
		/// Removal takes effect at once here. Unity's Destroy waits until the end of the current
		/// frame.
		/// </summary>
		public static void Destroy(Object target)
		{
			Component component = target as Component;
			if (component != null)
			{
				component.gameObject.components.Remove(component);
				return;
			}
			GameObject gameObject = (GameObject)target;
			gameObject.transform.SetParent(null, false);
			Engine.RemoveFromScene(gameObject);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.objects.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		private bool active = true;

		/// <summary>
		/// Every object here starts with a RectTransform as its first component. Unity gives a
		/// plain new GameObject a Transform.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new RectTransform { gameObject = this });
			Engine.objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return components.OfType<T>().Concat(Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i).gameObject).Where(child => child.activeSelf).SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				Engine.Call(behaviour, methodName);
			}
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.active = active;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
			copy.transform.SetParent(parent, false);
			for (int i = 1; i < components.Count; i++)
			{
				copy.components.Add(components[i].CloneFor(copy));
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.Clone(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal Component CloneFor(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;

		public Vector3 localScale = Vector3.one;

		private Transform parentTransform;

		private List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentTransform; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// Only position and scale are applied, with no rotation. Unity's world position also
		/// includes parent rotation.
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = localPosition + Vector3.Scale(localScale, point);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Unscale(inParent - localPosition);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			return Unscale(parentTransform == null ? vector : parentTransform.InverseTransformVector(vector));
		}

		private Vector3 Unscale(Vector3 vector)
		{
			return new Vector3(vector.x / localScale.x, vector.y / localScale.y, vector.z / localScale.z);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); }
		}
	}

	public struct Vector2
	{
		public float x;

		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public static readonly Vector3 zero = new Vector3(0.0f, 0.0f, 0.0f);

		public static readonly Vector3 one = new Vector3(1.0f, 1.0f, 1.0f);

		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public struct Rect
	{
		public float x;

		public float y;

		public float width;

		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public struct Color
	{
		public static readonly Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		public float r;

		public float g;

		public float b;

		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Tan(float f)
		{
			return (float)Math.Tan(f);
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int Max(int a, int b)
		{
			return Math.Max(a, b);
		}

		public static float Min(float a, float b)
		{
			return Math.Min(a, b);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static float time { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1242;

		public static int height { get; private set; } = 2208;

		/// <summary>
		/// The new size applies at once here. Unity applies a resolution change later, not within
		/// the call.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Application
	{
		public static string identifier { get; set; }

		public static void OpenURL(string url)
		{
			Console.WriteLine("[url] " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("[quit]");
			Engine.quit = true;
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			GameObject prefab;
			if (Engine.prefabs.TryGetValue(path, out prefab))
			{
				return prefab;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".txt"))
			{
				return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			}
			return File.Exists(file + ".wav") ? new AudioClip { name = Path.GetFileName(path) } : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	public class Texture2D : Object
	{
	}

	public class WWW
	{
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Console.WriteLine("[sfx] " + clip.name + " " + volumeScale);
		}
	}

	public class LineRenderer : Component
	{
		private List<Vector3> positions = new List<Vector3>();

		public int positionCount
		{
			get { return positions.Count; }
			set { positions = positions.Concat(Enumerable.Repeat(Vector3.zero, value)).Take(value).ToList(); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize;

		public bool loop = true;

		public float duration = 1.0f;

		private float startTime = -1.0f;

		/// <summary>
		/// Counts as alive while loop is true, or for duration seconds after the first call.
		/// Unity's answer depends on the system's live particles instead.
		/// </summary>
		public bool IsAlive()
		{
			if (startTime < 0.0f)
			{
				startTime = Time.time;
			}
			return loop || Time.time - startTime < duration;
		}
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public enum TextAnchor
	{
		MiddleLeft,
		MiddleCenter
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static string inputString { get; internal set; } = string.Empty;

		internal static KeyCode[] keysDown = new KeyCode[0];

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	// Kept as key=value lines in a file of the working folder, so that a saved game survives a restart.
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.txt";

		internal static Dictionary<string, string> values;

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FileName) ? File.ReadAllLines(FileName).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			return int.Parse(GetString(key, defaultValue.ToString()));
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString();
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			File.WriteAllLines(FileName, Values.Select(pair => pair.Key + "=" + pair.Value));
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	// The host's side of the engine: it loads a scene (and reads PlayerPrefs anew, as at a start), registers prefabs,
	// sets a frame's input and runs frames.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();

		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		private static HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();

		private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

		private static List<Routine> routines = new List<Routine>();

		public static bool quit;

		public static void LoadScene()
		{
			objects.Clear();
			prefabs.Clear();
			awoken.Clear();
			started.Clear();
			routines.Clear();
			PlayerPrefs.values = null;
			quit = false;
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			RemoveFromScene(prefab);
			prefabs[path] = prefab;
		}

		public static void SetInput(string inputString, params KeyCode[] keysDown)
		{
			Input.inputString = inputString;
			Input.keysDown = keysDown;
		}

		/// <summary>
		/// Awake runs here only in the first frame after an object enters the scene, even for
		/// instantiated ones. Unity calls Awake at once when an active object is created.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in behaviours.Where(awoken.Add).ToArray())
			{
				Call(behaviour, "Awake");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(started.Add).ToArray())
			{
				Call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(IsRunning).ToArray())
			{
				Call(behaviour, "Update");
			}
			routines.RemoveAll(routine => !IsRunning(routine.owner));
			foreach (Routine routine in routines.Where(routine => routine.resumeTime < Time.time).ToArray())
			{
				routines.Remove(routine);
				StartCoroutine(routine.owner, routine.steps);
			}
			SetInput(string.Empty);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add(new Routine { owner = owner, steps = routine, resumeTime = Time.time + (wait != null ? wait.seconds : 0.0f) });
			}
		}

		internal static void RemoveFromScene(GameObject gameObject)
		{
			objects.Remove(gameObject);
			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				RemoveFromScene(gameObject.transform.GetChild(i).gameObject);
			}
		}

		internal static void Call(object target, string methodName)
		{
			for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					method.Invoke(target, null);
					return;
				}
			}
		}

		private static bool IsRunning(MonoBehaviour behaviour)
		{
			return objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.components.Contains(behaviour);
		}

		private class Routine
		{
			public MonoBehaviour owner;

			public IEnumerator steps;

			public float resumeTime;
		}
	}
}
