// Stand-in for the FinalIK plug-in: IK solvers that hold their target position and weight (nothing is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight;

        public void SetIKPosition(Vector3 position)
        {
            IKPosition = position;
        }

        public void SetIKPositionWeight(float weight)
        {
            IKPositionWeight = Mathf.Clamp01(weight);
        }
    }

    [Serializable]
    public class IKSolverLimb : IKSolver
    {
    }

    [Serializable]
    public class IKSolverLookAt : IKSolver
    {
    }
}
