/*
 * Every half second while enabled, checks whether the particle system and its children are still
 * alive; once none are, it deactivates or destroys the object and stops checking.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	
	public bool OnlyDeactivate;
	
	
	void Start() {
		
	}	
	
	void OnEnable() {
		// Started by name, so it runs again each time the object is re-enabled.
		StartCoroutine("CheckIfAlive");
	}
	IEnumerator CheckIfAlive ()
	{
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if(!particleSystem.IsAlive(true)) {
				if(OnlyDeactivate) {
	                gameObject.SetActiveRecursively(false);
	            } else {
	                Destroy(gameObject);
				}
				break;
			}
		}
	}
}
