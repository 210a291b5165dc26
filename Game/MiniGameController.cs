/*
 * Base hooks a game controller overrides for entering and leaving a mini-game.
 */
using UnityEngine;

public class MiniGameController : MonoBehaviour 
{
	public string name;
	
	public virtual void OnToMiniGame()
	{
		
	}
	
	public virtual void OnOutMiniGame()
	{
		
	}
}
