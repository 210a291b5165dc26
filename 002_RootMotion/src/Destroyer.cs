using UnityEngine;

/// <summary>
/// Destroys its object once, however often Destroy is called.
/// </summary>
public class Destroyer : MonoBehaviour
{
	public bool isDestroyImmediately;
	// Used when isDestroyImmediately is false.
	public float delay = 1.0f;

	private bool m_isDestroyed;

	public void Destroy()
	{
		if (m_isDestroyed)
			return;
		m_isDestroyed = true;

		if (isDestroyImmediately)
			Destroy(gameObject);
		else
			Invoke("DestroyDelayed", delay);
	}

	private void DestroyDelayed()
	{
		Destroy(gameObject);
	}
}
