using UnityEngine;
using System.Collections.Generic;

namespace DecalSystem
{
	/// <summary>
	/// Puts decals on a model where the main camera sees a viewport point, keeps them on the bone
	/// they belong to, and hides them.
	/// </summary>
	public class DecalSystem : Singleton<DecalSystem>
	{
		public bool isEnabled = true;
		
		private List<GameObject> m_decals = new List<GameObject>();
		
		public bool GenerateDecal(GameObject model, Transform boneTarget, Vector3 viewportPos, SideDecal side)
		{
			if (!isEnabled)
			{
				return false;
			}
			
			Transform parent = boneTarget != null ? boneTarget : model.transform;
			Transform cam = Camera.main.transform;
			// The decal lies at the depth of its bone, facing the way the camera looks.
			viewportPos.z = Vector3.Dot(parent.position - cam.position, cam.forward);
			
			GameObject decal = new GameObject();
			decal.transform.position = Camera.main.ViewportToWorldPoint(viewportPos);
			decal.transform.forward = cam.forward;
			decal.transform.parent = parent;
			m_decals.Add(decal);
			return true;
		}
		
		public void HideAllDecals()
		{
			foreach (GameObject decal in m_decals)
			{
				if (decal != null)
				{
					decal.SetActive(false);
				}
			}
		}
	}
}
