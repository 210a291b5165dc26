using UnityEngine;

/// <summary>
/// Static hooks for game-wide events.
/// </summary>
public class EventManager : Singleton<EventManager>
{
	/// <summary>
	/// Each delegate starts as an empty lambda so Notify calls need no null check even with no
	/// subscribers.
	/// </summary>
	public static System.Action<WeaponBullet> OnCreatedBullet = new System.Action<WeaponBullet>((WeaponBullet a) => {});
	public static System.Action<string> OnChangedMiniGame = new System.Action<string>((string a) => {});
	public static System.Action OnLoadedScreenColliders = new System.Action(() => {});
	public static System.Action<Character> OnLoadedCharacter = new System.Action<Character>((Character a) => {});
	public static System.Action<Weapon> OnCreatedJointsWeapon = new System.Action<Weapon>((Weapon a) => {});
	public static System.Action<Weapon> OnJointsWeaponAttachToScene = new System.Action<Weapon>((Weapon a) => {});
		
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
