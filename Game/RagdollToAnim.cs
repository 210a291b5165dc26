/*
 * Blends a ragdolled character back into its animated pose by tweening the ragdoll bones toward a
 * pose taken from animClip. Start samples the clip, lets each bone's Tweener compute its target
 * against relativeTransform, and keeps every tweener other than firstTweener and secondTweener in
 * m_tweeners. Play fixes the target x, then runs the chain: first, then second if present, then
 * all the rest together. When all the rest have finished, the bones get their parents back, the
 * character root is moved to the first bone's x and set to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollToAnim : MonoBehaviour 
{
	public AnimationClip animClip;

	public Tweener firstTweener; // Tweener for armature! (this for dict)
	public Tweener secondTweener; // Tweener for armature2! (maybe null)
	
	public Transform relativeTransform; // not ragdoll, hips for animation!
	public float borderMarginToRelTrans = 0.6f;

	public Vector3 offset = Vector3.zero;
	
	private Character m_character;

	//dict for get position and rotation from animationClip
	private struct Orientation 
	{
		public Vector3 position;
		public Quaternion rotation;
	}
	private Dictionary<string, Orientation> m_transformBones =
		new Dictionary<string, Orientation>();
	
	private List<Tweener> m_tweeners = new List<Tweener>();
	
	private int completeTweenerCount;
	
	void Start () 
	{		
		m_character = GetComponent<Character>();
		
		// The clip is sampled at 0.5 s before the Calculate calls, so the tweeners record that
		// pose.
		gameObject.SampleAnimation(animClip, 0.5f);
		
		foreach (Rigidbody rigidbody in m_character.ragdollRigidBodies)
		{
			Tweener tweener = rigidbody.GetComponent<Tweener>();
			if (tweener)
			{
				tweener.Calculate(rigidbody.transform, relativeTransform);
			
				// The first and second tweeners are kept out of m_tweeners, so they are not
				// counted in completeTweenerCount.
				if (tweener != firstTweener && tweener != secondTweener)
				{
					m_tweeners.Add(tweener);
					tweener.OnComplete = OnCompleteTweener;
				}
			}
		}
		
		if (firstTweener)
		{
			firstTweener.Calculate(firstTweener.transform, relativeTransform);
			firstTweener.OnComplete = OnCompleteFirstTweener;
		}
		
		if (secondTweener)
		{
			// The second tweener is calculated relative to its own transform, not to
			// relativeTransform.
			secondTweener.Calculate(secondTweener.transform, secondTweener.transform);
			secondTweener.OnComplete = OnCompleteSecontTweener;
		}

		// Stays disabled until Play; Update does nothing.
		enabled = false;
	}
	
	void Update () 
	{
	}
	
	public void Play()
	{
		enabled = true;
		
		completeTweenerCount = 0;
		
		//make relative transform to center pos, because hips in different pos (x)
		Vector3 relPos = relativeTransform.position;
		
		// The x is first capped at the left bound and then raised to at least the right bound, so
		// the right bound wins where the two conflict.
		float left = Singleton<ScreenColliders>.Instance.bodyLeft.collider.bounds.min.x - borderMarginToRelTrans;
		if (relPos.x > left)
		{
			relPos.x = left;
		}
		
		float right = Singleton<ScreenColliders>.Instance.bodyRight.collider.bounds.max.x + borderMarginToRelTrans;
		if (relPos.x < right)
		{
			relPos.x = right;
		}
		
		// Only x changes. The first and second tweeners get relPos.x directly, while the rest keep
		// their own local x spread around it.
		Vector3 vec = firstTweener.sourcePosition;
		vec.x = relPos.x;
		firstTweener.sourcePosition = vec;

		if (secondTweener != null)
		{
			vec = secondTweener.sourcePosition;
			vec.x = relPos.x;
			secondTweener.sourcePosition = vec;
		}

		foreach (Tweener tweener in m_tweeners)
		{
			vec = tweener.sourcePosition;
			// For example, relPos.x 2 with a local x of -0.3 gives a target x of 1.7.
			vec.x = relPos.x + tweener.localPosition.x;
			tweener.sourcePosition = vec;
		}

		if (firstTweener)
		{
			firstTweener.Play();
		}
	}

	public void OnCompleteFirstTweener()
	{
		if (secondTweener != null)
		{
			secondTweener.Play();
		}
		else
		{
			// With no second tweener, the rest start as soon as the first finishes.
			m_tweeners.ForEach((t) => 
			{
				t.Play();
			});
		}
	}
	
	public void OnCompleteTweener()
	{
		completeTweenerCount++;
		
		// Only the last of the rest to finish runs the final step.
		if (completeTweenerCount >= m_tweeners.Count)
		{
			foreach (Tweener t in m_tweeners)
			{
				t.RetrieveParent();
			}

			firstTweener.RetrieveParent();
			if (secondTweener != null)
			{
				secondTweener.RetrieveParent();
			}
			
			completeTweenerCount = 0;
			
			Vector3 p = m_character.transform.position;
			// Moves the character root to the first bone's x plus offset, so the animated model
			// appears where the ragdoll settled.
			p.x = firstTweener.transform.position.x;
			p += offset;
			m_character.transform.position = p;
			
			m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0);
		}
	}
	
	public void OnCompleteSecontTweener()
	{
		m_tweeners.ForEach((t) => 
		{
			t.Play();
		});
	}
	
	public void Stop()
	{
		// Stops and reparents every tweener without changing the animation state; Play resets
		// completeTweenerCount on the next run.
		firstTweener.Stop();
		firstTweener.RetrieveParent();
		
		if (secondTweener != null)
		{
			secondTweener.Stop();
			secondTweener.RetrieveParent();
		}

		foreach (Tweener t in m_tweeners)
		{
			t.Stop();
			t.RetrieveParent();
		}
	}
}
