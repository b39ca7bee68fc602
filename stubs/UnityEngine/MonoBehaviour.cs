// Stand-in for Unity's MonoBehaviour, Coroutine and yield instructions (UnityEngine): scripts and their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray()) co.Stop();
		}
	}

	public class YieldInstruction { }

	// A running coroutine: resumed once a frame after Update; a yielded WWW or coroutine holds it until done.
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		object waitingFor;
		internal int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		bool Ready()
		{
			switch (waitingFor)
			{
				case Coroutine child: return child.done;
				case WWW www: return www.isDone;
				default: return true;
			}
		}

		// Runs the routine up to its next yield, if what it waits for is done; at most once a frame.
		internal void Step()
		{
			if (done || lastFrame == Time.frameCount || !Ready()) return;
			lastFrame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { EngineLoop.LogException(e); more = false; }
			if (!more) { Stop(); return; }
			object current = routine.Current;
			if (current is IEnumerator nested) current = owner.StartCoroutine(nested);
			waitingFor = current;
		}
	}
}
