/*
 * Keeps the single live character. On Start it reads the saved name from PlayerPrefs, falling back
 * to startCharacterName. SetCharacter then instantiates the matching prefab, hands its targets to
 * the weapon controller and announces it through OnChangedCharacterEvent and EventManager. Before
 * a character is replaced, SaveCharacter stores its position, state, strength and timer, and
 * RestoreCharacter later applies them to the new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterChangeController : Singleton<CharacterChangeController>
{	
	public string startCharacterName;
	/// <summary>
	/// Matched by GameObject name; a name with no matching prefab makes SetCharacter do nothing.
	/// </summary>
	public Character[] characterPrefabs;
	
	public struct BoneOrientation
	{
		public Vector3 position;
		public Quaternion rotation;
	}
	
	Dictionary<int, BoneOrientation> m_boneTransforms = new Dictionary<int, BoneOrientation>();
	
	private Character m_currentCharacter;
	public Character CurrentCharacter
	{
    	get
	    {
	        return m_currentCharacter;
	    }
    	
    	set
	    {
	        m_currentCharacter = value;
	    }
	}
	
	private string m_currentCharacterName;
	private float m_characterStregth;
	private int m_delayReestablish;
	private Character.CharState m_previewCharState;
	public static event System.Action<Character> OnChangedCharacterEvent;
	
	private Vector3 m_previewPosition;

	void Start()
	{				
		Load();
	}
		
	void Update()
	{
	}
		
	bool m_isCharacterLoaded;
	public void SetCharacter(string name)
	{
		foreach( Character item in characterPrefabs )
		{
			if( item.name == name )
			{
				// Asking for the current character name again is a no-op.
				if( m_currentCharacterName != name )
				{
					if( m_currentCharacter != null )
					{
						// Captures the outgoing character's state before it is destroyed; its
						// saved ragdoll state decides below whether the new one starts as a
						// ragdoll.
						SaveCharacter(m_currentCharacter);
						m_currentCharacter.Destroy();
					}
					
					GameObject characterGO = (GameObject)Instantiate(item.gameObject);
					Character character = characterGO.GetComponent<Character>();
					
					Singleton<WeaponController>.Instance.targetHead = character.targetHead;
					Singleton<WeaponController>.Instance.targetShowWeapon = character.targetShowWeapon;
					Singleton<WeaponController>.Instance.targetWeapon = character.targetWeapon;
					Singleton<WeaponController>.Instance.character = character;
					
					if( m_currentCharacter != null )
					{
						if( m_previewCharState == Character.CharState.CS_RAGDOLL_DRAG
						 	|| m_previewCharState == Character.CharState.CS_RAGDOLL_FREE )
						{
							character.isStartStateRagdoll = true;
						}
					}
					
					m_boneTransforms.Clear();
	
					m_currentCharacterName = name;
					m_currentCharacter = character;
					
					// Listeners such as the camera and clothes controllers get the new character
					// here, before EventManager's listeners.
					if( OnChangedCharacterEvent != null )
					{
						OnChangedCharacterEvent(m_currentCharacter);
					}
					
					EventManager.NotifyLoadedCharacter(m_currentCharacter);
				}
				
				break;
			}
		}
	}
	
	public void Load()
	{		
		string characterName = PlayerPrefs.GetString("characterName", startCharacterName);
		SetCharacter(characterName);
	}
	
	public void SaveCharacter(Character character)
	{
		m_previewPosition = character.CharacterPosition;
		m_previewCharState = m_currentCharacter.charState;
		m_characterStregth = m_currentCharacter.currStrength;
		m_delayReestablish = m_currentCharacter.guiTimer.currSecond;
	}
	
	/// <summary>
	/// The first call only sets m_isCharacterLoaded, so the first character keeps its own state.
	/// Later calls move the character to the saved x, corrected by ScreenColliders with the ragdoll
	/// border margin, keep its y and z, and restore strength.
	/// </summary>
	public void RestoreCharacter(Character character)
	{
		if( m_isCharacterLoaded )
		{
			float border = character.ragdollToAnimComponent.borderMarginToRelTrans;
			Vector3 restorePosition = Singleton<ScreenColliders>.Instance.CorrectPoisition(m_previewPosition, border, border, 0.0f, 0.0f);
			restorePosition.y = character.transform.position.y;
			restorePosition.z = character.transform.position.z;
			character.transform.position = restorePosition;
		
			// A strength of zero or below also carries over the remaining recovery delay.
			if( m_characterStregth <= 0 )
			{
				character.delayReestablishStregth = m_delayReestablish;
			}
			
			m_currentCharacter.currStrength = m_characterStregth;
		}
		else
		{
			m_isCharacterLoaded = true;
		}
	}
}
