// Stand-in for the Unity engine: renderers, materials, textures (blank PNG), audio, animation and particle playback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Material : Object
	{
		public Texture mainTexture;

		public Material()
		{
		}
	}

	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;
	}

	public class Texture2D : Texture
	{
		private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] s_crcTable;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		/// <summary>
		/// Only the PNG signature, the IHDR tag and the width and height are read, and no pixels
		/// are kept, so JPG data returns false; Unity's LoadImage decodes PNG or JPG pixels into
		/// the texture.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
			{
				return false;
			}
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != s_signature[i])
				{
					return false;
				}
			}
			if (Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
			{
				return false;
			}
			m_width = ReadInt(data, 16);
			m_height = ReadInt(data, 20);
			return true;
		}

		/// <summary>
		/// Always yields an opaque white image of the texture's size, at least 1 by 1, whatever was
		/// loaded; Unity encodes the texture's actual pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(m_width, 1);
			int h = Math.Max(m_height, 1);
			byte[] header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8;
			header[9] = 6;
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int i = 1; i < row.Length; i++)
				{
					row[i] = 255;
				}
				for (int y = 0; y < h; y++)
				{
					zlib.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(s_signature, 0, s_signature.Length);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
			WriteInt(chunk, 8 + data.Length, (int)Crc(chunk, 4, 4 + data.Length));
			stream.Write(chunk, 0, chunk.Length);
		}

		private static uint Crc(byte[] data, int offset, int count)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		private static int ReadInt(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteInt(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}
	}

	public class AudioClip : Object
	{
		private float m_length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			m_length = length;
		}

		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float pitch = 1f;
		/// <summary>
		/// Stored but never acted on in this stub: a source stays silent until Play is called,
		/// whereas Unity starts the clip when the object is enabled.
		/// </summary>
		public bool playOnAwake = true;
		private bool m_playing;
		private float m_startTime;

		public bool isPlaying
		{
			get
			{
				if (!m_playing || clip == null)
				{
					return false;
				}
				return loop || Time.time - m_startTime < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
			}
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}

	public class AnimationClip : Object
	{
		private float m_length;
		private bool m_loop;

		public AnimationClip(string name, float length, bool loop)
		{
			this.name = name;
			m_length = length;
			m_loop = loop;
		}

		public float length { get { return m_length; } }
		public bool isLooping { get { return m_loop; } }
	}

	public class AnimationState
	{
		private AnimationClip m_clip;
		private string m_name;
		private float m_speed = 1f;
		private float m_baseTime;
		private float m_startTime;
		private bool m_playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_clip = clip;
			m_name = name;
		}

		internal AnimationState Copy()
		{
			return (AnimationState)MemberwiseClone();
		}

		public string name { get { return m_name; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }

		private float RawTime
		{
			get { return m_playing ? m_baseTime + (Time.time - m_startTime) * m_speed : m_baseTime; }
		}

		private bool Ended
		{
			get { return m_playing && (m_clip == null || !m_clip.isLooping) && RawTime >= length; }
		}

		public float time
		{
			get { return Ended ? 0f : RawTime; }
			set
			{
				m_baseTime = value;
				m_startTime = Time.time;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				m_baseTime = RawTime;
				m_startTime = Time.time;
				m_speed = value;
			}
		}

		public bool enabled
		{
			get { return m_playing && !Ended; }
			set
			{
				m_baseTime = RawTime;
				m_startTime = Time.time;
				m_playing = value;
			}
		}

		internal void Play()
		{
			m_baseTime = 0f;
			m_startTime = Time.time;
			m_playing = true;
		}

		internal void Stop()
		{
			m_baseTime = 0f;
			m_playing = false;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		private List<AnimationState> m_states = new List<AnimationState>();
		private int m_statesOwner;

		private List<AnimationState> States()
		{
			int self = RuntimeHelpers.GetHashCode(this);
			if (m_statesOwner != self)
			{
				List<AnimationState> states = new List<AnimationState>();
				foreach (AnimationState state in m_states)
				{
					states.Add(state.Copy());
				}
				m_states = states;
				m_statesOwner = self;
			}
			return m_states;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = States();
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName));
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState state in States())
			{
				if (state != target)
				{
					state.Stop();
				}
			}
			target.Play();
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			// The fade length is ignored and the clip switches at once, stopping the others; Unity
			// blends the weights over fadeLength seconds.
			Play(animation);
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.Stop();
			}
		}

		public void Stop()
		{
			foreach (AnimationState state in States())
			{
				state.Stop();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States()).GetEnumerator();
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		private bool m_playing;
		private float m_startTime;

		public bool isPlaying
		{
			get { return m_playing && (loop || Time.time - m_startTime < duration); }
		}

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		// Play On Awake, Unity's default: a system starts when its object comes alive (instantiated or activated).
		private void OnEnable()
		{
			Play(false);
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			m_playing = true;
			m_startTime = Time.time;
			if (withChildren)
			{
				ForChildren(transform, true);
			}
		}

		/// <summary>
		/// Playback simply ends here; Unity's default Stop keeps already emitted particles alive
		/// until they die, so IsAlive can stay true after Stop there but not in this stub.
		/// </summary>
		public void Stop(bool withChildren)
		{
			m_playing = false;
			if (withChildren)
			{
				ForChildren(transform, false);
			}
		}

		public bool IsAlive(bool withChildren)
		{
			return isPlaying || (withChildren && AnyAlive(transform));
		}

		private static bool AnyAlive(Transform parent)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				ParticleSystem child = parent.GetChild(i).GetComponent<ParticleSystem>();
				if (child != null ? child.IsAlive(true) : AnyAlive(parent.GetChild(i)))
				{
					return true;
				}
			}
			return false;
		}

		private static void ForChildren(Transform parent, bool play)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				ParticleSystem child = parent.GetChild(i).GetComponent<ParticleSystem>();
				if (child != null)
				{
					if (play)
					{
						child.Play(true);
					}
					else
					{
						child.Stop(true);
					}
				}
				else
				{
					ForChildren(parent.GetChild(i), play);
				}
			}
		}
	}
}
