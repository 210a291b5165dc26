using UnityEngine;

namespace DecalSystem
{
	/// <summary>
	/// A point on the model to put a decal on, seen from the side sideDecal, attached to target.
	/// </summary>
	public class DecalTarget : MonoBehaviour
	{
		public SideDecal sideDecal;
		public GameObject model;
		public Transform target;
	}
}
