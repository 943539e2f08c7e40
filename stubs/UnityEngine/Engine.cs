// The stand-in's own runtime (not a Unity type): scenes, frames, the behaviours' callbacks, timers, copies and destruction, and the host's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Timer { public MonoBehaviour b; public string name; public float at; }

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), asleep = new List<MonoBehaviour>();
		internal static List<Timer> invokes = new List<Timer>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Animator> animators = new List<Animator>();
		static List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool building;
		static Action pointer;
		internal static string scene;
		internal static AsyncOperation loading;
		internal static int frame;
		static double clock;
		internal static bool Due(float at) => at <= clock + 1e-4;

		public static string DataPath { get; set; }
		public static SystemLanguage? Language { get; set; }
		public static List<string> Log { get; } = new List<string>();
		public static List<string> Labels { get; } = new List<string>();
		public static List<(string name, Dictionary<string, object> data)> AnalyticsEvents { get; } = new List<(string, Dictionary<string, object>)>();

		public static void Reset()
		{
			foreach (var g in roots.ToList()) Kill(g);
			foreach (var l in new IList[] { behaviours, asleep, invokes, coroutines, animators, destroys, Log, Labels, AnalyticsEvents, Input.held, Input.down, Input.up, Input.nextDown, Input.nextUp }) l.Clear();
			builders.Clear();
			Input.axes.Clear();
			scene = DataPath = null;
			loading = null;
			pointer = null;
			frame = 0;
			Time.time = Time.deltaTime = 0;
			clock = 0;
			Language = null;
			// Random restarts from the fixed seed 0 on every Reset, so runs repeat exactly,
			// whereas Unity seeds its generator differently on each launch.
			Random.rnd = new System.Random(0);
		}

		public static void AddScene(string name, Action build) => builders[name] = build;

		public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

		public static IEnumerable<GameObject> AllObjects => Scan().ToList();

		internal static IEnumerable<GameObject> Scan() => roots.Where(g => !g.prefab).ToList().SelectMany(g => Tree(g.transform));

		static IEnumerable<GameObject> Tree(Transform t) => new[] { t.gameObject }.Concat(t.kids.SelectMany(Tree));
		static IEnumerable<GameObject> Lit(Transform t) => t.gameObject.self ? new[] { t.gameObject }.Concat(t.kids.SelectMany(Lit)) : new GameObject[0];

		public static void Press(KeyCode key) => Press((object)key);
		public static void Press(string button) => Press((object)button);
		public static void Release(KeyCode key) => Release((object)key);
		public static void Release(string button) => Release((object)button);

		static void Press(object key)
		{
			if (Input.held.Contains(key)) return;
			Input.held.Add(key);
			Input.nextDown.Add(key);
		}

		static void Release(object key)
		{
			if (Input.held.Remove(key)) Input.nextUp.Add(key);
		}

		public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

		// A mouse release; its handler (a button's or scrollbar's listeners) runs in the next frame, before the behaviours' Update, as Unity's EventSystem does.
		public static void MouseUp(Action handler) => pointer = handler;

		public static void AnimationEvent(Animator animator, string parameter, bool value, params string[] messages) =>
			animator.clips.Add(new Animator.Clip { parameter = parameter, value = value, messages = messages });

		public static void ApplicationPause(bool paused)
		{
			foreach (var b in behaviours.ToList()) if (!b.dead && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
		}

		public static void Run(float seconds, float dt = 0.02f)
		{
			for (int i = (int)Math.Ceiling(seconds / dt - 1e-3); i > 0; i--) Frame(dt);
		}

		public static void Frame(float dt = 0.02f)
		{
			frame++;
			Time.deltaTime = dt;
			Time.time = (float)(clock += dt);
			(Input.down, Input.nextDown, Input.up, Input.nextUp) = (Input.nextDown, Input.down, Input.nextUp, Input.up);
			Input.nextDown.Clear();
			Input.nextUp.Clear();

			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
			}
			var handler = pointer;
			pointer = null;
			try { handler?.Invoke(); }
			catch (Exception e) { Fail(e); }
			Each("Update");

			var due = invokes.Where(t => Due(t.at)).OrderBy(t => t.at).ToList();
			invokes.RemoveAll(due.Contains);
			foreach (var t in due) if (!t.b.dead) Call(t.b, t.name);

			foreach (var c in coroutines.ToList())
			{
				if (c.b.dead || !c.b.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (c.wait is AsyncOperation a ? a.isDone : c.wait is Coroutine w ? w.done : c.wait is WaitForSeconds ? Due(c.until) : c.frame < frame) Step(c);
			}
			Each("LateUpdate");

			// OnGUI runs once per key pressed this frame, once more for a mouse release and once
			// for Repaint, with no Layout event before them, whereas Unity also sends Layout
			// events to OnGUI.
			var events = Input.down.OfType<KeyCode>().Select(k => new Event { type = EventType.KeyDown, keyCode = k }).ToList();
			if (handler != null) events.Add(new Event { type = EventType.MouseUp });
			events.Add(new Event { type = EventType.Repaint });
			foreach (var e in events)
			{
				Labels.Clear();
				Event.current = e;
				Each("OnGUI");
			}
			Event.current = null;

			foreach (var an in animators.ToList())
			{
				// Each animator sends at most one queued message per frame, and only one queued in
				// an earlier frame, so two messages from one SetBool arrive on consecutive frames;
				// Unity fires animation events at their times within the clip.
				int i = an.queue.FindIndex(q => q.frame < frame);
				if (an.dead || !an.gameObject.activeInHierarchy) an.queue.Clear();
				else if (an.enabled && i >= 0)
				{
					var m = an.queue[i].message;
					an.queue.RemoveAt(i);
					an.gameObject.SendMessage(m);
				}
				if (an.queue.Count == 0) animators.Remove(an);
			}

			var op = loading;
			// Loading progress moves by a fixed 0.45 per frame up to 0.9, and the scene is built
			// on the frame after it reaches 0.9, so a load takes three frames whatever the scene;
			// in Unity progress follows the real load.
			if (op != null && op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.45f);
			else if (op != null)
			{
				loading = null;
				Load(op.scene);
				op.progress = 1;
				op.isDone = true;
			}

			var now = destroys.Where(d => Due(d.at)).ToList();
			destroys.RemoveAll(now.Contains);
			foreach (var d in now) Kill(d.obj);
			behaviours.RemoveAll(b => b.dead);
		}

		static void Load(string name)
		{
			if (!builders.TryGetValue(name, out var build)) { Fail(new ArgumentException("Scene '" + name + "' couldn't be loaded")); return; }
			foreach (var g in roots.ToList()) if (!g.kept && !g.prefab) Kill(g);
			scene = name;
			building = true;
			try { build(); }
			catch (Exception e) { Fail(e); }
			finally { building = false; }
			asleep.RemoveAll(b => b.dead);
			foreach (var b in asleep.ToList()) if (!Sleeping(b.gameObject)) Wake(b);
		}

		static bool Live(MonoBehaviour b) => !b.dead && b.enabled && b.gameObject.activeInHierarchy;

		static void Each(string message)
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (b.started && Live(b)) Call(b, message);
			}
		}

		internal static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);

		internal static bool Sleeping(GameObject g) => building || Root(g).prefab || !g.activeInHierarchy;

		internal static void Created(GameObject g) => roots.Add(g);

		internal static void Attach(GameObject g, Component c)
		{
			c.go = g;
			g.comps.Add(c);
			if (c is MonoBehaviour b) asleep.Add(b);
		}

		internal static void Wake(MonoBehaviour b)
		{
			asleep.Remove(b);
			b.awoken = true;
			behaviours.Add(b);
			Call(b, "Awake");
			if (Live(b)) Call(b, "OnEnable");
		}

		internal static void Activated(GameObject g, bool on)
		{
			if (building || Root(g).prefab) return;
			foreach (var o in new[] { g }.Concat(g.transform.kids.SelectMany(Lit)).ToList())
				foreach (var b in o.comps.OfType<MonoBehaviour>().ToList())
					if (on && !b.awoken) Wake(b);
					else if (b.awoken && b.enabled) Call(b, on ? "OnEnable" : "OnDisable");
		}

		internal static void Enabled(Behaviour b)
		{
			if (b is MonoBehaviour m && m.awoken && b.gameObject.activeInHierarchy) Call(m, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj) destroys.Add((obj, Time.time + t));
		}

		static void Kill(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
			{
				foreach (var k in g.transform.kids.ToList()) Kill(k.gameObject);
				foreach (var c in g.comps.ToList()) if (c is Transform) c.dead = true; else Kill(c);
				if (g.transform.parent != null) g.transform.parent.kids.Remove(g.transform); else roots.Remove(g);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b && b.awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
					Call(b, "OnDestroy");
				}
				c.gameObject.comps.Remove(c);
			}
			else return;
			obj.dead = true;
		}

		internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
		{
			var src = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			var copy = Copy(src.transform, map, pairs);
			foreach (var (from, to) in pairs)
			{
				CopyFields(from, to, from.GetType(), map);
				if (from is Behaviour b) ((Behaviour)to).on = b.on;
			}
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			copy.transform.localRotation = src.transform.rotation;
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position != null) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
			foreach (var o in Tree(copy.transform).ToList())
				foreach (var b in o.comps.OfType<MonoBehaviour>().ToList())
					if (!b.awoken && !b.dead && !Sleeping(o)) Wake(b);
			return (T)map[original];
		}

		static GameObject Copy(Transform from, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(from.name) { tag = from.gameObject.tag, self = from.gameObject.self };
			map[from.gameObject] = g;
			foreach (var c in from.gameObject.comps)
			{
				var to = c is RectTransform ? g.AddComponent(c.GetType()) : c is Transform ? g.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) Attach(g, to);
				map[c] = to;
				pairs.Add((c, to));
			}
			foreach (var k in from.kids) Copy(k, map, pairs).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map)
		{
			bool engine = t.Assembly == typeof(Engine).Assembly;
			for (; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType)))
						f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var r) ? r : o;
				case Delegate d: return d.Target is Object x && map.TryGetValue(x, out var y) ? Delegate.CreateDelegate(d.GetType(), y, d.Method) : d;
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) nl.Add(Remap(e, map));
					return nl;
			}
			// Reference values of types from outside this assembly, other than arrays and generic
			// lists, stay shared with the original rather than copied, whereas Unity's Instantiate
			// gives serializable custom classes fresh copies.
			if (v == null || v.GetType().IsValueType || v.GetType().Assembly != typeof(Engine).Assembly) return v;
			var n = RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, n, v.GetType(), map);
			return n;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			var c = new Coroutine { b = b, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (c.routine.MoveNext())
				{
					c.frame = frame;
					c.wait = c.routine.Current is IEnumerator e ? StartCoroutine(c.b, e) : c.routine.Current;
					if (c.wait is WaitForSeconds s) c.until = Time.time + s.seconds;
					return;
				}
			}
			catch (Exception e) { Fail(e); }
			c.done = true;
			coroutines.Remove(c);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out var m))
			{
				for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(i => i.Name == name && i.GetParameters().Length < 2).OrderBy(i => i.GetParameters().Length).FirstOrDefault();
				methods[(type, name)] = m;
			}
			return m;
		}

		internal static void Call(MonoBehaviour b, string name, object arg = null)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (Exception e) { Fail(e is TargetInvocationException t ? t.InnerException : e); }
		}

		static void Fail(Exception e)
		{
			Log.Add(e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}
	}
}
