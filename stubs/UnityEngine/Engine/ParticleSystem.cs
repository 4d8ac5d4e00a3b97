// Stand-in for UnityEngine's ParticleSystem: keeps play state and the particles emitted by Emit, ageing them with Time; it draws nothing and emits nothing on its own.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}

	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public enum ParticleSystemGradientMode
	{
		Color = 0,
		Gradient = 1,
		TwoColors = 2,
		TwoGradients = 3,
		RandomColor = 4
	}

	/// <summary>
	/// A system plays when told to (or on first use, when playOnAwake is set) and holds the
	/// particles that Emit adds. Particles age and move with Time.time and die when their
	/// lifetime runs out. There is no continuous emission, no shape, no collision.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float m_Duration = 5f;
		[SerializeField] private bool m_Looping = true;
		[SerializeField] private bool m_PlayOnAwake = true;
		[SerializeField] private int m_MaxParticles = 1000;
		[SerializeField] private float m_SimulationSpeed = 1f;
		[SerializeField] private ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
		[SerializeField] private MinMaxCurve m_StartLifetime = 5f;
		[SerializeField] private MinMaxCurve m_StartSpeed = 5f;
		[SerializeField] private MinMaxCurve m_StartSize = 1f;
		[SerializeField] private MinMaxGradient m_StartColor = Color.white;
		[SerializeField] private List<ParticleSystem> m_SubEmitters = new List<ParticleSystem>();

		readonly List<Particle> mParticles = new List<Particle>();
		/// <summary>
		/// Each system starts from the same fixed seed, so every system gives the same sequence of
		/// start values and particle seeds; Unity picks a new random seed per system by default.
		/// </summary>
		readonly System.Random mRandom = new System.Random(1234567);
		bool mStarted;
		bool mPlaying;
		float mPlayStart;
		float mLastTime;

		public MainModule main { get { return new MainModule(this); } }
		public SubEmittersModule subEmitters { get { return new SubEmittersModule(this); } }

		public bool isPlaying { get { Advance(); return mPlaying; } }
		/// <summary>
		/// Always false, since Pause here does nothing.
		/// </summary>
		public bool isPaused { get { return false; } }
		public int particleCount { get { Advance(); return mParticles.Count; } }

		/// <summary>Seconds since the system started playing.</summary>
		public float time { get { Advance(); return mPlaying ? Now - mPlayStart : 0f; } }

		/// <summary>
		/// time reads elapsed seconds from this clock with no wrap, so a looping system's time
		/// keeps growing past duration; in Unity it runs from zero to duration and starts over each
		/// loop.
		/// </summary>
		static float Now { get { return Time.time; } }

		/// <summary>The first use of a system that plays on awake starts it, as waking it would.</summary>
		void EnsureStarted()
		{
			if (mStarted) return;
			mStarted = true;
			mLastTime = Now;
			if (m_PlayOnAwake && gameObject != null && gameObject.activeInHierarchy)
			{
				mPlaying = true;
				mPlayStart = Now;
			}
		}

		/// <summary>Ages and moves the particles to the current time; a finished one-shot system stops.</summary>
		void Advance()
		{
			EnsureStarted();
			float now = Now;
			float dt = (now - mLastTime) * m_SimulationSpeed;
			mLastTime = now;
			// An inactive object's system is paused: its particles do not age meanwhile.
			if (dt > 0f && gameObject != null && gameObject.activeInHierarchy)
			{
				for (int i = mParticles.Count - 1; i >= 0; i--)
				{
					Particle p = mParticles[i];
					p.remainingLifetime -= dt;
					if (p.remainingLifetime <= 0f)
					{
						mParticles.RemoveAt(i);
						continue;
					}
					p.position += p.velocity * dt;
					mParticles[i] = p;
				}
			}
			if (mPlaying && !m_Looping && now - mPlayStart >= m_Duration && mParticles.Count == 0)
			{
				mPlaying = false;
			}
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> systems = new List<ParticleSystem>();
			if (withChildren)
			{
				foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true)) systems.Add(system);
				if (!systems.Contains(this)) systems.Insert(0, this);
			}
			else
			{
				systems.Add(this);
			}
			return systems;
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
				if (!system.mPlaying)
				{
					system.mPlaying = true;
					system.mPlayStart = Now;
				}
			}
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
				system.mPlaying = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) system.mParticles.Clear();
			}
		}

		/// <summary>
		/// Both Pause overloads do nothing: the system keeps playing and its particles keep ageing,
		/// while Unity freezes the simulation and reports isPaused as true.
		/// </summary>
		public void Pause() { }
		public void Pause(bool withChildren) { }

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
				system.mParticles.Clear();
			}
		}

		public bool IsAlive() { return IsAlive(true); }

		/// <summary>True while playing or while any particle lives.</summary>
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
				if (system.mPlaying || system.mParticles.Count > 0) return true;
			}
			return false;
		}

		float Random01() { return (float)mRandom.NextDouble(); }

		/// <summary>Emits count particles at the system's origin, moving along its forward axis.</summary>
		public void Emit(int count)
		{
			Advance();
			for (int i = 0; i < count && mParticles.Count < m_MaxParticles; i++)
			{
				Particle p = NewParticle();
				if (m_SimulationSpace == ParticleSystemSimulationSpace.World)
				{
					p.position = transform.position;
					p.velocity = transform.forward * p.velocity.magnitude;
				}
				mParticles.Add(p);
			}
		}

		/// <summary>Emits count particles with the given values in place of the system's start values.</summary>
		public void Emit(EmitParams emitParams, int count)
		{
			Advance();
			for (int i = 0; i < count && mParticles.Count < m_MaxParticles; i++)
			{
				Particle p = NewParticle();
				if (m_SimulationSpace == ParticleSystemSimulationSpace.World)
				{
					p.position = transform.position;
					p.velocity = transform.forward * p.velocity.magnitude;
				}
				if (emitParams.mPositionSet) p.position = emitParams.position;
				if (emitParams.mVelocitySet) p.velocity = emitParams.velocity;
				if (emitParams.mStartSizeSet) p.startSize = emitParams.startSize;
				if (emitParams.mStartLifetimeSet)
				{
					p.startLifetime = emitParams.startLifetime;
					p.remainingLifetime = emitParams.startLifetime;
				}
				if (emitParams.mStartColorSet) p.startColor = emitParams.startColor;
				mParticles.Add(p);
			}
		}

		Particle NewParticle()
		{
			// Start values are always evaluated at time 0, so a curve-mode start value gives the
			// curve's first value for every particle; Unity evaluates it at the system's current
			// point in its duration.
			float lifetime = m_StartLifetime.Evaluate(0f, Random01());
			Particle p = new Particle();
			p.position = Vector3.zero;
			p.velocity = Vector3.forward * m_StartSpeed.Evaluate(0f, Random01());
			p.startLifetime = lifetime;
			p.remainingLifetime = lifetime;
			p.startSize = m_StartSize.Evaluate(0f, Random01());
			p.startColor = m_StartColor.Evaluate(0f, Random01());
			p.randomSeed = (uint)mRandom.Next();
			return p;
		}

		/// <summary>Copies the live particles into the array; returns how many were copied.</summary>
		public int GetParticles(Particle[] particles)
		{
			if (particles == null) throw new ArgumentNullException("particles");
			Advance();
			int n = Math.Min(particles.Length, mParticles.Count);
			for (int i = 0; i < n; i++) particles[i] = mParticles[i];
			return n;
		}

		/// <summary>Replaces the particles with the first size entries; ones with no lifetime left die at the next step.</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			if (particles == null) throw new ArgumentNullException("particles");
			Advance();
			mParticles.Clear();
			int n = Math.Min(Math.Min(size, particles.Length), m_MaxParticles);
			for (int i = 0; i < n; i++) mParticles.Add(particles[i]);
		}

		public void SetParticles(Particle[] particles) { SetParticles(particles, particles == null ? 0 : particles.Length); }

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public float rotation { get; set; }
			public uint randomSeed { get; set; }
		}

		/// <summary>Values that replace the system's start values for one Emit call; only the ones set count.</summary>
		public struct EmitParams
		{
			Vector3 mPosition;
			Vector3 mVelocity;
			float mStartSize;
			float mStartLifetime;
			Color32 mStartColor;
			internal bool mPositionSet, mVelocitySet, mStartSizeSet, mStartLifetimeSet, mStartColorSet;

			public Vector3 position { get { return mPosition; } set { mPosition = value; mPositionSet = true; } }
			public Vector3 velocity { get { return mVelocity; } set { mVelocity = value; mVelocitySet = true; } }
			public float startSize { get { return mStartSize; } set { mStartSize = value; mStartSizeSet = true; } }
			public float startLifetime { get { return mStartLifetime; } set { mStartLifetime = value; mStartLifetimeSet = true; } }
			public Color32 startColor { get { return mStartColor; } set { mStartColor = value; mStartColorSet = true; } }

		}

		/// <summary>A view onto the system's main settings; writes go straight to the system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem mSystem;

			internal MainModule(ParticleSystem system) { mSystem = system; }

			public float duration { get { return mSystem.m_Duration; } set { mSystem.m_Duration = value; } }
			public bool loop { get { return mSystem.m_Looping; } set { mSystem.m_Looping = value; } }
			public bool playOnAwake { get { return mSystem.m_PlayOnAwake; } set { mSystem.m_PlayOnAwake = value; } }
			public int maxParticles { get { return mSystem.m_MaxParticles; } set { mSystem.m_MaxParticles = Math.Max(0, value); } }

			public MinMaxCurve startLifetime { get { return mSystem.m_StartLifetime; } set { mSystem.m_StartLifetime = value; } }
			public MinMaxCurve startSize { get { return mSystem.m_StartSize; } set { mSystem.m_StartSize = value; } }
			public float startSizeMultiplier { get { return mSystem.m_StartSize.Multiplier; } set { mSystem.m_StartSize.Multiplier = value; } }
			public MinMaxGradient startColor { get { return mSystem.m_StartColor; } set { mSystem.m_StartColor = value; } }
		}

		/// <summary>The systems that this one's particles would spawn.</summary>
		public struct SubEmittersModule
		{
			readonly ParticleSystem mSystem;

			internal SubEmittersModule(ParticleSystem system) { mSystem = system; }

			public ParticleSystem GetSubEmitterSystem(int index)
			{
				if (index < 0 || index >= mSystem.m_SubEmitters.Count)
				{
					Debug.LogError("Sub-emitter index out of range: " + index);
					return null;
				}
				return mSystem.m_SubEmitters[index];
			}

		}

		/// <summary>A value that is a constant, a curve, or random between two of either.</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			[SerializeField] private ParticleSystemCurveMode m_Mode;
			[SerializeField] private float m_CurveMultiplier;
			[SerializeField] private AnimationCurve m_CurveMin;
			[SerializeField] private AnimationCurve m_CurveMax;
			[SerializeField] private float m_ConstantMin;
			[SerializeField] private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_Mode = ParticleSystemCurveMode.Constant;
				m_CurveMultiplier = 0f;
				m_CurveMin = null;
				m_CurveMax = null;
				m_ConstantMin = 0f;
				m_ConstantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_Mode = ParticleSystemCurveMode.TwoConstants;
				m_CurveMultiplier = 0f;
				m_CurveMin = null;
				m_CurveMax = null;
				m_ConstantMin = min;
				m_ConstantMax = max;
			}

			public MinMaxCurve(float multiplier, AnimationCurve curve)
			{
				m_Mode = ParticleSystemCurveMode.Curve;
				m_CurveMultiplier = multiplier;
				m_CurveMin = null;
				m_CurveMax = curve;
				m_ConstantMin = 0f;
				m_ConstantMax = 0f;
			}

			public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }

			/// <summary>What the module's "...Multiplier" reads and writes: the constant, the larger constant, or the curve scale.</summary>
			internal float Multiplier
			{
				get
				{
					switch (m_Mode)
					{
						case ParticleSystemCurveMode.Constant: return m_ConstantMax;
						case ParticleSystemCurveMode.TwoConstants: return m_ConstantMax;
						default: return m_CurveMultiplier;
					}
				}
				set
				{
					switch (m_Mode)
					{
						case ParticleSystemCurveMode.Constant:
							m_ConstantMax = value;
							break;
						case ParticleSystemCurveMode.TwoConstants:
							if (m_ConstantMax != 0f) m_ConstantMin *= value / m_ConstantMax;
							m_ConstantMax = value;
							break;
						default:
							m_CurveMultiplier = value;
							break;
					}
				}
			}

			public float Evaluate(float time) { return Evaluate(time, 1f); }

			public float Evaluate(float time, float lerpFactor)
			{
				switch (m_Mode)
				{
					case ParticleSystemCurveMode.Constant:
						return m_ConstantMax;
					case ParticleSystemCurveMode.TwoConstants:
						return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
					case ParticleSystemCurveMode.Curve:
						return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_CurveMultiplier;
					default:
						float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f;
						float b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
						return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
				}
			}

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		/// <summary>A colour that is fixed, from a gradient, or random between two of either.</summary>
		[Serializable]
		public struct MinMaxGradient
		{
			[SerializeField] private ParticleSystemGradientMode m_Mode;
			[SerializeField] private Gradient m_GradientMin;
			[SerializeField] private Gradient m_GradientMax;
			[SerializeField] private Color m_ColorMin;
			[SerializeField] private Color m_ColorMax;

			public MinMaxGradient(Color color)
			{
				m_Mode = ParticleSystemGradientMode.Color;
				m_GradientMin = null;
				m_GradientMax = null;
				m_ColorMin = Color.black;
				m_ColorMax = color;
			}

			public MinMaxGradient(Gradient gradient)
			{
				m_Mode = ParticleSystemGradientMode.Gradient;
				m_GradientMin = null;
				m_GradientMax = gradient;
				m_ColorMin = Color.black;
				m_ColorMax = Color.black;
			}

			public MinMaxGradient(Color min, Color max)
			{
				m_Mode = ParticleSystemGradientMode.TwoColors;
				m_GradientMin = null;
				m_GradientMax = null;
				m_ColorMin = min;
				m_ColorMax = max;
			}

			public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
			public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }

			public Color Evaluate(float time) { return Evaluate(time, 1f); }

			public Color Evaluate(float time, float lerpFactor)
			{
				switch (m_Mode)
				{
					case ParticleSystemGradientMode.Color:
						return m_ColorMax;
					case ParticleSystemGradientMode.TwoColors:
						return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
					case ParticleSystemGradientMode.Gradient:
						return m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
					case ParticleSystemGradientMode.TwoGradients:
					{
						Color a = m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white;
						Color b = m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
						return Color.Lerp(a, b, lerpFactor);
					}
					default:
						return m_GradientMax != null ? m_GradientMax.Evaluate(lerpFactor) : Color.white;
				}
			}

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}
	}

	/// <summary>Draws a ParticleSystem's particles in Unity; here it draws nothing.</summary>
	public sealed class ParticleSystemRenderer : Renderer
	{
		internal override Material DefaultMaterial()
		{
			Material m = new Material(Shader.Find("Particles/Standard Unlit"));
			m.name = "Default-ParticleSystem";
			return m;
		}
	}
}
