// Stand-in for Unity's particles (ParticleSystem, the legacy ParticleEmitter, ParticleRenderer, Particle): they keep
// their settings; an emitter keeps the particles it emits, each losing energy with game time, and draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public float energy { get; set; }
	}

	public class ParticleEmitter : Component
	{
		List<Particle> live = new List<Particle>();
		float lastAged;

		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public float maxEnergy { get; set; } = 3f;

		// The particles still alive; one whose energy ran out is gone.
		public Particle[] particles
		{
			get
			{
				Age();
				return live.ToArray();
			}
			set
			{
				Age();
				live = new List<Particle>(value);
			}
		}

		public void Emit(int count)
		{
			Age();
			for (int i = 0; i < count; i++)
			{
				live.Add(new Particle { position = transform.position, energy = maxEnergy });
			}
		}

		public void ClearParticles()
		{
			live.Clear();
		}

		void Age()
		{
			float passed = Time.time - lastAged;
			lastAged = Time.time;
			if (passed <= 0f)
			{
				return;
			}
			for (int i = live.Count - 1; i >= 0; i--)
			{
				Particle p = live[i];
				p.energy -= passed;
				if (p.energy <= 0f)
				{
					live.RemoveAt(i);
				}
				else
				{
					live[i] = p;
				}
			}
		}
	}

	public class ParticleRenderer : Renderer
	{
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
