/*
 * Drives a short FinalIK impact reaction for one limb. PlayImpact moves the limb's IK target away
 * from the hit direction. iTween then ramps the solver's position weight up to 0.5 and, when that
 * finishes, back down to 0. The static m_activeBones list is shared by all instances, so only one
 * impact per ImpactType can play at a time. ClearActiveBones aborts every reaction that is
 * running. All instances share one BipedIK found in the scene, and the tween arguments built in
 * Start are reused for both ramps, so Start must run before PlayImpact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using RootMotion.FinalIK;

public class CharacterBoneIK : MonoBehaviour 
{	
    public enum ImpactType
	{
        LEFT_HAND,
        RIGHT_HAND,
        BODY,
        LEFT_LEG,
        RIGHT_LEG,
        HEAD
	};	
	
	public ImpactType m_impatType = ImpactType.LEFT_HAND;
	public Transform m_target;
	public float m_weightPosition = 1;
	public float m_time = 0.15f;
	public Vector3 m_offsetPosition = Vector3.zero;
	
	/// <summary>
	/// Shared by every instance. A bone stays listed from PlayImpact until its weight returns to
	/// zero or ClearActiveBones runs.
	/// </summary>
	private static List<CharacterBoneIK> m_activeBones = new List<CharacterBoneIK>();	
	public bool IsIKPlaying {
		get { return m_isIKPlaying; }
	}
	private bool m_isIKPlaying;	// is playing animation
	
	private Vector3 m_ikSourcePosition;
	private Vector3 m_ikPosition;
	
	/// <summary>
	/// False while the weight is rising and true while it is falling, so OnWeightComplete knows
	/// which ramp just ended.
	/// </summary>
	private bool m_isIncreaseWeightCompleted;
	
	private static BipedIK m_bipedIK;	// FinalIK bipedic character
    private static BipedIK Biped
    {
        get
        {
            if (m_bipedIK == null)
            {
                // Looked up once and cached in a static field for all instances.
                m_bipedIK = FindObjectOfType<BipedIK>();
            }
            return m_bipedIK;
        }
	}
	
	private IKSolverLimb m_solverLimb; // related from impact type
	private IKSolver m_currentSolver; 
	
	private Hashtable m_args;
	
	void Start()
	{
		switch (m_impatType)
		{
			// BODY sets no solver, so PlayImpact ignores it.
			case ImpactType.BODY:
				break;
			case ImpactType.HEAD:
				m_currentSolver = Biped.solvers.lookAt;
				break;
			case ImpactType.LEFT_HAND:
				m_currentSolver = Biped.solvers.leftHand;
				break;
			case ImpactType.RIGHT_HAND:
				m_currentSolver = Biped.solvers.rightHand;
				break;
			case ImpactType.LEFT_LEG:
				m_currentSolver = Biped.solvers.leftFoot;
				break;
			case ImpactType.RIGHT_LEG:
				m_currentSolver = Biped.solvers.rightFoot;
				break;
		}
		
		if (m_currentSolver != null)
		{
			m_ikSourcePosition = m_currentSolver.IKPosition;
		}

        if (m_target == null)
        {
            // Without an explicit target, the bone's own position is used.
            m_target = transform;
        }

        // The from and to values are overwritten before each tween, and each ramp lasts m_time, so
        // a full reaction takes about twice m_time (0.3 s by default).
        m_args = iTween.Hash("from", 0f,
                            "to", 1.0f,
                            "easetype", iTween.EaseType.linear,
                            "time", m_time,
                            "onupdate", "OnWeightUpdate",
                            "onupdatetarget", gameObject,
                            "oncomplete", "OnWeightComplete",
                            "oncompletetarget", gameObject);
	}

    public static void SetBipedToDefaults()
    {
        Biped.SetToDefaults();
    }

    public static void ClearActiveBones()
    {
        // Stops the weight tweens still running and zeroes the weights at once.
        m_activeBones.ForEach(b =>
        {
            iTween.Stop(b.gameObject);
            // Safe to dereference because PlayImpact adds only bones that have a solver.
            b.m_currentSolver.SetIKPositionWeight(0.0f);
            b.m_isIKPlaying = false;
            b.m_isIncreaseWeightCompleted = false;
        });
        m_activeBones.Clear();
    }

    public void PlayImpact(Vector3 direction)
	{	
        if (m_isIKPlaying == false && IsActiveImpact(m_impatType) == false && m_currentSolver != null)
        {
            m_ikPosition = m_target.position;
            // For example, with direction (1,0,0) and m_weightPosition 1, the target moves one
            // unit along negative x before the offset is added.
            m_ikPosition += (direction * -m_weightPosition);
            m_ikPosition += m_offsetPosition;

            m_currentSolver.SetIKPosition(m_ikPosition);
            
            // Starting from the current weight keeps the ramp continuous if the weight was not
            // zero.
            m_args["from"] = m_currentSolver.IKPositionWeight;
            m_args["to"] = 0.5f;
            iTween.ValueTo(gameObject, m_args);
            
            m_isIncreaseWeightCompleted = false;

            m_isIKPlaying = true;
            m_activeBones.Add(this);
        }
	}

    private bool IsActiveImpact(ImpactType impactType)
    {
        foreach (var impact in m_activeBones)
        {
            if (impactType == impact.m_impatType)
            {
                return true;
            }
        }
        return false;
    }

	private void OnWeightUpdate(float val)
	{
		// Called by iTween on each tween update through the onupdate message.
		m_currentSolver.SetIKPositionWeight(val);
	}
	
	private void OnWeightComplete()
	{
        // The second completion, after the fall, ends the reaction and frees its impact type for
        // the next hit.
        if (m_isIncreaseWeightCompleted)
        {
            m_currentSolver.SetIKPositionWeight(0.0f);
            m_isIKPlaying = false;
            m_isIncreaseWeightCompleted = false;
            m_activeBones.Remove(this);
        }
        else
        {
            // The first completion, after the rise, starts the fall from the current weight to
            // zero.
            m_args["from"] = m_currentSolver.IKPositionWeight;
            m_args["to"] = 0.0f;
            iTween.ValueTo(gameObject, m_args);

            m_isIncreaseWeightCompleted = true;
        }
	}
}
