// Stand-in for the Unity engine's plain components and assets (Sprite, SpriteRenderer, Renderer and
// Material, Collider2D, BoxCollider2D, Animator, ParticleSystem, Light, AudioClip, AudioSource,
// AudioMixerGroup, Texture2D): they keep their values; there is no renderer, physics or speaker.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>A named placeholder for a picture.</summary>
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Material
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color value) => colors[name] = value;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; } = new Material();
		public string sortingLayerName { get; set; }
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public bool flipX { get; set; }
		public Vector2 size { get; set; } = new Vector2(1, 1);
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1, 1);
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Play does nothing in this stub; Unity starts emitting particles.
		/// </summary>
		public void Play() { }
	}

	public class Light : Behaviour
	{
		public float range { get; set; } = 10;
	}

	/// <summary>A named placeholder for a sound.</summary>
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public enum TextureFormat { RGB24 = 3 }

	public class Texture2D : Object
	{
		readonly int width, height;
		readonly byte[] pixels;

		/// <summary>
		/// The format and mipChain arguments are ignored: pixels are always kept as three bytes
		/// each, as RGB24 lays them out, and no mipmaps are made.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}

		/// <summary>Nothing is rendered here, so the screen's pixels read as black.</summary>
		public void ReadPixels(Rect source, int destX, int destY) => Array.Clear(pixels);

		/// <summary>
		/// Apply does nothing here, where Unity uploads the pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		/// <summary>A real PNG of the texture's pixels (8-bit RGB, unfiltered rows, zlib-compressed).</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(pixels, y * width * 3, width * 3);
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				body[i] = (byte)type[i];
			}
			data.CopyTo(body, 4);
			var word = new byte[4];
			BigEndian(word, 0, (uint)data.Length);
			png.Write(word);
			png.Write(body);
			BigEndian(word, 0, Crc32(body));
			png.Write(word);
		}

		static uint Crc32(byte[] bytes)
		{
			uint crc = 0xffffffff;
			foreach (var b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return ~crc;
		}

		static void BigEndian(byte[] buffer, int offset, uint value)
		{
			for (int i = 0; i < 4; i++)
			{
				buffer[offset + i] = (byte)(value >> (24 - 8 * i));
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
