// Stand-in for Unity's Animator: keeps its parameters; the clips' events are the messages the host registers (Engine.AnimationEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		internal class Clip { public string parameter; public bool value; public string[] messages; }

		public RuntimeAnimatorController runtimeAnimatorController;
		internal List<Clip> clips = new List<Clip>();
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] internal List<(string parameter, string message, int frame)> queue = new List<(string, string, int)>();

		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

		public void SetBool(string name, bool value)
		{
			if (GetBool(name) == value) return;
			bools[name] = value;
			Fire(name, value);
		}

		public void SetTrigger(string name)
		{
			bools[name] = true;
			Fire(name, true);
		}

		/// <summary>
		/// Play only drops the pending messages in this stub and leaves the parameters as they are,
		/// unlike Unity's Play, which switches the Animator to the named state.
		/// </summary>
		public void Play(string stateName) => queue.Clear();

		void Fire(string name, bool value)
		{
			queue.RemoveAll(q => q.parameter == name);
			foreach (var c in clips)
				if (c.parameter == name && c.value == value)
					foreach (var m in c.messages) queue.Add((name, m, Engine.frame));
			if (queue.Count > 0 && !Engine.animators.Contains(this)) Engine.animators.Add(this);
		}
	}
}
