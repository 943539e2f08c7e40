// Stand-in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad; and the inspector attributes.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool dead;
		string objName;

		public string name
		{
			get { return this is Component c ? c.gameObject.objName : objName; }
			set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
		}

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.dead;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && dead;
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, default);
		public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
		/// <summary>
		/// A child target marks its whole root as kept, whereas Unity only honours root objects and
		/// warns for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => Engine.Root(target is Component c ? c.gameObject : (GameObject)target).kept = true;
		public static Object[] FindObjectsOfType(Type type) =>
			Engine.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute(float height = 8f) { this.height = height; } }
}
