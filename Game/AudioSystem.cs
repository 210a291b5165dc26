using UnityEngine;

/// <summary>
/// Every sound of the game starts here, and nothing plays while the sound is switched off.
/// </summary>
public class AudioSystem : Singleton<AudioSystem>
{
	private bool m_isEnabled = true;

	public bool IsEnabled
	{
		get { return m_isEnabled; }
		set { m_isEnabled = value; }
	}

	public void Play(AudioSource source)
	{
		if (m_isEnabled)
		{
			source.Play();
		}
	}

	public void Play(AudioSource source, bool isRestart, bool isLoop)
	{
		source.loop = isLoop;
		if (isRestart || !source.isPlaying)
		{
			Play(source);
		}
	}
}
