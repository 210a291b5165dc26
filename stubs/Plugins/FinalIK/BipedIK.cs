// Stand-in for the FinalIK plug-in: the biped IK component and its solvers (held values, no solving).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class BipedIK : MonoBehaviour
    {
        public BipedIKSolvers solvers = new BipedIKSolvers();

        /// <summary>
        /// Only position weights are zeroed; FinalIK also resets rotation weights and other
        /// settings.
        /// </summary>
        public void SetToDefaults()
        {
            foreach (IKSolver solver in new IKSolver[] { solvers.lookAt, solvers.leftHand, solvers.rightHand, solvers.leftFoot, solvers.rightFoot })
                solver.IKPositionWeight = 0f;
        }
    }

    [Serializable]
    public class BipedIKSolvers
    {
        public IKSolverLookAt lookAt = new IKSolverLookAt();
        public IKSolverLimb leftHand = new IKSolverLimb();
        public IKSolverLimb rightHand = new IKSolverLimb();
        public IKSolverLimb leftFoot = new IKSolverLimb();
        public IKSolverLimb rightFoot = new IKSolverLimb();
    }
}
