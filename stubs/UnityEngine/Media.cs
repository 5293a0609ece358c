// Stand-in for UnityEngine (the engine): textures, audio, Animator and ParticleSystem, holding their values (nothing drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { public int width, height; }

	public class Texture2D : Texture
	{
		byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>
		/// Always returns true and keeps the bytes as given; only PNG data of 24 or more bytes
		/// changes width and height, read big-endian at offsets 16 and 20, whereas Unity decodes
		/// the image.
		/// </summary>
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
			return true;
		}

		/// <summary>
		/// Returns the bytes last given to LoadImage unchanged, else a fixed embedded string's
		/// bytes; Unity encodes the current pixels.
		/// </summary>
		public byte[] EncodeToPNG() => data ?? Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
	}

	public class AudioClip : Object { public float length = 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public void Play() { }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
	}

	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

	public class ParticleSystem : Component
	{
		MinMaxGradient color = new MinMaxGradient(Color.white);
		MinMaxCurve lifetime = new MinMaxCurve(5);
		public bool isPlaying { get; private set; }
		public MainModule main => new MainModule(this);
		public Color startColor { get => color.color; set => color = value; }
		public void Play() => isPlaying = true;

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem p) { ps = p; }
			public MinMaxGradient startColor { get => ps.color; set => ps.color = value; }
			public MinMaxCurve startLifetime { get => ps.lifetime; set => ps.lifetime = value; }
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color c) { mode = ParticleSystemGradientMode.Color; color = colorMin = colorMax = c; }
			public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; color = max; colorMin = min; colorMax = max; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
		}
	}
}
