/*
 * Dresses the current character in a hat and a skin picked by name from the assets under Resources
 * Clothes/Hats and Clothes/Skins. Whenever the character changes it re-applies the names stored in
 * PlayerPrefs, and on pause or quit it writes the current names back.
 */
using UnityEngine;

public class ClothesController : Singleton<ClothesController>
{
	private Character m_currentCharacter;
	
	private GameObject[] m_hats;
	private CharacterSkin[] m_skins;
	
	private GameObject m_currentHat;
	private CharacterSkin m_currentSkin;
		
	void Awake()
	{
		CharacterChangeController.OnChangedCharacterEvent += OnChangedCharacter;
		
		m_hats = Resources.LoadAll<GameObject>("Clothes/Hats");
		m_skins = Resources.LoadAll<CharacterSkin>("Clothes/Skins");
	}
	
	void OnDestroy()
	{
		CharacterChangeController.OnChangedCharacterEvent -= OnChangedCharacter;
	}
	
	void Start()
	{	
	}
	
	void OnApplicationPause(bool statePause)
	{
		if( statePause )
		{
			Save();
		}
	}
	
	void OnApplicationQuit()
	{
		Save();
	}
	
	/// <summary>
	/// An empty stored name means nothing is applied for that slot.
	/// </summary>
	void OnChangedCharacter(Character character)
	{		
		m_currentCharacter = character;
		
		string hatName = PlayerPrefs.GetString("currentHat", string.Empty);
		if( hatName != string.Empty )
		{
			DressHat(hatName);
		}
		
		string skinName = PlayerPrefs.GetString("currentSkin", string.Empty);
		if( skinName != string.Empty )
		{
			DressSkin(skinName);
		}
	}
		
	GameObject GetHatPrefab(string hatName)
	{
		foreach(GameObject item in m_hats)
		{
			if( item.name == hatName )
			{
				return item;
			}
		}
		
		return null;
	}
	
	CharacterSkin GetSkin(string nameSkin)
	{
		foreach(CharacterSkin item in m_skins)
		{
			if( item.name == nameSkin )
			{
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Replaces any current hat with a new instance parented to the character's hatPivot at zero
	/// local offset and unit scale; the instance is renamed to the prefab name so Save can store
	/// it.
	/// </summary>
	public void DressHat(string hatName)
	{
		UndressHat();
		
		GameObject prefabHat = GetHatPrefab(hatName);
		
		GameObject hat = (GameObject)Instantiate(prefabHat);
		m_currentHat = hat;
		m_currentHat.name = hatName;
		
		hat.transform.parent = m_currentCharacter.hatPivot;
		hat.transform.localPosition = Vector3.zero;
		hat.transform.localRotation = Quaternion.identity;
		hat.transform.localScale = new Vector3(1f, 1f, 1f);
	}
	
	public void UndressHat()
	{
		if( m_currentHat != null )
		{
			Destroy(m_currentHat);
			m_currentHat = null;
		}
	}
		
	/// <summary>
	/// An empty hat name is stored when no hat is worn, so the next load skips it; the skin key is
	/// written only once a skin has been chosen.
	/// </summary>
	void Save()
	{
		string hatName = string.Empty;
		if( m_currentHat != null )
		{
			hatName = m_currentHat.name;
		}
		
		PlayerPrefs.SetString("currentHat", hatName);
		
		if( m_currentSkin != null )
		{
			PlayerPrefs.SetString("currentSkin", m_currentSkin.name);
		}
	}
	
	/// <summary>
	/// Applies the skin's material to the current character and remembers the skin for Save.
	/// </summary>
	public void DressSkin(string skinName)
	{
		CharacterSkin skin = GetSkin(skinName);
		m_currentSkin = skin;
	
		m_currentCharacter.SetMaterial(m_currentSkin.m_material);
	}
}
