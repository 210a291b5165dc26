// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (Invoke, coroutines).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_enabledState;

		internal override string GetName()
		{
			return m_gameObject is not null ? m_gameObject.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (m_gameObject is not null)
				m_gameObject.name = value;
			else
				base.SetName(value);
		}

		public Transform transform
		{
			get { return m_gameObject is not null ? m_gameObject.m_transform : null; }
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public bool active
		{
			get { return m_gameObject.activeInHierarchy; }
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		/// <summary>
		/// Only this overload exists here; Unity's Component.SendMessage also takes a value to pass
		/// to the method.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				Engine.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.s_invokes.Add(new Engine.PendingInvoke(this, methodName, Time.s_time + time));
		}

		public void CancelInvoke(string methodName)
		{
			Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.m_target, this) && i.m_method == methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>
		/// Only parameterless methods are found; Unity's StartCoroutine(string, object) form for
		/// passing one argument is not offered.
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Engine.s_coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_owner, this) && co.m_method == methodName)
					Engine.StopCoroutine(co);
			}
		}
	}
}
