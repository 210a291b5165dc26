using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind controllers: Instance finds the live object on first use, so it
/// also works from other objects' Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;
	
	public static T Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(T)) as T;
			}
			return m_instance;
		}
	}
}
