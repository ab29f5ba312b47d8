// Stand-in for the Unity engine, which no registry serves: it is not Unity. It holds only the members
// that the game's scripts in src/ call, under Unity's names, each doing its work plainly, and the
// engine's frame loop (Engine), with the few members a host needs to drive it. There is no rendering,
// no physics solver (colliders only meet, nothing is pushed apart), no sound and no animation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		/// <summary>Copies a prefab: new components with its public and [SerializeField] fields, references
		/// inside the copy pointing into the copy; then every copy's Awake.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<object, object>();
			var copy = Clone(((GameObject)original).transform, null, map);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var (from, to) in map.Where(pair => pair.Key is Component))
				foreach (var f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField))) {
						var value = f.GetValue(from);
						f.SetValue(to, value != null && map.TryGetValue(value, out var mapped) ? mapped : value);
					}
			foreach (var c in map.Values.OfType<Component>().ToArray()) Engine.Call(c, "Awake");
			return copy;
		}

		static GameObject Clone(Transform t, Transform parent, Dictionary<object, object> map) {
			var go = new GameObject(t.name);
			go.transform.parent = parent;
			go.transform.localPosition = t.localPosition;
			go.transform.rotation = t.rotation;
			map[t.gameObject] = go;
			map[t] = go.transform;
			foreach (var c in t.gameObject.components.Where(c => c is not Transform))
				map[c] = go.Add((Component)Activator.CreateInstance(c.GetType()));
			foreach (var child in t.children) Clone(child, go.transform, map);
			return go;
		}

		/// <summary>
		/// Takes only a GameObject: passing a component throws InvalidCastException on this cast,
		/// unlike Unity, which destroys just that component.
		/// </summary>
		public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.live.SelectMany(go => go.components).OfType<T>().ToArray();
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new();

		public Transform transform { get; }

		public GameObject(string name) {
			this.name = name;
			transform = Add(new Transform());
			Engine.live.Add(this);
		}

		internal T Add<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() {
			var c = Add(new T());
			Engine.Call(c, "Awake");
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>() =>
			components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field, so changing it calls no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new();

		public Vector3 localPosition { get; set; }
		public Quaternion rotation { get; set; }

		/// <summary>
		/// Adds the parent's position alone, while Unity's world position also applies the parent's
		/// rotation and scale.
		/// </summary>
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Transform parent {
			get => parentTransform;
			set {
				var p = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
			}
		}

		public void Translate(Vector3 translation) => position += translation;
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward => new(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) {
			var d = a - b;
			return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 up => new(0, 1);
		public static Vector2 operator -(Vector2 v) => new(-v.x, -v.y);
		public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			float half = angle * MathF.PI / 360, s = MathF.Sin(half);
			return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = MathF.Cos(half) };
		}
	}

	public static class Mathf {
		public const float Rad2Deg = 180 / MathF.PI;
		public static float Abs(float f) => MathF.Abs(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static int RoundToInt(float f) => (int)MathF.Round(f);
	}

	public static class Random {
		static System.Random random = new();
		public static void InitState(int seed) => random = new System.Random(seed);
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		/// <summary>Set by the host: the mouse, the button held, and a key pressed for one frame.</summary>
		public static Vector3 mousePosition { get; set; }
		public static bool mouseHeld;
		public static KeyCode key;
		public static bool GetKeyDown(KeyCode k) => key == k;
	}

	public static class Application {
		public static event Action quitting;
		public static void Quit() => quitting?.Invoke();
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	/// <summary>A box of size around its object's position.</summary>
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new(1, 1);

		internal bool Meets(Vector2 p, Vector2 other) {
			var c = transform.position;
			return MathF.Abs(c.x - p.x) * 2 < size.x + other.x && MathF.Abs(c.y - p.y) * 2 < size.y + other.y;
		}
	}

	public class Collision2D { }

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public static class Physics2D {
		/// <summary>The nearest enabled collider on the ray, triggers included; one it starts in comes first.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			var hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (var c in Engine.Colliders()) {
				Vector3 p = c.transform.position;
				float near = 0, far = float.MaxValue;
				foreach (var (o, d, mid, size) in new[] { (origin.x, direction.x, p.x, c.size.x), (origin.y, direction.y, p.y, c.size.y) }) {
					if (d != 0) {
						float a = (mid - size / 2 - o) / d, b = (mid + size / 2 - o) / d;
						near = Math.Max(near, Math.Min(a, b));
						far = Math.Min(far, Math.Max(a, b));
					} else if (Math.Abs(o - mid) * 2 > size) far = -1;
				}
				if (near <= far && near < best) {
					best = near;
					hit.collider = c;
				}
			}
			return hit;
		}
	}

	public class Camera : Behaviour {
		public static Camera main => Object.FindObjectOfType<Camera>();

		/// <summary>One screen unit is one world unit; z is the distance from the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
	}

	/// <summary>A blank placeholder asset.</summary>
	public class RuntimeAnimatorController : Object { }

	/// <summary>Keeps its parameters; it plays nothing.</summary>
	public class Animator : Behaviour {
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, object> parameters = new();
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
		public void SetFloat(string name, float value) => parameters[name] = value;
	}

	/// <summary>Makes no sound: it only knows whether it is playing, and since when.</summary>
	public class AudioSource : Behaviour {
		float playedAt;
		/// <summary>
		/// Stays true until Stop, while in Unity it turns false when the clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }
		/// <summary>Seconds since Play; Play starts the clip again from 0.</summary>
		public float time => isPlaying ? Time.time - playedAt : 0;
		public void Play() { isPlaying = true; playedAt = Time.time; }
		public void Stop() => isPlaying = false;
	}

	public class Canvas : Behaviour { }

	/// <summary>The engine's frame loop over the loaded scene; the host calls Frame once a frame.</summary>
	public static class Engine {
		internal static readonly List<GameObject> live = new();
		internal static readonly List<GameObject> destroyed = new();
		internal static string loading;
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();
		static BoxCollider2D over, pressed;
		static bool wasHeld;

		/// <summary>Takes a prefab that the host keeps out of the frame loop.</summary>
		public static void Keep(GameObject prefab) => Remove(prefab);

		static void Remove(GameObject go) {
			foreach (var t in go.GetComponentsInChildren<Transform>()) live.Remove(t.gameObject);
		}

		/// <summary>Ends the scene's objects and builds the named one from the host's build settings.</summary>
		public static void Load(string scene) {
			var build = SceneManagement.SceneManager.buildSettings[scene];
			live.Clear();
			touching.Clear();
			over = pressed = null;
			loading = null;
			build();
		}

		internal static IEnumerable<BoxCollider2D> Colliders() => Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.enabled);

		internal static void Call(object target, string message, params object[] args) =>
			target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

		static void Send(Component target, string message, params object[] args) {
			foreach (var c in target.gameObject.components.ToArray()) Call(c, message, args);
		}

		public static void Frame(float seconds) {
			Time.deltaTime = seconds;
			Time.time += seconds;
			var behaviours = Object.FindObjectsOfType<Behaviour>();
			// Starts every unstarted behaviour, disabled ones too, whereas Unity waits until a
			// script is enabled.
			foreach (var b in behaviours.Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}

			var colliders = Colliders().ToArray();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>(
				from a in colliders from b in colliders where a != b && a.Meets(b.transform.position, b.size) select (a, b));
			foreach (var (a, b) in now.Except(touching)) {
				if (b.isTrigger) Send(b, "OnTriggerEnter2D", a);
				else if (!a.isTrigger) Send(b, "OnCollisionEnter2D", new Collision2D());
			}
			foreach (var (a, b) in touching.Except(now))
				if (b.isTrigger) Send(b, "OnTriggerExit2D", a);
			touching = now;

			var under = colliders.Where(c => c.Meets(Input.mousePosition, default)).OrderBy(c => c.transform.position.z).FirstOrDefault();
			// No OnMouseEnter is ever sent, while Unity sends one when the pointer first comes
			// over a collider.
			if (over != null && over != under) Send(over, "OnMouseExit");
			over = under;
			if (over != null) Send(over, "OnMouseOver");
			if (Input.mouseHeld && !wasHeld && over != null) Send(pressed = over, "OnMouseDown");
			if (pressed != null && Input.mouseHeld) Send(pressed, "OnMouseDrag");
			else if (pressed != null) {
				Send(pressed, "OnMouseUp");
				pressed = null;
			}
			wasHeld = Input.mouseHeld;

			foreach (var b in behaviours.Where(b => b.enabled)) Call(b, "Update");

			destroyed.ForEach(Remove);
			destroyed.Clear();
			if (loading != null) Load(loading);
			Input.key = KeyCode.None;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text;
	}

	public class Image : Behaviour { }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>The host's build settings: a builder of each scene's objects by name.</summary>
		public static readonly Dictionary<string, Action> buildSettings = new();

		public static void LoadScene(string sceneName) => Engine.loading = sceneName;
	}
}
