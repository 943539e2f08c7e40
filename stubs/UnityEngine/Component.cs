// Stand-in for Unity's Component, Transform, RectTransform, Behaviour and MonoBehaviour (Invoke, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => go.SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform par;
		[NonSerialized] internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get => par; set => SetParent(value); }
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
		public Vector3 lossyScale => par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);

		public Vector3 position
		{
			get => par == null ? localPosition : par.position + par.rotation * Vector3.Scale(par.lossyScale, localPosition);
			set => localPosition = par == null ? value : Vector3.Unscale(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale);
		}

		public Quaternion rotation
		{
			get => par == null ? localRotation : par.rotation * localRotation;
			set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (par != null) par.kids.Remove(this); else Engine.roots.Remove(gameObject);
			par = parent;
			if (par != null) par.kids.Add(this); else Engine.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = par == null ? scale : Vector3.Unscale(scale, par.lossyScale);
			}
			if (was != gameObject.activeInHierarchy) Engine.Activated(gameObject, !was);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
				if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
			return t;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// anchoredPosition reads and writes localPosition's x and y directly, ignoring anchors and
		/// pivot, whereas Unity measures it from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// rect is always sizeDelta centred on the origin, as though the pivot sat in the middle
		/// and the anchors met; Unity derives rect from the pivot and the anchors as well.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set { if (on != value) { on = value; Engine.Enabled(this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Timer { b = this, name = methodName, at = Time.time + time });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.b == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.b == this && i.name == methodName);
		public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.b == this && i.name == methodName);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
		public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour b;
		internal IEnumerator routine;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
