// Stands in for Unity's player loop: frames, script lifecycle, coroutines, messages, Instantiate/Destroy, 2D triggers; EngineHost is the host's handle on it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Advances the stub scene only when the host calls RunFrame: each frame steps time and input,
	/// runs posted actions, then Start, Update, coroutines, LateUpdate, 2D trigger checks and due
	/// destroys in that order. Engine keeps objects, behaviours and coroutines in shared lists that
	/// Instantiate, Destroy and activation changes update, and finds and calls message methods by
	/// reflection.
	/// </summary>
	public static class EngineHost
	{
		public static string resourcesPath;
		public static string persistentDataPath;
		public static string deviceUniqueIdentifier;
		public static bool quitRequested;

		public static void RunFrame() { Engine.RunFrame(); }
		public static void Post(Action action) { Engine.posted.Enqueue(action); }
		public static void SetTouch(Vector2? screenPosition) { Input.Queue(screenPosition); }
		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static IEnumerable<GameObject> rootObjects { get { return Engine.all.Where(g => !g.destroyed && g.transform.parent == null).ToList(); } }
		public static void Reset() { Engine.Reset(); }
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static Dictionary<long, Collider2D[]> touching = new Dictionary<long, Collider2D[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void RunFrame()
		{
			Time.Advance();
			Input.NextFrame();
			Action action;
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out action); n--)
			{
				try { action(); }
				catch (Exception e) { Log(e); }
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awake && !mb.started && mb.isActiveAndEnabled)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			Each("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c))
					Step(c);
			coroutines.RemoveAll(c => c.done);
			Each("LateUpdate");
			// Unlike Unity, FixedUpdate is never called, and triggers are checked once per frame
			// after LateUpdate instead of in a physics step before Update.
			Triggers();
			List<KeyValuePair<Object, float>> due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				DestroyNow(p.Key);
			all.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.isActiveAndEnabled)
					Call(mb, message);
		}

		internal static void Reset()
		{
			foreach (GameObject g in EngineHost.rootObjects)
				DestroyNow(g);
			all.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			touching.Clear();
			Action a;
			while (posted.TryDequeue(out a)) { }
			Resources.cache.Clear();
			PlayerPrefs.store = null;
			Input.Reset();
			Time.Reset();
			EngineHost.quitRequested = false;
		}

		internal static void Log(Exception e)
		{
			Console.Error.WriteLine(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
		}

		// Scene membership and lifecycle

		internal static void Register(GameObject g)
		{
			g.inScene = true;
			all.Add(g);
			behaviours.AddRange(g.components.OfType<MonoBehaviour>());
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				return go.transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			if (go.inScene && c is MonoBehaviour mb)
				behaviours.Add(mb);
			return c;
		}

		internal static bool Live(GameObject g) { return g.inScene && g.activeInHierarchy; }

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awake)
			{
				mb.awake = true;
				Call(mb, "Awake");
			}
			if (!mb.destroyed && mb.enabled && Live(mb.gameObject))
				Call(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (!go.inScene || go.destroyed)
				return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed || Live(go) != active)
					continue;
				if (active)
					Wake(mb);
				else
				{
					if (mb.awake && mb.enabled)
						Call(mb, "OnDisable");
					StopCoroutines(mb);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf)
					ActivationChanged(t.gameObject, active);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				GameObject[] tree = go.Tree(true).ToArray();
				foreach (GameObject g in tree.Where(Live))
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
						if (mb.awake && mb.enabled && !mb.destroyed)
							Call(mb, "OnDisable");
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
						if (mb.awake && !mb.destroyed)
							Call(mb, "OnDestroy");
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components)
					{
						if (c is MonoBehaviour mb)
							StopCoroutines(mb);
						c.destroyed = true;
					}
					g.destroyed = true;
				}
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (comp is MonoBehaviour b)
			{
				if (b.awake && b.enabled && Live(b.gameObject))
					Call(b, "OnDisable");
				if (b.awake)
					Call(b, "OnDestroy");
				StopCoroutines(b);
			}
			if (comp != null)
				comp.gameObject.components.Remove(comp);
			obj.destroyed = true;
		}

		// Messages

		internal static MethodInfo Method(Type type, string name, int args)
		{
			MethodInfo m;
			if (!methods.TryGetValue((type, name, args), out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == args);
				methods[(type, name, args)] = m;
			}
			return m;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				if (m.Invoke(mb, args) is IEnumerator routine)
					StartCoroutine(mb, routine);
			}
			catch (Exception e) { Log(e); }
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name, 0);
			if (m != null)
				Invoke(mb, m, null);
		}

		internal static void Send(GameObject go, string name, object value, bool requireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour mb in go.activeInHierarchy ? go.components.OfType<MonoBehaviour>().ToArray() : new MonoBehaviour[0])
			{
				if (mb.destroyed)
					continue;
				MethodInfo m1 = Method(mb.GetType(), name, 1), m0 = Method(mb.GetType(), name, 0);
				Type p = m1 == null ? null : m1.GetParameters()[0].ParameterType;
				bool fits = p != null && (value == null ? !p.IsValueType : p.IsInstanceOfType(value));
				if (fits && (value != null || m0 == null))
					Invoke(mb, m1, new[] { value });
				else if (m0 != null)
					Invoke(mb, m0, null);
				else if (m1 != null)
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not fit " + value);
				else
					continue;
				received = true;
			}
			if (!received && requireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!Live(owner.gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner)
					c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount <= c.frame)
				return false;
			if (c.wait is WaitForSeconds)
				return Time.time >= c.until;
			if (c.wait is AsyncOperation op)
				return op.isDone;
			if (c.wait is Coroutine other)
				return other.done;
			if (c.wait is WWW www)
				return www.isDone;
			return true;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Log(e);
					c.done = true;
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count > 0)
						continue;
					c.done = true;
					foreach (Coroutine waiting in coroutines.Where(w => w.wait == c && !w.done).ToArray())
						Step(waiting);
					return;
				}
				if (top.Current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.wait = top.Current;
				c.frame = Time.frameCount;
				if (c.wait is WaitForSeconds w)
					c.until = Time.time + w.seconds;
				return;
			}
		}

		// Instantiate

		static readonly object Skip = new object();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
				return original.Copy();
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CopyTree(src, null, map, pairs);
			foreach (Component c in pairs)
				CopyFields(c, map[c], map, 0);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			root.transform.localScale = src.transform.lossyScale;
			foreach (GameObject g in root.Tree(true))
				Register(g);
			if (root.activeInHierarchy)
				ActivationChanged(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer };
			g.SetActive(s.activeSelf);
			if (parent != null)
				g.transform.SetParent(parent, false);
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			map[s] = g;
			map[s.transform] = g.transform;
			foreach (Component c in s.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				map[c] = CreateComponent(g, c.GetType());
				pairs.Add(c);
			}
			foreach (Transform t in s.transform.children)
				CopyTree(t.gameObject, g.transform, map, pairs);
			return g;
		}

		internal static bool Serialized(FieldInfo f)
		{
			// Backing fields of auto-properties are copied even without SerializeField on the
			// field, which Unity's serializer does not do.
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.Name.EndsWith("k__BackingField"));
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members).Where(Serialized))
				{
					object v = CopyValue(f.FieldType, f.GetValue(src), map, depth);
					if (v != Skip)
						f.SetValue(dst, v);
				}
			if (src is Behaviour b)
				((Behaviour)dst).enabled = b.enabled;
		}

		static object CopyValue(Type type, object v, Dictionary<object, object> map, int depth)
		{
			object mapped;
			if (typeof(Object).IsAssignableFrom(type))
				return v != null && map.TryGetValue(v, out mapped) ? mapped : v;
			if (type.IsValueType || type == typeof(string))
				return v;
			// A null array, list or serializable class stays null in the clone, whereas Unity's
			// serializer gives such fields an empty or default-built value.
			if (v == null || depth > 7 || typeof(Delegate).IsAssignableFrom(type))
				return v == null ? null : Skip;
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList items = (IList)v;
				IList copy = type.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					object x = CopyValue(e, items[i], map, depth + 1);
					if (x == Skip)
						return Skip;
					if (type.IsArray)
						copy[i] = x;
					else
						copy.Add(x);
				}
				return copy;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract || type.Assembly == typeof(object).Assembly || (type.Namespace ?? "").StartsWith("System"))
				return Skip;
			object n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, n, map, depth + 1);
			return n;
		}

		// Scene queries and 2D physics

		internal static IEnumerable<Component> SceneComponents(Type type)
		{
			return all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		internal static List<Collider2D> LiveColliders()
		{
			return SceneComponents(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.enabled).ToList();
		}

		/// <summary>
		/// Only enter and exit messages are sent, with no OnTriggerStay2D and no collision messages
		/// as Unity has; overlap is judged on axis-aligned world boxes, and nothing moves the
		/// bodies, so Rigidbody2D only decides which colliders can pair.
		/// </summary>
		static void Triggers()
		{
			List<Collider2D> cols = LiveColliders();
			Rigidbody2D[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
			Vector2[] lo = new Vector2[cols.Count], hi = new Vector2[cols.Count];
			for (int i = 0; i < cols.Count; i++)
				cols[i].WorldBox(out lo[i], out hi[i]);
			Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (!cols[i].isTrigger && !cols[j].isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j])
						continue;
					if (lo[i].x < hi[j].x && lo[j].x < hi[i].x && lo[i].y < hi[j].y && lo[j].y < hi[i].y)
					{
						Collider2D a = cols[i].id < cols[j].id ? cols[i] : cols[j], b = a == cols[i] ? cols[j] : cols[i];
						now[((long)a.id << 32) | (uint)b.id] = new[] { a, b };
					}
				}
			Dictionary<long, Collider2D[]> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Collider2D[]> p in now)
				if (!before.ContainsKey(p.Key))
					Contact(p.Value, "OnTriggerEnter2D");
			foreach (KeyValuePair<long, Collider2D[]> p in before)
				if (!now.ContainsKey(p.Key))
					Contact(p.Value, "OnTriggerExit2D");
		}

		static void Contact(Collider2D[] pair, string message)
		{
			for (int k = 0; k < 2; k++)
			{
				Collider2D self = pair[k], other = pair[1 - k];
				Rigidbody2D body = self.attachedRigidbody;
				GameObject[] targets = body != null && body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
				foreach (GameObject g in targets.Where(g => g))
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
					{
						MethodInfo m = Method(mb.GetType(), message, 1);
						if (m != null && !mb.destroyed)
							Invoke(mb, m, new object[] { other });
					}
			}
		}
	}
}
