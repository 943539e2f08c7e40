// Stand-in for UnityEngine.GameObject: components, activation, tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, kept, prefab;

		public string tag { get; set; } = "Untagged";
		public Transform transform => (Transform)comps[0];
		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.Attach(this, new Transform());
			Engine.Created(this);
		}

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) Engine.Activated(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) && !(transform is RectTransform))
			{
				var old = transform;
				var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, par = old.par };
				rt.kids.AddRange(old.kids);
				foreach (var k in rt.kids) k.par = rt;
				if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
				rt.go = this;
				comps[0] = rt;
				old.dead = true;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Engine.Attach(this, c);
			if (c is MonoBehaviour b && !Engine.Sleeping(this)) Engine.Wake(b);
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool all, List<T> list)
		{
			if (!all && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.comps.OfType<T>());
			foreach (var k in t.kids) Collect(k, all, list);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);

		public void SendMessage(string methodName, object value)
		{
			// Components without a matching method are skipped silently, so nothing is logged when
			// no component receives the message, whereas Unity's SendMessage requires a receiver
			// by default and logs an error when there is none.
			foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, methodName, value);
		}

		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.Scan())
			{
				if (g.name != parts[0] || !g.activeInHierarchy || name.StartsWith("/") && g.transform.parent != null) continue;
				var t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
