/*
 * Runs a ragdoll mini-game: the current character hangs from a drag joint that follows the
 * player's touch while pooled weapons and bucks drop from above the screen. OnToMiniGame prepares
 * the character, physics, GUI and pools, then SetGameState drives a countdown into play, where
 * named coroutines spawn items, add score and shorten spawn intervals while FixedUpdate raises
 * fall speed. Weapon hits drain strength shown on a heart slider; at zero, ShowWindowResult
 * converts score to money and animates the totals. Popup, store and heart events pause or resume
 * the shared GameController, and OnOutMiniGame undoes the setup.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;
using System;
using System.IO;
using System.Collections.Generic;

public class RagdollMiniGameController : MiniGameController
{ 
	public enum GameState : int
	{
		GS_DISABLED = 0,
		GS_START_COUNT,
		GS_PLAY,
		GS_PAUSE,
		GS_CONVERT_SCORE_TO_MONEY
	}

	public GuiPopupWindowMiniGame popupWindowMiniGame;
	public GuiPopupWindow popupWindowMessage;
	public GuiPopupWindowScreenshot pupupWindowScreenshot;
	
	public UILabel scoreLabel;
	public UILabel highscoreLabel;
	public UILabel startCountLabel;
	
	/// <summary>
	/// Mass given to the character's head while the mini-game runs; the previous mass is kept in
	/// m_defaulHeadMass and put back in OnOutMiniGame.
	/// </summary>
	public float headMass = 100.0f;
	private float m_defaulHeadMass;	
	
	public JointObject jointObject;
	public Material characterMiniGameMaterial;
	public WeaponFall[] weapons;
	public WeaponFall buck;

	/// <summary>
	/// Tuning values, overwritten by LoadParameters in Awake when the settings resource names them;
	/// any the resource doesn't name keep these inspector values.
	/// </summary>
	public float startSpeed = 1.0f;
	public float maxSpeed = 2.0f;
	public float incrementSpeed = 0.1f;
	public float intervalIncrementSpeed = 0.1f;
	public float startIntervalCreateWeapons = 2.0f;
	public float decrementIntervalCreateWeapons = 0.1f;
	public float minIntervalCreateWeapons = 1.0f;
	
	public float startIntervalCreateBucks = 4.0f;
	public float incrementIntervalCreateBucks = 0.1f;
	public float maxIntervalCreateBucks = 0.2f;
	
	/// <summary>
	/// Score is divided by this with integer division to get extra money at the result, e.g. 950
	/// points with 200 gives 4.
	/// </summary>
	public int convertScoreFactor = 200;
	public float weaponDamage = 10.0f;
	
	/// <summary>
	/// Money added for each buck that touches the character.
	/// </summary>
	public int moneyCount = 10;
	
	public UISlider heartSlider;
	
	public GameObject groundParticle;
	public GameObject buckParticle;
	
	public UILabel resultMoney;
	public UILabel resultScore;
	
	public GameObject[] guiShowObjects;
	public GameObject[] guiHideObjects;
	
	/// <summary>
	/// Runtime copies of the tuning values, reset from the start values when play begins and then
	/// changed by FixedUpdate and IncrementIntervalItemCorontine.
	/// </summary>
	private float m_timeIncreaseSpeed = 0;	
	private float m_itemSpeed = 1.0f;
	private float m_intervalCreateWeapons = 3.0f;
	private float m_intervalCreateBucks = 5.0f;
	
	/// <summary>
	/// True when the character had zero strength on entry, so OnOutMiniGame can hand it back to its
	/// restore state.
	/// </summary>
	private bool m_isZeroStrengthBeforeGame;
	
	/// <summary>
	/// Set while the result window is the end state of a round; it stops a second ShowWindowResult
	/// and tells window and store handlers to return to the result window.
	/// </summary>
	private bool m_isResult = false;
	
	private bool m_isStart = false;
	
	/// <summary>
	/// Money collected this round; ShowWindowResult adds the score bonus and pays it out.
	/// </summary>
	private int m_buckCount = 0;
	private int m_score = 0;
	private Material m_defaultMaterial;
	private WeaponFall[] m_fallWeapons;
	
	private int m_highscore = 0;	
	private string m_highscoreSaveId;
	
	public int Highscore {get {return m_highscore;}}
	
	/// <summary>
	/// Countdown clock: time of the last tick and a counter that runs from 5 down to 0, one step
	/// per second.
	/// </summary>
	private float m_timeStartCount = 0;
	private int m_indexStartCount = 0;
	
	/// <summary>
	/// Update switches on this; it is written only at the end of SetGameState.
	/// </summary>
	private GameState m_gameState = GameState.GS_DISABLED;	
	
	/// <summary>
	/// Pools built in OnToMiniGame and destroyed in OnOutMiniGame; an item's active flag marks it
	/// as in use.
	/// </summary>
	private List<WeaponFall> m_fallWeaponList = new List<WeaponFall>();
	private List<WeaponFall> m_fallBuckList = new List<WeaponFall>();
	
	/// <summary>
	/// Last touch converted to world space; kept between frames so the head keeps being dragged to
	/// it when no finger is down.
	/// </summary>
	private Vector3 m_currentScreenPosition;
	private Vector3 m_currentWorldPosition;
	
	private Character CurrentCharacter {get{return CharacterChangeController.Instance.CurrentCharacter;}}
	private float m_startStrenght;
	private Vector3 m_sourceGravity;
	
	/// <summary>
	/// Particle pools, 4 for collected bucks and 10 for ground hits, filled by CreateItemParticles;
	/// when all are active a new effect is skipped.
	/// </summary>
	private ParticleSystem[] m_hitParticle = new ParticleSystem[4];
	private ParticleSystem[] m_hitGroundParticle = new ParticleSystem[10];
	
	/// <summary>
	/// Spawn origin: the character's x and z with y just above the top screen collider, set in
	/// OnToMiniGame.
	/// </summary>
	private Vector3 m_positionWeapon;
	
	private void Awake()
	{
		// PlayerPrefs key for the best score, which is loaded here and written back only on pause
		// and quit.
		m_highscoreSaveId = "MiniGameRagdollHighscore" ;
		m_highscore = PlayerPrefs.GetInt(m_highscoreSaveId, 0);
		
		// Disabling the component stops Update and FixedUpdate until SetGameState enables it;
		// window handlers also read enabled as whether the mini-game is running.
		this.enabled = false;
		m_gameState = GameState.GS_DISABLED;
		
		popupWindowMiniGame.OnCloseWindow += OnCloseWindowMiniGame;		
		popupWindowMessage.OnCloseWindow += OnCloseWindowMessage;
		popupWindowMiniGame.OnShowWindow += OnShowWindow;		
		popupWindowMessage.OnShowWindow += OnShowWindow;		
				
		// Plain assignment, so this replaces any handler held by the static field rather than
		// adding to it.
		GuiEventer.OnShowPopupWindow = OnShowPopupWindow;		
		
		// Settings are loaded once here, before any round can start, so the start values used by
		// SetGameState come from the resource.
		LoadParameters();
		m_isResult = false;
	}
	
	private void Update()
	{
		switch(m_gameState)
		{
		case GameState.GS_START_COUNT:
			// Trace from SetGameState's 5 with label 3: after 1 s the counter is 4 and the label
			// still reads 3, then 3 shows 2, 2 shows 1, 1 shows START!, and at 0, five seconds in,
			// play begins.
			if(Time.time - m_timeStartCount >= 1.0f)
			{
				m_indexStartCount--;
				m_timeStartCount = Time.time;
				
				if(m_indexStartCount == 3)
				{
					startCountLabel.text = "2";
				}
				else if(m_indexStartCount == 2)
				{
					startCountLabel.text = "1";
				}
				else if(m_indexStartCount == 1)
				{
					startCountLabel.text = "START!";
				}
				else if(m_indexStartCount == 0)
				{
					SetGameState(GameState.GS_PLAY);
				}
			}
			break;
		case GameState.GS_PLAY:
			
			// Dragging stops while the shared game is paused, e.g. when a popup or the store is
			// open.
			if(GameController.Instance.State == GameController.GameState.GS_PLAY)
			{	
				if(!InputController.Instance.isFocus && Input.touchCount > 0)
				{
					m_currentScreenPosition = Input.touches[0].position;
					// ScreenToWorldPoint reads z as the distance from the camera, so the camera's
					// local z is put in before converting.
					m_currentScreenPosition.z = Camera.main.transform.localPosition.z;
					m_currentWorldPosition = Camera.main.ScreenToWorldPoint(m_currentScreenPosition);
				}
				UpdateCharacter(m_currentWorldPosition);
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Raises item fall speed by incrementSpeed every intervalIncrementSpeed seconds and clamps it
	/// at maxSpeed; with 1, 0.1 and 2 it takes ten steps. Items pick the speed up only when
	/// spawned.
	/// </summary>
	private void FixedUpdate()
	{
		if(m_itemSpeed < maxSpeed)
		{
			if(Time.time - m_timeIncreaseSpeed > intervalIncrementSpeed)
			{
				m_timeIncreaseSpeed = Time.time;
				m_itemSpeed+=incrementSpeed;
				if(m_itemSpeed > maxSpeed)
				{
					m_itemSpeed = maxSpeed;
				}
			}
		}
	}
	
	/// <summary>
	/// Every m_intervalCreateWeapons seconds takes a free weapon from the pool and places it at a
	/// random x across the screen colliders, widened by 0.05 each side, 0.2 above the spawn origin.
	/// When the pool is all in use the tick is skipped. The wait is read each loop, so interval
	/// changes apply from the next item.
	/// </summary>
	public IEnumerator CreateWeaponsCorontine()
	{
		while (true) 
		{
			var weapon = GetNotActiveWeapon();
			if(weapon != null)
			{
				weapon.Init();
				weapon.speed = m_itemSpeed;
				var position = m_positionWeapon;
				var min = ScreenColliders.Instance.MinPositionX() - 0.05f;
				var max = ScreenColliders.Instance.MaxPositionX() + 0.05f;
				var rndPositionX = UnityEngine.Random.Range(min,max);
				position.x = rndPositionX;
				position.y+=0.2f;
				weapon.gameObject.transform.position = position;
			}			
			yield return new WaitForSeconds(m_intervalCreateWeapons);
		}
		
	}
	
	/// <summary>
	/// Same as the weapon spawner, but for the buck pool and its own interval.
	/// </summary>
	public IEnumerator CreateBucksCorontine()
	{
		while (true) 
		{
			var weapon = GetNotActiveBuck();
			if(weapon != null)
			{
				weapon.Init();
				weapon.speed = m_itemSpeed;
				var position = m_positionWeapon;
				var min = ScreenColliders.Instance.MinPositionX() - 0.05f;
				var max = ScreenColliders.Instance.MaxPositionX() + 0.05f;
				var rndPositionX = UnityEngine.Random.Range(min,max);
				position.x = rndPositionX;
				position.y+=0.2f;
				weapon.gameObject.transform.position = position;
			}			
			yield return new WaitForSeconds(m_intervalCreateBucks);
		}
		
	}
	
	/// <summary>
	/// Adds one point per resume; WaitForSeconds resumes at most once per frame, so at low frame
	/// rates the score grows slower than 100 per second.
	/// </summary>
	public IEnumerator AccrualScoreCorontine()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.01f);
			int score = m_score + 1;
			SetScore(score);
		}
	}
	
	
	/// <summary>
	/// Once a second shortens the weapon interval by decrementIntervalCreateWeapons down to
	/// minIntervalCreateWeapons, e.g. 2.0 with 0.1 and 1.0 reaches the floor after ten seconds, and
	/// moves the buck interval by incrementIntervalCreateBucks, clamped at maxIntervalCreateBucks.
	/// </summary>
	public IEnumerator IncrementIntervalItemCorontine()
	{
		while (true)
		{
			yield return new WaitForSeconds(1.0f);
			float interval = m_intervalCreateWeapons - decrementIntervalCreateWeapons;
			if(interval < minIntervalCreateWeapons)
			{
				interval = minIntervalCreateWeapons;
			}
			m_intervalCreateWeapons = interval;
			
			interval = m_intervalCreateBucks + incrementIntervalCreateBucks;
			if(interval > maxIntervalCreateBucks)
			{
				interval = maxIntervalCreateBucks;
			}
			m_intervalCreateBucks = interval;
			
		}
	}
	
	/// <summary>
	/// Counts the result labels up from 0, 50 points and 5 money per tick, each clamped to its
	/// total; score 120 shows 50, 100, 120. It ends once both totals are reached, or when
	/// SetGameState stops it by name.
	/// </summary>
	public IEnumerator AccrualResultCorontine()
	{
		var local_score = 0;
		var local_money = 0;
		
		while (true)
		{
			yield return new WaitForSeconds(0.01f);
			
			bool isScoreEnd = false;
			bool isMoneyEnd = false;
			
			local_score +=50;
			if(local_score > m_score)
			{
				local_score = m_score;
				isScoreEnd = true;
			}
			resultScore.text = local_score.ToString();			
			
			local_money+=5;
			if(local_money > m_buckCount)
			{
				isMoneyEnd = true;
				local_money = m_buckCount;
			}
			resultMoney.text = local_money.ToString();
			
			if(isScoreEnd && isMoneyEnd)
			{
				yield break;
			}
		}
		
	}
	
	public void SetScore(int score)
	{
		m_score = score;
		scoreLabel.text = m_score.ToString();
	}
	
	/// <summary>
	/// Destroys every pooled item and empties both lists, so the next OnToMiniGame starts with
	/// fresh pools.
	/// </summary>
	private void FreeAllFallObjects()
	{
		m_fallWeaponList.ForEach(o => 
			{
				o.Destroy();			
			}
			);
		m_fallWeaponList.Clear();
		
		m_fallBuckList.ForEach(o => 
			{
				o.Destroy();			
			}
			);
		m_fallBuckList.Clear();
	}
	
	/// <summary>
	/// Returns all pooled items to the hidden state without destroying them; used on results and
	/// when disabling.
	/// </summary>
	private void HideAllFallObjects()
	{
		m_fallWeaponList.ForEach(o => 
			{
				o.Hide();			
			}
			);
		m_fallBuckList.ForEach(o => 
			{
				o.Hide();			
			}
			);
	}
	
	private void UpdateCharacter(Vector3 worldPosition)
	{
		jointObject.DragToWorldPosition(worldPosition);
	}
	
	/// <summary>
	/// The best score is persisted on quit and when the app is paused, not at the moment it is
	/// beaten.
	/// </summary>
	private void OnApplicationQuit()
	{
		PlayerPrefs.SetInt(m_highscoreSaveId, m_highscore);
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			PlayerPrefs.SetInt(m_highscoreSaveId, m_highscore);
		}
	}	
	
	private void ShowWindowStart()
	{		
		popupWindowMiniGame.ShowWindowStart(GameController.GameType.GT_RAGDOLL);		
		highscoreLabel.text = Highscore.ToString();	
	}
	
	/// <summary>
	/// Bucks add moneyCount and play the collect effect nudged 0.2 along z; any other item deals
	/// weaponDamage at the bone it hit.
	/// </summary>
	private void OnHitCharacter(WeaponFall weaponFall, CharacterBone bone)
	{		
		if(!weaponFall.isBuck)
		{
			CharacterDamage(weaponDamage, bone);
		}
		else
		{
			var pos = weaponFall.transform.position;
			pos.z+=0.2f;
			PlayBuckCollected(pos);
			m_buckCount += moneyCount;
		}
	}
		
	private void OnHitGround(WeaponFall weaponFall)
	{
		var pos = weaponFall.transform.position;
		pos.z+=0.2f;
		PlayItemHitGround(pos);
	}
	
	
	/// <summary>
	/// A character with zero strength is given 5 strength and its events reset so the round can be
	/// played; the flag lets OnOutMiniGame restore it afterwards.
	/// </summary>
	public void InitHeartBar()
	{
		if(CurrentCharacter.IsZeroStrength)
		{
			CurrentCharacter.ResetEvents();
			CurrentCharacter.currStrength = 5.0f;
			m_isZeroStrengthBeforeGame = true;
		}
		else
		{
			m_isZeroStrengthBeforeGame = false;
		}
		m_startStrenght = CurrentCharacter.currStrength;
		
		SetHeartBar(CurrentCharacter.currStrength);
	}

	
	/// <summary>
	/// Damage only lands while strength is above zero, and the result window opens on the hit that
	/// reaches zero unless a result is already shown.
	/// </summary>
	public void CharacterDamage(float damage, CharacterBone bone)
	{
		if(!CurrentCharacter.IsZeroStrength)
		{
			CurrentCharacter.DamageWithoutEvents(damage, bone.transform.position, bone);
			SetHeartBar(CurrentCharacter.currStrength);
			if(CurrentCharacter.IsZeroStrength && !m_isResult)
			{
				ShowWindowResult();
			}
		}
	}
	
	/// <summary>
	/// The slider runs 0 to 1, so strength is scaled by 0.01: 100 fills it, 5 gives 0.05.
	/// </summary>
	public void SetHeartBar(float value)
	{
		heartSlider.sliderValue = value * 0.01f;
	}
	
	/// <summary>
	/// Each call instantiates new effect objects into the pools; OnToMiniGame calls it and
	/// OnOutMiniGame destroys them through FreeItemParticles.
	/// </summary>
	public void CreateItemParticles()
	{
		for(int i = 0; i < m_hitGroundParticle.Length;i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(groundParticle);			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			m_hitGroundParticle[i] = ps;
		}
		
		for(int i = 0; i < m_hitParticle.Length;i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(buckParticle);			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			m_hitParticle[i] = ps;
		}
	}
	
	public void FreeItemParticles()
	{
		for(int i = 0; i < m_hitGroundParticle.Length;i++)
		{
			Destroy(m_hitGroundParticle[i].gameObject);	
		}
		
		for(int i = 0; i < m_hitParticle.Length;i++)
		{
			Destroy(m_hitParticle[i].gameObject);	
		}
	}
	
	/// <summary>
	/// Uses the first inactive effect in the pool, moves it to the hit point, activates it and
	/// plays it along with each child particle system.
	/// </summary>
	public void PlayBuckCollected(Vector3 position)
	{
		for(int i = 0; i < m_hitParticle.Length;i++)
		{
			if(!m_hitParticle[i].gameObject.activeSelf)
			{
				m_hitParticle[i].transform.position = position;
				m_hitParticle[i].gameObject.SetActive(true);
				m_hitParticle[i].gameObject.SetActiveRecursively(true);			
				m_hitParticle[i].Play();
				
				for(int j = 0; j < m_hitParticle[i].transform.childCount;j++)
				{
					ParticleSystem ps = m_hitParticle[i].transform.GetChild(j).particleSystem;
					if(ps != null)
					{
						ps.Play();
					}
				}
				break;
			}
		}	
	}
	
	/// <summary>
	/// Same pooling as the buck effect but for ground hits, playing only the root system.
	/// </summary>
	public void PlayItemHitGround(Vector3 position)
	{
		for(int i = 0; i < m_hitGroundParticle.Length;i++)
		{
			if(!m_hitGroundParticle[i].gameObject.activeSelf)
			{
				m_hitGroundParticle[i].transform.position = position;
				m_hitGroundParticle[i].gameObject.SetActive(true);
				m_hitGroundParticle[i].Play();
				break;
			}
		}	
	}      
	
	/// <summary>
	/// Order matters here: jointObject is taken from the character before SetGameState, which
	/// attaches the head to it. Pools and particles are built after the countdown starts, but are
	/// ready well before spawning begins in GS_PLAY.
	/// </summary>
	public override void OnToMiniGame() 
	{				
		// Head mass and damping are changed for the ragdoll drag; OnOutMiniGame restores them.
		m_defaulHeadMass = CurrentCharacter.GetBodyHead().mass;
		CurrentCharacter.GetBodyHead().mass = headMass;
		CurrentCharacter.enabled = false;
		
		CurrentCharacter.CharacterAnimation.Stop();		
		
		CurrentCharacter.SetState(Character.CharState.CS_RAGDOLL_FREE, 0);
		CurrentCharacter.BodiesSetParametres(2.5f , 2.5f);
		CurrentCharacter.GetBodyHead().angularDrag = 2.5f;
		
		CurrentCharacter.DestroyStuckWeapons();
		
		InitHeartBar();
		m_positionWeapon = CurrentCharacter.transform.position;
		m_positionWeapon.y = ScreenColliders.Instance.MaxPositionY() + 0.1f;
		
		foreach(GameObject go in guiShowObjects)
		{
			go.SetActive(true);	
		}
		
		foreach(GameObject go in guiHideObjects)
		{
			go.SetActive(false);	
		}
		
		m_buckCount = 0;
		m_score = 0;
		
		m_sourceGravity = Physics.gravity;
		// Gravity is lowered for the round; the saved value is restored in OnOutMiniGame.
		Physics.gravity = new Vector3(0.0f, -5.0f, 0.0f);
		jointObject = CurrentCharacter.jointObject;
		jointObject.time = 70;
		
		m_isStart = true;
		
		
		SetGameState(GameState.GS_START_COUNT);		
		
		// These subscriptions are removed in OnOutMiniGame; entering twice without leaving would
		// add them twice.
		StoreController.Instance.OnShowStore += OnShowStore;
		StoreController.Instance.OnCloseStore += OnCloseStore;
		StoreController.Instance.OnBoughtHeart += OnBoughtHeart;
		StoreController.Instance.SetEnableTopButtons(false);
		
		HeartButton.Instance.Show();
		HeartButton.Instance.collider.enabled = true;	
		HeartButton.Instance.SetEnabled(false);	
		HeartButton.Instance.clickEnabled = false;	
		
		// 28 weapons are drawn at random from the prefabs and 12 bucks are made, all hidden and
		// wired to the hit callbacks.
		for(int i = 0; i < 28; i ++)
		{
			int rndIndex = UnityEngine.Random.Range(0, weapons.Length);
			GameObject prefab = weapons[rndIndex].gameObject;
			GameObject go = (GameObject)GameObject.Instantiate(prefab);
			WeaponFall fallWeapon = go.GetComponent<WeaponFall>();
			fallWeapon.OnHitGround += OnHitGround;
			fallWeapon.OnHitCharacter += OnHitCharacter;
			fallWeapon.Hide();
			m_fallWeaponList.Add(fallWeapon);
		}
		
		for(int i = 0; i < 12; i ++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(buck.gameObject);
			WeaponFall fallWeapon = go.GetComponent<WeaponFall>();
			fallWeapon.Hide();
			fallWeapon.OnHitGround += OnHitGround;
			fallWeapon.OnHitCharacter += OnHitCharacter;
			m_fallBuckList.Add(fallWeapon);
		}
		
		WeaponController.Instance.DestroyAllJoint();
		
		CreateItemParticles();
		
		if(GuiEventer.OnToMiniGame != null)
		{
			GuiEventer.OnToMiniGame();
		}
	}
	
	/// <summary>
	/// Undoes OnToMiniGame: restores the head mass, joint, body parameters, GUI, gravity and store
	/// hooks, then destroys the pools and particles.
	/// </summary>
	public override void OnOutMiniGame()
	{       
		m_isResult = false;
		CurrentCharacter.enabled = true;
		CurrentCharacter.CharacterAnimation.InitTime(0);
		
		CurrentCharacter.GetBodyHead().mass = m_defaulHeadMass;
		
		jointObject.jointDrag.connectedBody = null;
		jointObject.time = 100;
		
		CurrentCharacter.BodiesSetDefaultParametres();
		CurrentCharacter.BodiesVelocityZeroing();
		
		foreach(GameObject go in guiShowObjects)
		{
			go.SetActive(false);	
		}
		foreach(GameObject go in guiHideObjects)
		{
			go.SetActive(true);	
		}
		
		GameController.Instance.SetState(GameController.GameState.GS_PLAY);
		// Disabling stops the coroutines and hides the pooled items before FreeAllFallObjects
		// destroys them.
		SetGameState(GameState.GS_DISABLED);
		
		// A character that came in with zero strength is sent back to restore state with true; one
		// that fell to zero during play gets false.
		if(m_isZeroStrengthBeforeGame)
		{
			CurrentCharacter.EnableRestablishState(true);
			m_isZeroStrengthBeforeGame = false;
		}
		else if(CurrentCharacter.IsZeroStrength)
		{
			CurrentCharacter.EnableRestablishState(false);
		}
		
		StoreController.Instance.OnShowStore -= OnShowStore;
		StoreController.Instance.OnCloseStore -= OnCloseStore;
		StoreController.Instance.OnBoughtHeart -= OnBoughtHeart;
		StoreController.Instance.SetEnableTopButtons(true);
		
		Physics.gravity = m_sourceGravity;
		
		HeartButton.Instance.SetEnabled(true);
		HeartButton.Instance.clickEnabled = true;
		
		FreeAllFallObjects();	
		FreeItemParticles();
		
		if(GuiEventer.OnOutMiniGame != null)
		{
			GuiEventer.OnOutMiniGame();
		}
	}
	
	/// <summary>
	/// Applies the setup for the new state, then stores it; GS_PAUSE and GS_CONVERT_SCORE_TO_MONEY
	/// are stored with no setup.
	/// </summary>
	public void SetGameState(GameState gameState)
	{
		switch(gameState)
		{
		case GameState.GS_PLAY:
			// Play resets speed, intervals, score and money and starts the coroutines.
			m_timeStartCount = Time.time;
			startCountLabel.gameObject.SetActive(false);
			this.enabled = true;
			SetScore(0);
			
			m_timeIncreaseSpeed = Time.time;
			m_itemSpeed = startSpeed;
			
			m_intervalCreateBucks = startIntervalCreateBucks;
			m_intervalCreateWeapons = startIntervalCreateWeapons;
			m_isStart = false;
			StartGameCorontine();
			m_buckCount = 0;
			m_isResult = false;
			break;
		case GameState.GS_START_COUNT:
			// A restart from the result window stops the result count-up before the labels are
			// reused.
			StopCoroutine("AccrualResultCorontine");
			startCountLabel.gameObject.SetActive(true);
			this.enabled = true;
			startCountLabel.text = "3";
			// 5 rather than 3 so the label 3 is shown for two seconds; see Update.
			m_indexStartCount = 5;
			m_buckCount = 0;		
			
			// The head is pinned to the drag joint placed at the character's mini-game target, and
			// the stored touch point is moved there so the first drag doesn't pull away.
			var head = CurrentCharacter.GetBodyHead();
			var pos = CurrentCharacter.miniGameTarget.transform.position;
			m_currentWorldPosition = pos;
			jointObject.transform.position = pos;
			jointObject.jointDrag.connectedBody = head;
			
			m_isResult = false;
			SetScore(0);
			break;
		case GameState.GS_DISABLED:
			startCountLabel.gameObject.SetActive(false);
			this.enabled = false;			
			StopGameCorontine();
			StopCoroutine("AccrualResultCorontine");
			
			HideAllFallObjects();
			m_isResult = false;
			break;
		}
		m_gameState = gameState;
	}	
	
	public void StartGameCorontine()
	{
		// Started by name so StopGameCorontine can stop them with StopCoroutine(string), which
		// only stops coroutines started by name.
		StartCoroutine("CreateWeaponsCorontine");
		StartCoroutine("CreateBucksCorontine");
		StartCoroutine("AccrualScoreCorontine");
		StartCoroutine("IncrementIntervalItemCorontine");
	}
	
	public void StopGameCorontine()
	{
		StopCoroutine("CreateWeaponsCorontine");
		StopCoroutine("CreateBucksCorontine");
		StopCoroutine("AccrualScoreCorontine");
		StopCoroutine("IncrementIntervalItemCorontine");
	}
	
	public void ShowWindowExit()
	{
		// Does nothing when the exit window is already open.
		if(popupWindowMiniGame.currentWindowName != "ragdoll_exit")
		{
			StoreController.Instance.HideStore(true);
			popupWindowMiniGame.ShowWindow("ragdoll_exit");
		}
	}
	
	/// <summary>
	/// The search retries at random until it finds an inactive item; it gives null when every
	/// pooled item is active or the pool is empty.
	/// </summary>
	public WeaponFall GetNotActiveWeapon()
	{
		if(m_fallWeaponList.TrueForAll(o => o.gameObject.activeSelf))
		{
			return null;
		}
		var index = UnityEngine.Random.Range(0, m_fallWeaponList.Count);
		if(!m_fallWeaponList[index].gameObject.activeSelf)
		{
			return m_fallWeaponList[index];
		}
		else
		{
			return GetNotActiveWeapon();
		}
	}
	
	/// <summary>
	/// Same random retry as GetNotActiveWeapon, over the buck pool.
	/// </summary>
	public WeaponFall GetNotActiveBuck()
	{
		if(m_fallBuckList.TrueForAll(o => o.gameObject.activeSelf))
		{
			return null;
		}
		var index = UnityEngine.Random.Range(0, m_fallBuckList.Count);
		if(!m_fallBuckList[index].gameObject.activeSelf)
		{
			return m_fallBuckList[index];
		}
		else
		{
			return GetNotActiveBuck();
		}
	}	
	
	/// <summary>
	/// Ends a round: stops spawning and scoring, shows the result window with closing and escape
	/// turned off, records a new best score, adds the score bonus to the money paid out, and starts
	/// the count-up. m_isResult is set last and also guards CharacterDamage.
	/// </summary>
	public void ShowWindowResult()
	{
		StopGameCorontine();
		popupWindowMiniGame.ShowWindow("ragdoll_result");
		popupWindowMiniGame.isEscapeKeyResponds = false;
		popupWindowMiniGame.closeButton.SetActive(false);
		resultMoney.text = "0";
		resultScore.text = "0";
		if(m_score > m_highscore)
		{
			m_highscore = m_score;				
		}
		popupWindowMiniGame.closeButton.SetActive(false);		
		HideAllFallObjects();
		
		int addScore = 0;
		// Integer division truncates: 199 points with factor 200 adds nothing.
		if(m_score > 0)
		{
			addScore = m_score / convertScoreFactor;
		}
		
		m_buckCount += addScore;
		
		MoneyBar.Instance.AddMoney(m_buckCount, false);
		GameController.Instance.SetState(GameController.GameState.GS_PLAY);

		StartCoroutine("AccrualResultCorontine");
		m_isResult = true;
		jointObject.ConnectedBody = null;
	}
	
	/// <summary>
	/// After a heart purchase, store and message windows are closed and the result window reopened
	/// so the player can restart from it.
	/// </summary>
	private void OnBoughtHeart()
	{
		StoreController.Instance.HideStore(true);
		if(popupWindowMessage.IsShowed)
		{
			popupWindowMessage.HideWindow(true);
		}
		
		popupWindowMiniGame.ShowWindow("ragdoll_result");
		popupWindowMiniGame.isEscapeKeyResponds = false;
		popupWindowMiniGame.closeButton.SetActive(false);
		
	}
	
	/// <summary>
	/// When a message closes during the mini-game, the result window comes back if a round has
	/// ended and the store is hidden; otherwise play resumes.
	/// </summary>
	private void OnCloseWindowMessage()
	{
		if(this.enabled && !popupWindowMiniGame.IsShowed)
		{
			if(m_isResult && StoreController.Instance.IsHideStore)
			{
				popupWindowMiniGame.ShowWindow("ragdoll_result");
				popupWindowMiniGame.isEscapeKeyResponds = false;
				popupWindowMiniGame.closeButton.SetActive(false);
			}
			else
			{
				GameController.Instance.SetState(GameController.GameState.GS_PLAY);
			}
		}
	}
	
	/// <summary>
	/// Closing the need-hearts window, or the exit window after a round ended, leads back to the
	/// result window; other closes resume play unless the screenshot window is open.
	/// </summary>
	private void OnCloseWindowMiniGame()
	{
		if(this.enabled && !popupWindowMessage.IsShowed)
		{
			if(popupWindowMiniGame.currentWindowName == "ragdoll_needhearts" || (popupWindowMiniGame.currentWindowName == "ragdoll_exit" && m_isResult))
			{
				popupWindowMiniGame.ShowWindow("ragdoll_result");
				popupWindowMiniGame.isEscapeKeyResponds = false;
				popupWindowMiniGame.closeButton.SetActive(false);
			}
			else if(!pupupWindowScreenshot.gameObject.activeSelf)
			{
				GameController.Instance.SetState(GameController.GameState.GS_PLAY);
			}
		}
	}
	
	/// <summary>
	/// Shared by both popups; it pauses only when the ragdoll game type is current.
	/// </summary>
	private void OnShowWindow()
	{
		if(GameController.Instance.Type == GameController.GameType.GT_RAGDOLL)
		{
			GameController.Instance.SetState(GameController.GameState.GS_PAUSE);
		}
	}
	
	private void OnShowPopupWindow(GameObject gameObject)
	{
		if(this.enabled && gameObject.name == "PopupWindowShareScreenshot" && GameController.Instance.Type == GameController.GameType.GT_RAGDOLL)
		{
			GameController.Instance.SetState(GameController.GameState.GS_PAUSE);
		}
	}
	
	/// <summary>
	/// A restart costs one heart, refills strength, hides decals and reruns the countdown; with no
	/// hearts the need-hearts window is shown instead.
	/// </summary>
	private void OnPushRestart()
	{
		if(HeartButton.Instance.HeartCount > 0)
		{
			HeartButton.Instance.RemoveHearts(1);
			CurrentCharacter.currStrength = CurrentCharacter.strength;
			Singleton<DecalSystem.DecalSystem>.Instance.HideAllDecals();
			SetHeartBar(CurrentCharacter.currStrength);
			popupWindowMiniGame.CloseWindow();
			SetGameState(GameState.GS_START_COUNT);
		}
		else
		{
			popupWindowMiniGame.CloseWindow();
			popupWindowMiniGame.ShowWindow("ragdoll_needhearts");
			popupWindowMiniGame.isUseDelay = false;
		}
	}
	
	/// <summary>
	/// The store pauses play, but not from the result window, where the round is already over.
	/// </summary>
	private void OnShowStore()
	{
		if(!m_isResult)
		{
			GameController.Instance.SetState(GameController.GameState.GS_PAUSE);
		}
	}
	
	/// <summary>
	/// Resumes only when no popup is open, and brings back the result window if the round had
	/// ended.
	/// </summary>
	private void OnCloseStore()
	{
		if(!popupWindowMiniGame.IsShowed && !popupWindowMessage.IsShowed)
		{
			GameController.Instance.SetState(GameController.GameState.GS_PLAY);
			
			if(m_isResult)
			{
				popupWindowMiniGame.ShowWindow("ragdoll_result");
				popupWindowMiniGame.isEscapeKeyResponds = false;
				popupWindowMiniGame.closeButton.SetActive(false);
			}
		}
	}
	
	private void OnPushHeartButton()
	{
		SetHeartBar(CurrentCharacter.currStrength);				
	}
	
	/// <summary>
	/// OnCloseWindowMiniGame sends a closed need-hearts window back to the result window, so this
	/// path closes it through CloseWindowWithoutEvents before opening the heart store.
	/// </summary>
	private void OnNeedHeartsPushOk()
	{
		popupWindowMiniGame.CloseWindowWithoutEvents();
		StoreController.Instance.ShowStore("HeartsButton", string.Empty);
	}
	
	/// <summary>
	/// Reads the ragdoll_mini_game_settings text resource as XML; each element's name attribute
	/// picks a field and its value attribute sets it. Unknown names and elements without a name
	/// match no case and are ignored.
	/// </summary>
	public void LoadParameters()
	{			
		TextAsset asset = Resources.Load("ragdoll_mini_game_settings") as TextAsset;
		
		XmlTextReader reader = new XmlTextReader (new StringReader (asset.text));
		
		if (reader != null) 
		{
			// With no resolver, external references in the XML are not fetched.
			reader.XmlResolver = null;
			while (reader.Read()) 
			{
				switch (reader.NodeType) 
				{
				case XmlNodeType.Element:
					
					switch (reader.GetAttribute("name")) 
					{
					case "startSpeed":
						// Decimals are read with a point whatever the device locale.
						startSpeed = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "maxSpeed":
						maxSpeed = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "incrementSpeed":
						incrementSpeed = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "startIntervalCreateWeapons":
						startIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "decrementIntervalCreateWeapons":
						decrementIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "minIntervalCreateWeapons":
						minIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;

					case "startIntervalCreateBucks":
						startIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "incrementIntervalCreateBucks":
						incrementIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "maxIntervalCreateBucks":
						maxIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "convertScoreFactor":
						convertScoreFactor = Convert.ToInt32(reader.GetAttribute("value"));
						break;
					case "weaponDamage":
						weaponDamage = Convert.ToSingle(reader.GetAttribute("value"), CultureInfo.InvariantCulture);
						break;
					case "moneyCount":
						moneyCount = Convert.ToInt32(reader.GetAttribute("value"));
						break;
					}
					break;
				}
			}
			reader.Close();
		}
		reader = null;
	}
}
