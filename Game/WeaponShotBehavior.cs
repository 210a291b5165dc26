/*
 * Fires bullets from a gun-type weapon. Shotting enforces a fire interval and an optional magazine
 * with reload, applies recoil, and spawns shotCount pellets through CreateBullet, plus three
 * delayed extra bullets when bulletTargets is set. Init must run first to build the pool of four
 * muzzle particles that CreateBullet reuses, and the clone made by InitWeapon starts inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponShotBehavior : WeaponBehavior {

	public WeaponBullet bulletObject;
	public Transform targetBullet;

	public float bulletTime;
    public float reloadTime = 0.24f;

    public float recoilFactor = 0.05f;

	private float m_createBulletTime;

	public GameObject shotParticlePrefab;

	private List<GameObject> m_shotParticels = new List<GameObject>();

	public int bulletCount = 0;
	private int m_shootedBulletCount = 0;
	private bool m_isReloading = false;
	private float m_reloadBeginTime;

	public Vector2 rndMinBulletDir = Vector2.zero;
	public Vector2 rndMaxBulletDir = Vector2.zero;

	public Vector2 rndBulletSpeed = Vector2.zero;

	public int shotCount = 1;

	public float bulletPower = 1.0f;
	
	public Transform[] bulletTargets;

	public bool isCharToRagdoll;

	public AudioClip audioClip;

    void Start()
    {
        m_createBulletTime = Time.time;
        m_destroyer.isDestroyImmediately = true;
    }

    void Update()
    {
		// Reload ends once reloadTime has passed since the magazine emptied; with bulletCount 3
		// and reloadTime 0.24, the fourth shot can fire 0.24 seconds after the third.
		if (m_isReloading && Time.time - m_reloadBeginTime > reloadTime) {
			m_isReloading = false;
			m_shootedBulletCount = 0;
		}
    }

    public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
    {
        GameObject newObj = (GameObject)Instantiate(gameObject);
		newObj.transform.position = position;
        newObj.SetActive( false );


        return newObj.GetComponent<Weapon>();
    }

    public override void Destroy()
    {
		foreach (GameObject particle in m_shotParticels) {
			Destroy(particle);
		}
        m_destroyer.Destroy();
    }

	public override void Shotting(Vector3 dir, Vector3 pos, bool isSniperMode = false)
	{
		if (!m_isReloading) {

			if (Time.time - m_createBulletTime > bulletTime) {

				// bulletCount 0 means an unlimited magazine: shots are not counted and reload
				// never starts.
				if (bulletCount > 0) {
					m_shootedBulletCount++;
				}

				if (audioClip != null) {
					WeaponAudio.Instance.audio.clip = audioClip;
					AudioSystem.Instance.Play (WeaponAudio.Instance.audio);
				}


				Vector3 dirBullet = transform.forward;
				// Recoil moves the weapon itself recoilFactor units opposite its forward axis on
				// every shot.
				transform.position -= dirBullet * recoilFactor;

				Vector3 bulletPos = Vector3.zero;

				m_createBulletTime = Time.time;
				Vector3 shotDir = transform.forward * -1.0f;
				if (isSniperMode) {
					shotDir = dir;
					bulletPos = pos;
				}


                for (int i = 0; i < this.shotCount; i++)
                {
					// Each pellet spreads from the aim on its own.
					Vector3 pelletDir = shotDir;
					if(rndMinBulletDir != Vector2.zero || rndMaxBulletDir != Vector2.zero)
					{
						pelletDir.x += Random.Range(rndMinBulletDir.x, rndMaxBulletDir.x);
						pelletDir.y += Random.Range(rndMinBulletDir.y, rndMaxBulletDir.y);
					}

					// Only the first pellet (i < 1) asks for a muzzle particle.
					CreateBullet(pelletDir, -1, bulletPos, isSniperMode, i < 1);
				}

				// The coroutine reads bulletTargets at indices 2, 1 and 3, so a non-empty array
				// needs at least four entries.
				if (bulletTargets.Length > 0) {
					StartCoroutine (CreateBullets(shotDir, bulletPos, isSniperMode));
				}

			}

			// This check runs on every call outside reload, even when the fire interval has not
			// yet elapsed.
			if (bulletCount > 0 && m_shootedBulletCount >= bulletCount) {
				m_isReloading = true;

				m_reloadBeginTime = Time.time;
			}
		}
	}

	public IEnumerator CreateBullets(Vector3 dir, Vector3 position, bool isSniperMode = false)
	{
		yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));

		CreateBullet( dir, 2, position , isSniperMode);

		yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));

		CreateBullet( dir, 1, position , isSniperMode);

		yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));

		CreateBullet( dir, 3, position , isSniperMode);

	}

	public void CreateBullet( Vector3 bulletDir, int targetIndex, Vector3 position, bool isSniperMode = false, bool isParticlePlay = true ) {
		GameObject newObj = (GameObject)Instantiate(bulletObject.gameObject);
		WeaponBullet bullet = newObj.GetComponent<WeaponBullet>();
		bullet.Init(bulletDir, damage, bulletPower);
		bullet.weaponShotBehavior = this;
		bullet.isCharToRagdoll = isCharToRagdoll;

		EventManager.NotifyCreatedBullet(bullet);

		// Spawn position is the given point in sniper mode, else the extra-bullet target for a
		// non-negative index, else targetBullet.
		if(isSniperMode) {
			bullet.transform.position = position;
		}
		else if( targetIndex >= 0 ) {
			bullet.transform.position = bulletTargets[targetIndex].position;
		}
		else {
			bullet.transform.position = targetBullet.position;
		}

		if(rndBulletSpeed != Vector2.zero)
		{
			// Subtracts a random amount between x and y from the per-step speed, so positive
			// values slow the bullet.
			bullet.speed -= Random.Range(rndBulletSpeed.x, rndBulletSpeed.y);
		}

		if(isParticlePlay)
		{
			foreach (GameObject particle in m_shotParticels) {
				// Reuses the first pooled particle that has stopped; if all four are still
				// playing, this bullet shows no muzzle effect.
				if(particle.particleSystem.isStopped)
				{
					particle.SetActive(true);
					particle.particleSystem.Play ();
					if(targetIndex >= 0)
						particle.transform.position = bulletTargets[targetIndex].position;
					break; 
				}
			}
		}

	}


	public override void Init ()
	{
		if (this.shotParticlePrefab != null) {
			for(int cnt = 0; cnt < 4; ++cnt) {
				GameObject particle = (GameObject)Instantiate(shotParticlePrefab);
				particle.SetActive( false );
				particle.transform.parent = gameObject.transform;
				particle.transform.localPosition = targetBullet.localPosition;
				m_shotParticels.Add( particle );
			}
		}
		m_isReloading = false;
	}

}
