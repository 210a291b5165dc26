// Stand-in for the Unity engine: PlayerPrefs (file under persistentDataPath), Resources, TextAsset, Application, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values = new Dictionary<string, object>();

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			s_values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			s_values[key] = value ?? "";
		}

		/// <summary>
		/// Writes each value as a tab-separated line of type tag, escaped key and escaped value in
		/// a text file; Unity keeps prefs in the platform's own store.
		/// </summary>
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_values)
				sb.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			s_values.Clear();
			if (!File.Exists(FilePath))
				return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				int i;
				if (parts[0] == "i" && int.TryParse(parts[2], out i))
					s_values[Unescape(parts[1])] = i;
				else if (parts[0] == "s")
					s_values[Unescape(parts[1])] = Unescape(parts[2]);
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	public class TextAsset : Object
	{
		private byte[] m_bytes;

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get { return WWW.Decode(m_bytes); }
		}
	}

	public static class Resources
	{
		public static string AssetsRoot = "Assets/Resources";
		internal static List<KeyValuePair<string, GameObject>> s_prefabs = new List<KeyValuePair<string, GameObject>>();

		private static string Folder(string folder)
		{
			return (folder ?? "").Replace('\\', '/').Trim('/');
		}

		public static void Register(string folder, GameObject prefab)
		{
			Engine.MarkAsPrefab(prefab);
			s_prefabs.Add(new KeyValuePair<string, GameObject>(Folder(folder), prefab));
		}

		/// <summary>
		/// Reads the file straight from AssetsRoot on disk and never returns a registered prefab;
		/// Unity's Load also gives prefabs, audio and other imported assets.
		/// </summary>
		public static Object Load(string path)
		{
			string full = Path.Combine(AssetsRoot, Folder(path));
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir))
				return null;
			List<string> files = new List<string>(Directory.GetFiles(dir));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
			{
				string n = Path.GetFileName(f);
				if (n == file || n.StartsWith(file + ".") && !n.EndsWith(".meta"))
				{
					// As Unity imports them, a .png is a texture and any other file a text asset.
					if (n.EndsWith(".png"))
					{
						Texture2D texture = new Texture2D(1, 1);
						texture.LoadImage(File.ReadAllBytes(f));
						texture.name = file;
						return texture;
					}
					TextAsset asset = new TextAsset(File.ReadAllBytes(f));
					asset.name = file;
					return asset;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds only prefabs passed to Register under exactly this folder, not files on disk or
		/// subfolders, which Unity's LoadAll includes.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, GameObject> pair in s_prefabs)
			{
				if (pair.Key != Folder(path) || pair.Value == null)
					continue;
				Object item = typeof(T) == typeof(GameObject) ? pair.Value : (Object)pair.Value.GetComponent(typeof(T));
				if (item != null)
					list.Add((T)item);
			}
			return list.ToArray();
		}
	}

	public static class Application
	{
		internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");

		public static string persistentDataPath
		{
			get { return s_persistentDataPath; }
		}

		public static string dataPath
		{
			get { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets"; }
		}

		/// <summary>
		/// Always Android here, whatever the host platform.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static NetworkReachability internetReachability
		{
			get { return Engine.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
			Engine.RaiseOpenedURL(url);
		}

		public static void Quit()
		{
			Console.Out.WriteLine("Application.Quit");
			Engine.RaiseQuitRequested();
		}

		/// <summary>
		/// Saves the PNG of a new 1 by 1 texture, not the screen contents as Unity does.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			Directory.CreateDirectory(persistentDataPath);
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new Texture2D(1, 1).EncodeToPNG());
		}
	}

	public class WWW : IDisposable
	{
		private static HttpClient s_client;
		private readonly long m_frame;
		private readonly Task m_task;
		private byte[] m_bytes;
		private string m_error;
		private Texture2D m_texture;

		public WWW(string url)
		{
			m_frame = Engine.s_totalFrames;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					m_bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				}
				catch (Exception e)
				{
					m_error = "Couldn't open file " + url + ": " + e.Message;
				}
				m_task = Task.CompletedTask;
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				m_task = Fetch(url);
			else
			{
				m_error = "Unsupported URL " + url;
				m_task = Task.CompletedTask;
			}
		}

		private async Task Fetch(string url)
		{
			try
			{
				if (s_client == null)
					s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
				HttpResponseMessage response = await s_client.GetAsync(url).ConfigureAwait(false);
				m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		internal static string Decode(byte[] bytes)
		{
			if (bytes == null)
				return "";
			using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				return reader.ReadToEnd();
		}

		public bool isDone
		{
			get { return m_task.IsCompleted && Engine.s_totalFrames > m_frame; }
		}

		public string error
		{
			get { return isDone ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return isDone && m_bytes != null ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return isDone ? Decode(m_bytes) : ""; }
		}

		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					m_texture.LoadImage(bytes);
				}
				return m_texture;
			}
		}

		/// <summary>
		/// Does nothing, so a running request still finishes; Unity's Dispose aborts the download
		/// and frees its data.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
