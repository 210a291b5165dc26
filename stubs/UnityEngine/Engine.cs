// Stand-in for the Unity engine: the player loop the host drives (frames, messages, Invoke, coroutines, Destroy, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		public static event Action<string> OpenedURL;
		public static event Action QuitRequested;
		public static event Action<string> Logged;
		public static bool InternetReachable = true;

		internal static int s_world;
		internal static long s_totalFrames;
		internal static bool s_loading;
		internal static bool s_inGUI;
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Object> s_destroyQueue = new List<Object>();
		internal static List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		private static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal class PendingInvoke
		{
			internal MonoBehaviour m_target;
			internal string m_method;
			internal double m_time;

			internal PendingInvoke(MonoBehaviour target, string method, double time)
			{
				m_target = target;
				m_method = method;
				m_time = time;
			}
		}

		public static void Reset(string persistentDataPath)
		{
			s_world++;
			s_objects.Clear();
			s_destroyQueue.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_loading = false;
			Time.Reset();
			Input.Reset();
			GUI.BeginFrame();
			Physics.ResetState();
			Resources.s_prefabs.Clear();
			Screen.width = 960;
			Screen.height = 640;
			InternetReachable = true;
			Application.s_persistentDataPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(Application.s_persistentDataPath);
			PlayerPrefs.Load();
			ResetStatics();
		}

		private static void ResetStatics()
		{
			HashSet<Type> types = new HashSet<Type>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				string n = a.GetName().Name;
				if (n != "Assembly-CSharp" && n != "Plugins")
					continue;
				Type[] all;
				try
				{
					all = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					all = Array.FindAll(e.Types, x => x != null);
				}
				foreach (Type t in all)
				{
					for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					{
						string bn = bt.Assembly.GetName().Name;
						if ((bn == "Assembly-CSharp" || bn == "Plugins") && !bt.ContainsGenericParameters && !bt.IsDefined(typeof(CompilerGeneratedAttribute), false))
							types.Add(bt);
					}
				}
			}
			foreach (Type t in types)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral && !f.IsInitOnly)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				}
			}
			foreach (Type t in types)
			{
				if (t.TypeInitializer == null)
					continue;
				DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
				ILGenerator il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, t.TypeInitializer);
				il.Emit(OpCodes.Ret);
				try
				{
					rerun.Invoke(null, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		public static void LoadScene(Action build)
		{
			s_loading = true;
			try
			{
				build();
			}
			finally
			{
				s_loading = false;
			}
			List<Component> all = LiveComponents();
			foreach (Component c in all)
				Awake(c);
			foreach (Component c in all)
				Sync(c);
		}

		public static void MarkAsPrefab(GameObject root)
		{
			root.m_prefab = true;
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void RunSeconds(float s)
		{
			RunFrames((int)Math.Ceiling(s / FrameTime - 0.001));
		}

		public static void Frame()
		{
			Time.Advance();
			s_totalFrames++;
			Input.BeginFrame();
			GUI.BeginFrame();
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (Component c in LiveComponents())
				{
					if (c.m_enabledState && !c.m_started)
					{
						c.m_started = true;
						any = true;
						Send(c, "Start");
					}
				}
				if (!any)
					break;
			}
			// FixedUpdate and the physics step run once per frame here, before Update, with that
			// frame's deltaTime, and are skipped while timeScale is zero; Unity runs FixedUpdate
			// zero or more times per frame on its own fixed timestep.
			if (Time.timeScale > 0f)
			{
				Broadcast("FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			Broadcast("Update");
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate");
			s_inGUI = true;
			try
			{
				// OnGUI is sent once per frame here, so GUI.Button sees each ended touch in that
				// single call; Unity calls OnGUI several times per frame, once per GUI event.
				Broadcast("OnGUI");
			}
			finally
			{
				s_inGUI = false;
			}
			ProcessDestroys();
			Input.EndFrame();
		}

		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		// Like the mobile players, prefs are written when the app goes to the background, where it may be killed.
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused, true);
			if (paused)
				PlayerPrefs.Save();
		}

		internal static List<T> Active<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in s_objects)
			{
				if (!IsLive(go))
					continue;
				foreach (Component c in go.m_components)
				{
					if (c is T && c.Alive)
						list.Add((T)c);
				}
			}
			return list;
		}

		internal static List<Object> Find(Type type, bool firstOnly)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (!IsLive(go))
					continue;
				if (type.IsInstanceOfType(go))
					list.Add(go);
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && c.Alive)
						list.Add(c);
				}
				if (firstOnly && list.Count > 0)
					break;
			}
			return list;
		}

		internal static void Log(string line)
		{
			Console.Out.WriteLine(line);
			if (Logged != null)
				Logged(line);
		}

		internal static void RaiseOpenedURL(string url)
		{
			if (OpenedURL != null)
				OpenedURL(url);
		}

		internal static void RaiseQuitRequested()
		{
			if (QuitRequested != null)
				QuitRequested();
		}

		internal static bool IsLive(GameObject go)
		{
			return go != null && go.Alive && go.activeInHierarchy && !go.IsTemplate;
		}

		private static List<Component> LiveComponents()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in s_objects)
			{
				if (IsLive(go))
					list.AddRange(go.m_components);
			}
			return list;
		}

		private static void Collect(GameObject go, List<Component> list)
		{
			list.AddRange(go.m_components);
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.gameObject, list);
		}

		internal static void Refresh(GameObject go)
		{
			if (s_loading || go is null)
				return;
			List<Component> list = new List<Component>();
			Collect(go, list);
			foreach (Component c in list)
				Awake(c);
			foreach (Component c in list)
				Sync(c);
		}

		internal static void Refresh(Component c)
		{
			if (s_loading || c.m_gameObject is null)
				return;
			Awake(c);
			Sync(c);
		}

		private static void Awake(Component c)
		{
			if (!c.m_awoken && c.Alive && IsLive(c.m_gameObject))
			{
				c.m_awoken = true;
				Send(c, "Awake");
			}
		}

		private static void Sync(Component c)
		{
			GameObject go = c.m_gameObject;
			bool live = IsLive(go);
			bool on = c.m_awoken && c.Alive && live && (!(c is Behaviour) || ((Behaviour)c).m_enabled);
			if (on != c.m_enabledState)
			{
				c.m_enabledState = on;
				Send(c, on ? "OnEnable" : "OnDisable");
			}
			if (!live && c is MonoBehaviour)
				StopCoroutines((MonoBehaviour)c);
		}

		private static void Broadcast(string message)
		{
			foreach (Component c in LiveComponents())
			{
				if (c.m_enabledState && c.m_started)
					Send(c, message);
			}
		}

		private static void SendToAll(string message, object arg, bool hasArg)
		{
			foreach (Component c in LiveComponents())
			{
				if (c.m_awoken && c.Alive)
					Call(c, FindMethod(c.GetType(), message, hasArg ? 1 : 0), arg, hasArg);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (s_methods.TryGetValue((type, name, parameters), out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
			}
			s_methods[(type, name, parameters)] = found;
			return found;
		}

		internal static void Send(Component c, string message)
		{
			Call(c, FindMethod(c.GetType(), message, 0), null, false);
		}

		internal static object Call(object target, MethodInfo m, object arg, bool hasArg)
		{
			if (m == null)
				return null;
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			if (IsLive(go))
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (!c.Alive)
						continue;
					MethodInfo m = null;
					if (hasArg)
					{
						m = FindMethod(c.GetType(), name, 1);
						if (m != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
							m = null;
					}
					if (m == null)
						m = FindMethod(c.GetType(), name, 0);
					if (m == null)
						continue;
					received = true;
					Call(c, m, arg, hasArg);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		private static void RunInvokes()
		{
			List<PendingInvoke> due = s_invokes.FindAll(i => i.m_time <= Time.s_time + 1e-5);
			due.Sort((a, b) => a.m_time.CompareTo(b.m_time));
			foreach (PendingInvoke i in due)
			{
				if (!s_invokes.Remove(i) || !i.m_target.Alive)
					continue;
				MethodInfo m = FindMethod(i.m_target.GetType(), i.m_method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.m_target.GetType().Name + "." + i.m_method + " couldn't be called.");
				Call(i.m_target, m, null, false);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
				return null;
			if (!IsLive(owner.gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, method);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			bool more;
			co.m_running = true;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			co.m_running = false;
			if (co.m_done)
			{
				Dispose(co);
				return;
			}
			if (!more)
			{
				Finish(co);
				foreach (Coroutine waiter in s_coroutines.ToArray())
				{
					if (ReferenceEquals(waiter.m_wait, co) && !waiter.m_done && IsLive(waiter.m_owner.gameObject))
					{
						waiter.m_wait = null;
						Step(waiter);
					}
				}
				return;
			}
			// Any yielded value other than a Coroutine, WWW or WaitForSeconds, WaitForEndOfFrame
			// included, resumes in the next frame's coroutine pass after Update; Unity resumes
			// WaitForEndOfFrame later in the same frame and WaitForFixedUpdate after the next
			// FixedUpdate.
			object y = co.m_routine.Current;
			co.m_wait = y is Coroutine || y is WWW ? y : null;
			co.m_waitFrame = s_totalFrames + 1;
			co.m_waitTime = y is WaitForSeconds ? Time.s_time + ((WaitForSeconds)y).m_seconds : -1;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					continue;
				if (!co.m_owner.Alive || !IsLive(co.m_owner.gameObject))
				{
					StopCoroutine(co);
					continue;
				}
				if (co.m_wait is Coroutine && !((Coroutine)co.m_wait).m_done)
					continue;
				if (co.m_wait is WWW && !((WWW)co.m_wait).isDone)
					continue;
				if (s_totalFrames < co.m_waitFrame || co.m_waitTime >= 0 && Time.s_time + 1e-5 < co.m_waitTime)
					continue;
				Step(co);
			}
		}

		private static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
			if (!co.m_running)
				Dispose(co);
		}

		private static void Dispose(Coroutine co)
		{
			IDisposable d = co.m_routine as IDisposable;
			if (d == null)
				return;
			try
			{
				d.Dispose();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (!co.m_done)
				Finish(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_owner, owner))
					StopCoroutine(co);
			}
		}

		private static void ProcessDestroys()
		{
			while (s_destroyQueue.Count > 0)
			{
				List<Object> batch = new List<Object>(s_destroyQueue);
				s_destroyQueue.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
				s_objects.RemoveAll(g => g.m_destroyed);
			}
		}

		private static void DestroyNow(Object o)
		{
			if (!o.Alive)
				return;
			List<Component> list = new List<Component>();
			GameObject go = o as GameObject;
			if (go is not null)
				Collect(go, list);
			else if (o is Component && !(o is Transform))
				list.Add((Component)o);
			foreach (Component c in list)
			{
				if (c.m_enabledState)
				{
					c.m_enabledState = false;
					Send(c, "OnDisable");
				}
			}
			foreach (Component c in list)
			{
				if (c.m_awoken && c.Alive)
					Send(c, "OnDestroy");
			}
			foreach (Component c in list)
			{
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				if (c is MonoBehaviour)
					StopCoroutines((MonoBehaviour)c);
				if (c is Transform)
					c.m_gameObject.m_destroyed = true;
			}
			if (go is not null)
			{
				Transform parent = go.m_transform.m_parent;
				if (parent is not null)
					parent.m_children.Remove(go.m_transform);
			}
			else if (!(o is Component))
				o.m_destroyed = true;
		}
	}
}
