// Stands in for the Unity engine (written from the game's calls, not from Unity's code):
// the animator, run from a small table of states that the scene gives it, and audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// The controller Unity keeps as an asset: the state each trigger leads to, and for each state
	// its length, the state it goes to when it ends, and its events.
	public class RuntimeAnimatorController
	{
		internal string entry;
		internal Dictionary<string, string> triggers = new Dictionary<string, string>();
		internal Dictionary<string, (float length, string next, (float time, string method)[] events)> states = new Dictionary<string, (float, string, (float, string)[])>();

		public RuntimeAnimatorController(string entry_state) { entry = entry_state; }

		public RuntimeAnimatorController On(string trigger, string state)
		{
			triggers[trigger] = state;
			return this;
		}

		// events: a time, then the method sent at that time, and so on.
		public RuntimeAnimatorController State(string name, float length, string next, params object[] events)
		{
			var list = new (float, string)[events.Length / 2];
			for (int i = 0; i < list.Length; i++)
				list[i] = (Convert.ToSingle(events[2 * i]), (string)events[2 * i + 1]);
			states[name] = (length, next, list);
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;

		public bool IsName(string name) { return name == state; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		string state;
		float time;
		List<string> triggers = new List<string>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		string State { get { return state ?? runtimeAnimatorController?.entry; } }

		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.GetValueOrDefault(name); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.GetValueOrDefault(name); }

		public void Play(string name)
		{
			state = name;
			time = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = State }; }

		internal void Advance(float dt)
		{
			if (!enabled || runtimeAnimatorController == null)
				return;
			// A trigger that leads somewhere is used up.
			foreach (var trigger in triggers.ToArray())
				if (runtimeAnimatorController.triggers.TryGetValue(trigger, out var target))
				{
					triggers.Remove(trigger);
					Play(target);
				}
			if (!runtimeAnimatorController.states.TryGetValue(State, out var current))
				return;
			float before = time;
			time += dt;
			foreach (var e in current.events.Where(e => before <= e.time && e.time < time))
				gameObject.SendMessage(e.method);
			if (current.next != null && time >= current.length && state == State)
				Play(current.next);
		}

		internal override Component Copy()
		{
			var copy = (Animator)base.Copy();
			copy.triggers = new List<string>(triggers);
			copy.bools = new Dictionary<string, bool>(bools);
			copy.floats = new Dictionary<string, float>(floats);
			return copy;
		}
	}

	public class AudioClip : Object { }

	// Plays nothing; it remembers the clips it started, so that the host can show them.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public float pitch = 1f;
		public List<AudioClip> started = new List<AudioClip>();

		public void Play() { started.Add(clip); }
		public void Stop() { }
		public void PlayOneShot(AudioClip one_shot) { started.Add(one_shot); }

		internal override Component Copy()
		{
			var copy = (AudioSource)base.Copy();
			copy.started = new List<AudioClip>();
			return copy;
		}
	}
}

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			Action calls;

			public void AddListener(Action call) { calls += call; }
			public void Invoke() { calls?.Invoke(); }
		}
	}
}
