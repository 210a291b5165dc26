using UnityEngine;

/// <summary>
/// Destroys its object once, however often Destroy is called.
/// </summary>
public class Destroyer : MonoBehaviour
{
	public bool isDestroyImmediately;

	private bool m_isDestroyed;

	public void Destroy()
	{
		if (m_isDestroyed)
		{
			return;
		}
		m_isDestroyed = true;
		Destroy(gameObject);
	}
}
