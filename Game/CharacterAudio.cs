/*
 * Plays every character sound through one AudioSource that is added in Awake, so each new clip
 * replaces the one that is playing. Each play method records the volume it wants in
 * m_currentVolume. The GuiSoundButton toggle can then mute the source to zero and later restore
 * that volume. isPhrasePlay marks that a phrase is playing so that a hit can cut it off.
 */
using UnityEngine;

public class CharacterAudio : MonoBehaviour 
{
	public AudioClip wakeUpClip;
	public AudioClip[] screamClips;
	public AudioClip[] screamDieClips;
	public AudioClip[] phrasesClips;
	public float phrasesVolume = 1.0f;
	
	private AudioSource m_audioSource;
	private bool isPhrasePlay;
	
	private float m_currentVolume;
	
	public AudioSource source  {
		get { return m_audioSource; }
	}

	void Awake () 
	{
    	// Added in Awake so that source is already set before any component's Start or Update uses
    	// it.
    	m_audioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;	
	}
	
	void Start()
	{
		GuiSoundButton.Instance.OnChanges += OnSoundChanges;
	}
	
	void OnSoundChanges(bool _enabled) 
	{
		if (_enabled) {
			// Restores the volume requested by the last play call, not a fixed level.
			m_audioSource.volume = m_currentVolume;
		} else {
			m_audioSource.volume = 0;
		}
	}
	
	public void PlayWakeUp()
	{
		if (isPhrasePlay)
		{
			isPhrasePlay = false;
		}
		
		m_audioSource.clip = wakeUpClip;
		m_currentVolume = 1.0f;
		m_audioSource.volume = m_currentVolume;
		m_audioSource.loop = false;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);
	}
	
	public void PlayHit(bool immediately = false)
	{
		if (isPhrasePlay)
		{
			isPhrasePlay = false;
			// Stopping the phrase here lets the scream below pass the isPlaying check.
			m_audioSource.Stop();
		}
		                                    
		// A scream never interrupts a sound already playing unless immediately is true.
		if (!m_audioSource.isPlaying || immediately)
		{
			int rnd = Random.Range(0, screamClips.Length);
		
			m_audioSource.clip = screamClips[rnd];
			m_currentVolume = 0.4f;
			m_audioSource.volume = m_currentVolume;
			m_audioSource.loop = false;
			Singleton<AudioSystem>.Instance.Play(m_audioSource);

			// Pitch is changed after Play and no other method resets it, so the random pitch
			// carries over to later clips.
			m_audioSource.pitch = Random.Range(0.98f, 1.02f);
		}
	}
	
	public void PlayDie()
	{
		if (isPhrasePlay)
		{
			isPhrasePlay = false;
		}
		
		int rnd = Random.Range(0, screamDieClips.Length);
			
		m_audioSource.clip = screamDieClips[rnd];
		m_currentVolume = 1.0f;
		m_audioSource.volume = m_currentVolume;
		m_audioSource.loop = false;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);

		// Pitch varies by up to 10 percent either way, wider than the 2 percent used for hits.
		m_audioSource.pitch = Random.Range(0.9f, 1.1f);
	}
	
	public void PlayPhrases()
	{
		// An empty phrase list plays nothing and leaves isPhrasePlay unchanged.
		if (phrasesClips.Length > 0)
		{
			int rnd = Random.Range(0, phrasesClips.Length);
			
			m_audioSource.clip = phrasesClips[rnd];
			m_currentVolume = phrasesVolume;
			m_audioSource.volume = m_currentVolume;
			m_audioSource.loop = false;
			Singleton<AudioSystem>.Instance.Play(m_audioSource);
			isPhrasePlay = true;
		}
	}
	
	public void Play(AudioClip clip, bool isLoop = false, float volume = 0.6f)
	{
		m_audioSource.clip = clip;
		m_currentVolume = volume;
		m_audioSource.volume = m_currentVolume;
		m_audioSource.loop = isLoop;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);
	}
}
