// Engine stand-in: audio, animation and particles as data holders whose state follows the game's
// calls and the frame clock (a played sound or clip plays for its length), with no sound or motion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A blank sound of a given length (one second by default).</summary>
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }

		/// <summary>Plays until the clip's length has passed (at its pitch), or for ever when looping.</summary>
		public bool isPlaying {
			get {
				if (!playing) return false;
				if (loop || clip == null) return playing;
				float speed = Math.Max(0.01f, Math.Abs(pitch));
				if (Time.time - startTime >= clip.length / speed) playing = false;
				return playing;
			}
		}
		/// <summary>
		/// Unlike Unity, this stub's time reads 0 whenever the source is not playing, so a paused
		/// position is lost.
		/// </summary>
		public float time { get { return isPlaying ? Time.time - startTime : 0f; } set { startTime = Time.time - value; } }
		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Pause does the same as Stop here. In Unity, Pause keeps the playback position so that
		/// UnPause can resume from it.
		/// </summary>
		public void Pause() { playing = false; }
		void Awake() { if (playOnAwake && clip != null) Play(); }
	}


	#region Animation
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal AnimationClip clipValue;
		public AnimationClip clip { get { return clipValue; } }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clipValue != null ? clipValue.length : 0f; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
	}

	/// <summary>Plays named clips: an enabled state's time runs with the frame clock; a clip that does not loop stops at its end.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly Queue<string> queued = new Queue<string>();
		public AnimationClip clip { get; set; }
		/// <summary>The clips the animation holds (from the data files); each becomes a state of its name.</summary>
		public AnimationClip[] clips { get { return states.Select(s => s.clip).ToArray(); } set { states.Clear(); foreach (AnimationClip c in value) if (c != null) AddClip(c, c.name); } }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string _name] { get { return states.FirstOrDefault(s => s.name == _name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public AnimationClip GetClip(string _name) { AnimationState s = this[_name]; return s != null ? s.clip : null; }
		public void AddClip(AnimationClip _clip, string _name)
		{
			RemoveClip(_name);
			states.Add(new AnimationState { clipValue = _clip, name = _name, wrapMode = _clip.wrapMode, weight = 1f });
		}
		public void RemoveClip(string _name) { states.RemoveAll(s => s.name == _name); }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }

		AnimationState DefaultState()
		{
			if (clip == null) return states.FirstOrDefault();
			AnimationState s = states.FirstOrDefault(x => x.clip == clip) ?? this[clip.name];
			if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
			return s;
		}
		public bool Play() { AnimationState s = DefaultState(); return s != null && Play(s.name); }
		public bool Play(string _name) { return Play(_name, PlayMode.StopSameLayer); }
		public bool Play(string _name, PlayMode _mode)
		{
			AnimationState s = this[_name];
			if (s == null) { Debug.LogWarning("The animation state " + _name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states) if (o != s && (_mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0; }
			s.enabled = true; s.time = 0f; s.weight = 1f;
			return true;
		}
		public AnimationState PlayQueued(string _name) { return PlayQueued(_name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string _name, QueueMode _queue)
		{
			if (_queue == QueueMode.PlayNow || !isPlaying) Play(_name);
			else queued.Enqueue(_name);
			return this[_name];
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } queued.Clear(); }
		/// <summary>
		/// Sample does nothing in this stub. In Unity, it applies the current pose of the enabled
		/// states to the object.
		/// </summary>
		public void Sample() { }

		void Awake() { if (clip != null) DefaultState(); }
		void Start() { if (playAutomatically && clip != null) Play(); }
		void Update()
		{
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
				if (s.length <= 0 || s.time >= s.length) { s.enabled = false; s.time = 0; }
			}
			if (!isPlaying && queued.Count > 0) Play(queued.Dequeue());
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
		public float length { get; set; }
	}
	public struct AnimatorTransitionInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
	}
	public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
	public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }
	public struct MatchTargetWeightMask
	{
		public Vector3 positionXYZWeight { get; set; }
		public float rotationWeight { get; set; }
		public MatchTargetWeightMask(Vector3 _positionXYZWeight, float _rotationWeight) { positionXYZWeight = _positionXYZWeight; rotationWeight = _rotationWeight; }
	}

	/// <summary>Keeps its parameters; the state it reports is the one named by the host, none by default.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public int layerCount { get; set; } = 1;
		public bool isMatchingTarget { get; private set; }
		/// <summary>
		/// Always zero here. In Unity, deltaPosition is the root-motion movement of the last
		/// evaluated frame.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public AnimatorStateInfo currentState;

		/// <summary>
		/// This hash is a 17/31 polynomial over the characters, so its values differ from Unity's.
		/// They only match other calls in this stub. For example, "a" gives 17*31+97 = 624.
		/// </summary>
		public static int StringToHash(string _name)
		{
			unchecked {
				int h = 17;
				foreach (char ch in _name) h = h * 31 + ch;
				return h;
			}
		}
		T Get<T>(int _id) { object v; return parameters.TryGetValue(_id, out v) && v is T ? (T)v : default(T); }
		public bool GetBool(string _name) { return Get<bool>(StringToHash(_name)); }
		public void SetBool(string _name, bool _value) { parameters[StringToHash(_name)] = _value; }
		public float GetFloat(string _name) { return Get<float>(StringToHash(_name)); }
		public void SetFloat(string _name, float _value) { parameters[StringToHash(_name)] = _value; }
		public void SetFloat(int _id, float _value) { parameters[_id] = _value; }
		public void SetLayerWeight(int _layer, float _weight) { layerWeights[_layer] = _weight; }
		/// <summary>
		/// The layer argument is ignored: each layer reports the same state, set by Play or by the
		/// host.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) { return currentState; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int _layer) { return new AnimatorStateInfo(); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int _layer) { return new AnimatorTransitionInfo(); }
		/// <summary>
		/// This stub never reports a transition. Unity is in one while it blends between states.
		/// </summary>
		public bool IsInTransition(int _layer) { return false; }
		public void Play(string _stateName, int _layer = -1, float _normalizedTime = 0f) { currentState = new AnimatorStateInfo { nameHash = StringToHash(_stateName), normalizedTime = _normalizedTime }; }
		public void MatchTarget(Vector3 _matchPosition, Quaternion _matchRotation, AvatarTarget _targetBodyPart, MatchTargetWeightMask _weightMask, float _startNormalizedTime, float _targetNormalizedTime) { isMatchingTarget = true; }
		public void InterruptMatchTarget(bool _completeMatch) { isMatchingTarget = false; }
		/// <summary>
		/// The IK and look-at setters below discard their arguments. In Unity, they steer bones
		/// during the IK pass.
		/// </summary>
		public void SetIKPosition(AvatarIKGoal _goal, Vector3 _goalPosition) { }
		public void SetIKPositionWeight(AvatarIKGoal _goal, float _value) { }
		public void SetIKRotation(AvatarIKGoal _goal, Quaternion _goalRotation) { }
		public void SetIKRotationWeight(AvatarIKGoal _goal, float _value) { }
		public void SetLookAtPosition(Vector3 _lookAtPosition) { }
		public void SetLookAtWeight(float _weight, float _bodyWeight, float _headWeight, float _eyesWeight, float _clampWeight) { }
	}
	#endregion

	#region Curves
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public int tangentMode { get; set; }
		public Keyframe(float _time, float _value) : this(_time, _value, 0f, 0f) { }
		public Keyframe(float _time, float _value, float _inTangent, float _outTangent) { time = _time; value = _value; inTangent = _inTangent; outTangent = _outTangent; tangentMode = 0; }
	}

	/// <summary>A Hermite curve through its keys, as the engine evaluates it.</summary>
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> keyList = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] _keys) { keys = _keys; }
		public Keyframe[] keys { get { return keyList.ToArray(); } set { keyList = value.OrderBy(k => k.time).ToList(); } }
		public int length { get { return keyList.Count; } }
		public Keyframe this[int _index] { get { return keyList[_index]; } }
		public int AddKey(Keyframe _key)
		{
			if (keyList.Any(k => k.time == _key.time)) return -1;
			keyList.Add(_key);
			keyList = keyList.OrderBy(k => k.time).ToList();
			return keyList.IndexOf(_key);
		}
		public float Evaluate(float _time)
		{
			if (keyList.Count == 0) return 0f;
			if (_time <= keyList[0].time) return keyList[0].value;
			Keyframe last = keyList[keyList.Count - 1];
			if (_time >= last.time) return last.value;
			int i = 0;
			while (keyList[i + 1].time < _time) i++;
			Keyframe a = keyList[i], b = keyList[i + 1];
			float dt = b.time - a.time;
			float t = (_time - a.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}

	public struct GradientColorKey
	{
		public Color color; public float time;
		public GradientColorKey(Color _color, float _time) { color = _color; time = _time; }
	}
	public struct GradientAlphaKey
	{
		public float alpha; public float time;
		public GradientAlphaKey(float _alpha, float _time) { alpha = _alpha; time = _time; }
	}
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
		public Color Evaluate(float _time)
		{
			Color c = Blend(colorKeys.Select(k => new KeyValuePair<float, Color>(k.time, k.color)).ToArray(), _time);
			Color a = Blend(alphaKeys.Select(k => new KeyValuePair<float, Color>(k.time, new Color(k.alpha, 0, 0, 0))).ToArray(), _time);
			c.a = a.r;
			return c;
		}
		static Color Blend(KeyValuePair<float, Color>[] _keys, float _time)
		{
			if (_keys.Length == 0) return Color.white;
			var sorted = _keys.OrderBy(k => k.Key).ToArray();
			if (_time <= sorted[0].Key) return sorted[0].Value;
			for (int i = 0; i < sorted.Length - 1; i++) {
				if (_time <= sorted[i + 1].Key) return Color.Lerp(sorted[i].Value, sorted[i + 1].Value, (_time - sorted[i].Key) / (sorted[i + 1].Key - sorted[i].Key));
			}
			return sorted[sorted.Length - 1].Value;
		}
	}
	#endregion

	#region Particles
	/// <summary>Counts its particles: Emit adds, Clear empties, a stopped system (or one that does not loop, at the end of its
	/// duration) dies out after its lifetime.</summary>
	public class ParticleSystem : Component
	{
		bool playing;
		float stoppedAt = -1f;
		float startedAt;
		/// <summary>
		/// Only Emit adds to this count and only Clear zeroes it; it never falls as lifetimes run
		/// out, unlike Unity's live count.
		/// </summary>
		public int particleCount { get; private set; }
		public float emissionRate { get; set; } = 10f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float time { get; set; }
		public bool isPlaying { get { return playing; } }

		IEnumerable<ParticleSystem> Systems(bool _withChildren) { return _withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool _withChildren) { foreach (ParticleSystem p in Systems(_withChildren)) { p.playing = true; p.stoppedAt = -1f; p.startedAt = Time.time; } }
		public void Stop() { Stop(true); }
		public void Stop(bool _withChildren) { foreach (ParticleSystem p in Systems(_withChildren)) { if (p.playing) p.stoppedAt = Time.time; p.playing = false; } }
		public void Clear() { Clear(true); }
		public void Clear(bool _withChildren) { foreach (ParticleSystem p in Systems(_withChildren)) p.particleCount = 0; }
		public void Emit(int _count) { particleCount += _count; stoppedAt = playing ? -1f : Time.time; }
		public void Simulate(float _t, bool _withChildren) { Simulate(_t, _withChildren, true); }
		/// <summary>
		/// Only time and the stopped state change; _restart is ignored and no particles are made.
		/// In Unity, Simulate runs the system forward by the given seconds and leaves it paused.
		/// </summary>
		public void Simulate(float _t, bool _withChildren, bool _restart) { foreach (ParticleSystem p in Systems(_withChildren)) { p.time = _t; p.playing = false; } }
		public bool IsAlive(bool _withChildren)
		{
			foreach (ParticleSystem p in Systems(_withChildren)) {
				// A system that does not loop stops emitting at the end of its duration.
				if (p.playing && !p.loop && Time.time - p.startedAt >= p.duration) { p.playing = false; p.stoppedAt = p.startedAt + p.duration; }
				if (p.playing) return true;
				if (p.particleCount > 0 && p.stoppedAt >= 0 && Time.time - p.stoppedAt < p.startLifetime) return true;
			}
			return false;
		}
	}
	#endregion
}
