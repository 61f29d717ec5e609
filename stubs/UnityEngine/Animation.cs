// Stand-in for Unity's legacy animation: Animation, AnimationState and their enums. No clips exist, so a state
// is made on first use of its name (length 1 s). The component keeps each state's play state, time, speed,
// weight and layer; each frame playing states advance, fades progress, and states that don't loop stop at
// their end.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum AnimationBlendMode { Blend = 0 }

	public class AnimationState
	{
		internal float _targetWeight, _fadeSpeed;
		internal bool _stopWhenFaded;

		public string name;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		/// <summary>Loop, PingPong and ClampForever keep the state playing; left unset it stops at its end.</summary>
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		internal AnimationState(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Would limit the state to this transform; no bones are animated, so there is nothing to limit.</summary>
		public void AddMixingTransform(Transform mix, bool recursive = true) { }
		public void RemoveMixingTransform(Transform mix) { }

		internal void Start(float fadeLength, float targetWeight)
		{
			if (!enabled) { enabled = true; weight = fadeLength > 0f ? weight : targetWeight; }
			FadeTo(targetWeight, fadeLength, false);
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			_targetWeight = target;
			_stopWhenFaded = stopWhenFaded;
			_fadeSpeed = fadeLength > 0f ? 1f / fadeLength : float.PositiveInfinity;
			if (float.IsPositiveInfinity(_fadeSpeed)) Step(0f);
		}

		internal void Stop() { enabled = false; time = 0f; weight = 0f; _stopWhenFaded = false; }

		internal void Step(float dt)
		{
			weight = Mathf.MoveTowards(weight, _targetWeight, float.IsPositiveInfinity(_fadeSpeed) ? float.PositiveInfinity : _fadeSpeed * dt);
			if (_stopWhenFaded && weight <= 0f) { Stop(); return; }
			time += dt * speed;
			if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || length <= 0f) return;
			if (time >= length || time < 0f) Stop();
		}
	}

	public class Animation : Behaviour
	{
		private readonly List<AnimationState> _states = new List<AnimationState>();
		private readonly List<KeyValuePair<string, float>> _queued = new List<KeyValuePair<string, float>>();

		/// <summary>The state of that name; made (1 s long) if it does not exist yet.</summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in _states) if (s.name == name) return s;
				AnimationState state = new AnimationState(name, 1f);
				_states.Add(state);
				return state;
			}
		}

		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in _states) if (s.name == name) return s.enabled;
			return false;
		}

		/// <summary>Plays the default animation: the component's first state (false if it has none).</summary>
		public bool Play()
		{
			return _states.Count > 0 && Play(_states[0].name);
		}

		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			StopOthers(state, mode, 0f);
			state.Start(0f, 1f);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			StopOthers(state, mode, fadeLength);
			state.Start(fadeLength, 1f);
		}

		/// <summary>Cross-fades to the animation once the others on its layer have finished.</summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
		{
			AnimationState state = this[animation];
			_queued.Add(new KeyValuePair<string, float>(animation, fadeLength));
			StartQueued();
			return state;
		}

		public void Stop(string name)
		{
			foreach (AnimationState s in _states) if (s.name == name) s.Stop();
		}

		protected internal override void EngineTick()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in _states.ToArray()) if (s.enabled) s.Step(dt);
			StartQueued();
		}

		private void StopOthers(AnimationState keep, PlayMode mode, float fadeLength)
		{
			foreach (AnimationState s in _states)
			{
				if (s == keep || !s.enabled || (mode == PlayMode.StopSameLayer && s.layer != keep.layer)) continue;
				if (fadeLength > 0f) s.FadeTo(0f, fadeLength, true); else s.Stop();
			}
		}

		private void StartQueued()
		{
			for (int i = 0; i < _queued.Count; i++)
			{
				AnimationState state = this[_queued[i].Key];
				bool busy = false;
				foreach (AnimationState s in _states)
					if (s != state && s.enabled && s.layer == state.layer && !s._stopWhenFaded) busy = true;
				if (busy) continue;
				float fade = _queued[i].Value;
				_queued.RemoveAt(i--);
				if (state.enabled) state.time = 0f;
				CrossFade(state.name, fade);
			}
		}
	}
}
