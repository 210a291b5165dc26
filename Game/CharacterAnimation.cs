/*
 * Plays random idle animations on the character and tracks how long it has been idle. PlayAnim
 * picks a clip, starts its sound and enables Update. When a loop clip exists, Update moves through
 * three phases: start clip, loop clip for a random 4 to 10 seconds, then end clip. InitDefault
 * then returns the character to idle and disables the component. The clip and audio arrays are all
 * indexed by m_currentIndexClip, so each must have at least as many entries as rndClips.
 * IsReachedTime reports when nothing is playing and the random wait set by InitTime has passed.
 */
using UnityEngine;

public class CharacterAnimation : Singleton<CharacterAnimation>
{
	public AnimationClip[] rndClips;
	public AnimationClip[] rndLoopClips;
	public AnimationClip[] rndEndClips;
	
	/// <summary>
	/// Index into rndClips of the talking clip, which also plays a spoken phrase; a negative value
	/// turns talking off.
	/// </summary>
	public int talkIndex;
	
	public AudioClip[] audioClips;
	public AudioClip[] audioLoopClips;
	public AudioClip[] audioEndClips;
	
	private AnimationClip m_currentClip;
	private int m_currentIndexClip;
	
	private float m_startTime;
	private float m_minTime;
	
	private bool m_isThreePhaseClip;
	private int m_clipPhase;
	private float m_startTimeLoopClip;
	private float m_timeLoopClip;
	
	private Character m_character;
	private CharacterAudio m_characterAudio;
	
	private bool m_isPlayPhrase;
		
	void Start()
	{
		InitTime();
		
		m_character = GetComponent<Character>();
		m_characterAudio = GetComponent<CharacterAudio>();
		
		if (talkIndex >= 0)
		{
			// Assumes talkIndex is inside rndClips.
			animation[rndClips[talkIndex].name].speed = 1.6f;
		}
	}
	
	void Update ()
	{
		if (m_currentClip != null)
		{
			AnimationState state = animation[m_currentClip.name];
			
			// A single-phase clip also ends once its time passes its length. Three-phase clips are
			// judged only by IsPlaying, since their loop phase runs past its length.
			if (!animation.IsPlaying(m_currentClip.name) || 
				(state.time > state.length && !m_isThreePhaseClip))
			{
				// Reached when a single-phase clip ends or an end clip (phase 2) ends.
				if (!m_isThreePhaseClip || m_clipPhase == 2)
				{
					InitDefault();
				}
				else if (m_clipPhase == 0)
				{
					m_clipPhase = 1;
					m_currentClip = rndLoopClips[m_currentIndexClip];
					animation.Play(m_currentClip.name);
					
					m_startTimeLoopClip = Time.time;
					// The loop phase lasts a random time from 4 to 10 seconds, checked below
					// against m_startTimeLoopClip.
					m_timeLoopClip = Random.Range(4.0f, 10.0f);
					
					if (audioLoopClips[m_currentIndexClip] != null)
					{
						m_characterAudio.Play(audioLoopClips[m_currentIndexClip], true, 0.6f);				
					}
				}
			}
			else
			{
				// The talk clip ends as soon as its phrase audio stops, even if the animation is
				// still running.
				if (m_isPlayPhrase && !m_characterAudio.source.isPlaying)
				{
					InitDefault();
				}

				if (m_isThreePhaseClip && m_clipPhase == 1 && 
					(Time.time - m_startTimeLoopClip) >= m_timeLoopClip)
				{
					m_clipPhase = 2;
					m_currentClip = rndEndClips[m_currentIndexClip];
					animation.Play(m_currentClip.name);
					
					if (audioEndClips[m_currentIndexClip] != null)
					{
						m_characterAudio.Play(audioEndClips[m_currentIndexClip]);
					}
				}
			}
		}
		else
		{
			// With no clip, Update stops running until PlayAnim enables the component again.
			enabled = false;
		}
	}
	
	public void InitDefault()
	{
		InitTime();	
		
		m_currentClip = null;
		enabled = false;
		m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0.4f);
		m_clipPhase = 0;
		m_isThreePhaseClip = false;
		m_isPlayPhrase = false;
	}
	
	public void PlayAnim()
	{
		int rnd = Random.Range(0, rndClips.Length);
		
		// Random.Range(0,3) returns 0, 1 or 2, so the talk clip is forced one time in three; the
		// uniform pick above can also land on it.
		if (talkIndex >= 0 && Random.Range(0,3) == 1)
		{
			rnd = talkIndex;
		}
		
		// With an empty rndClips, Random.Range(0,0) returns 0 and nothing is played.
		if (rndClips.Length > 0)
		{
			m_currentClip = rndClips[rnd];
			
			animation.CrossFade(m_currentClip.name, 0.25f);
			
			m_currentIndexClip = rnd;
			
			if (m_currentIndexClip == talkIndex)
			{
				m_characterAudio.PlayPhrases();
				m_isPlayPhrase = true;
			}
			
			if (audioClips[m_currentIndexClip] != null)
			{
				m_characterAudio.Play(audioClips[m_currentIndexClip]);
			}
			
			// The presence of a loop clip at this index is what makes the clip three-phase.
			if (rndLoopClips[m_currentIndexClip] != null)
			{
				m_isThreePhaseClip = true;
			}
			else
			{
				m_isThreePhaseClip = false;
			}
			
			m_clipPhase = 0;
			
			enabled = true;
			
			InitTime();
		}
	}
	
	public void Stop()
	{
		if (m_currentClip != null)
		{
			animation.Stop(m_currentClip.name);
			m_characterAudio.source.Stop();
			
			m_currentClip = null;
			enabled = false;
		}
	}
	
	public bool IsPlayAnim()
	{
		if (m_currentClip != null) { return true; }
		else { return false; }
	}
	
	//on timeout game
	public bool IsReachedTime()
	{
		if (m_currentClip == null)
		{
			// True only once m_minTime seconds have passed since the last InitTime with no clip
			// playing.
			if ((Time.time - m_startTime) > m_minTime) { return true; }
			else { return false; }
		}
		return false;
	}
	
		//on timeout game
	public void InitTime(int increase = 0)
	{ 
		m_startTime = Time.time; 
		// The integer overload excludes the maximum: with increase 0 the wait is 6 to 10 seconds,
		// and with increase 2 it is 8 to 12.
		m_minTime = Random.Range(6 + increase, 11 + increase);
	}
}
