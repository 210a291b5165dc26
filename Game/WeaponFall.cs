using UnityEngine;

/// <summary>
/// An item of the ragdoll mini-game (a weapon or money) that falls at its speed. Hitting a character
/// bone or the ground raises its event, then the item hides itself to wait in the pool.
/// </summary>
public class WeaponFall : MonoBehaviour
{
	public delegate void OnHitGroundEvent(WeaponFall weaponFall);
	public delegate void OnHitCharacterEvent(WeaponFall weaponFall, CharacterBone bone);

	public bool isBuck;
	public float speed = 1.0f;

	public OnHitGroundEvent OnHitGround;
	public OnHitCharacterEvent OnHitCharacter;

	public void Init()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	private void Update()
	{
		transform.position = transform.position + new Vector3(0.0f, -speed * Time.deltaTime, 0.0f);
	}

	private void OnTriggerEnter(Collider other)
	{
		Hit(other);
	}

	private void OnCollisionEnter(Collision collision)
	{
		Hit(collision.collider);
	}

	private void Hit(Collider other)
	{
		CharacterBone bone = other.GetComponent<CharacterBone>();
		if (bone != null)
		{
			if (OnHitCharacter != null)
			{
				OnHitCharacter(this, bone);
			}
			Hide();
		}
		else if (IsGround(other.gameObject))
		{
			if (OnHitGround != null)
			{
				OnHitGround(this);
			}
			Hide();
		}
	}

	// The ground and the location are on numLocationLayer; the side and top walls are not ground.
	private bool IsGround(GameObject go)
	{
		ScreenColliders screen = ScreenColliders.Instance;
		return go.layer == screen.numLocationLayer && go != screen.bodyLeft && go != screen.bodyRight && go != screen.bodyTop;
	}
}
