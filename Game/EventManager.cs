/*
 * Static event hub. Each Action field starts as an empty lambda, so the Notify methods can invoke
 * it with no subscribers. Publishers call a Notify method and listeners add handlers to the
 * matching On field, as the camera does with OnCreatedBullet.
 */
using UnityEngine;

public class EventManager : Singleton<EventManager>
{
	/// <summary>
	/// Plain public fields rather than events, so any code can also invoke or overwrite them;
	/// assigning null would make the matching Notify throw.
	/// </summary>
	public static System.Action<WeaponBullet> OnCreatedBullet = (WeaponBullet a) => {};
	public static System.Action<string> OnChangedMiniGame = (string a) => {};
	public static System.Action OnLoadedScreenColliders = () => {};
	public static System.Action<Character> OnLoadedCharacter = (Character a) => {};
	public static System.Action<Weapon> OnCreatedJointsWeapon = (Weapon a) => {};
	public static System.Action<Weapon> OnJointsWeaponAttachToScene = (Weapon a) => {};
		
	public static void NotifyLoadedCharacter(Character character)
	{
		OnLoadedCharacter(character);
	}
	
	public static void NotifyCreatedBullet(WeaponBullet bullet)
	{
		OnCreatedBullet(bullet);
	}
	
	public static void NotifyChangedMiniGame(string message)
	{
		OnChangedMiniGame(message);
	}
	
	public static void NotifyLoadedScreenColliders()
	{
		OnLoadedScreenColliders();
	}
	
	public static void NotifyCreatedJointsWeapon(Weapon weapon)
	{		
		OnCreatedJointsWeapon(weapon);
	}
	
	public static void NotifyJointsWeaponAttachToScene(Weapon weapon)
	{
		OnJointsWeaponAttachToScene(weapon);
	}
}
