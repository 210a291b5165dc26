/*
 * Samples the assigned clip onto this object every frame at a manually stepped value, logging each
 * animation state once at start and the value whenever a key changes it.
 */
using UnityEngine;

public class AnimTest : MonoBehaviour
{
	public AnimationClip clip;
	float frame;
	
	void Start ()
	{
		foreach (AnimationState state in animation)
		{
			Debug.Log(state.name + " : " + state.length + " : " + state.speed);
		}
	}
	
	void Update ()
	{
		// Space steps once per press while the arrows step on every frame they are held; the value
		// goes to SampleAnimation as a time in seconds.
		if(Input.GetKeyDown(KeyCode.Space)) {frame++; Debug.Log(frame);}
		if(Input.GetKey(KeyCode.LeftArrow)) {frame--; Debug.Log(frame);}
		if(Input.GetKey(KeyCode.RightArrow)) {frame++; Debug.Log(frame);}
		
		gameObject.SampleAnimation(clip, frame);
	}
}
