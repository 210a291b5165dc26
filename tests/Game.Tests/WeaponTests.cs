/*
 * Throws, shoots and ties weapons at the character through Player taps, swipes and holds. Each
 * test runs on a later-run save that picks the weapon with the currWeapon pref and seeds the
 * random sequence. Thrown finds live instances of a weapon by their clone name, and ScreenOf and
 * Child from PlayTest turn bones into screen points. The static EventManager.OnCreatedBullet event
 * counts or records each bullet for the gun tests. Money starts at 100, so gains are read against
 * it: a knife hit pays 5 and an axe hit 15.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Thrown weapons, swipe steering, guns, sniper mode and the joint weapon.
public class WeaponTests : PlayTest
{
	/// <summary>
	/// Instantiated weapons carry Unity's "(Clone)" suffix, so the bare weapon name would not match
	/// them.
	/// </summary>
	private static List<Weapon> Thrown(string name)
	{
		return new List<Weapon>(All<Weapon>()).FindAll(w => w.name == name + "(Clone)");
	}

	[Fact]
	public void ThrownKnifeHitsLowersStrengthEarnsMoneyAndIsRemoved()
	{
		StartSaved("currWeapon", "Knife");
		Player.Tap(720f, 200f);
		// A tap throws exactly one knife at once, before any frame passes.
		Assert.Single(Thrown("Knife"));
		Player.Wait(1f);
		Assert.True(Character.currStrength < 100f);
		// 105 is the starting 100 plus 5 for the hit.
		Assert.Equal(105, MoneyBar.Instance.money);
		Assert.Equal(Character.CharAnimState.CAS_LEFT_HIT, Character.charAnimStae);
		Assert.True(Character.animation.IsPlaying("hit_left"));
		// The knife is removed within five seconds of hitting.
		Assert.True(WaitFor(() => Thrown("Knife").Count == 0, 5f));
	}

	[Fact]
	public void ThrowStartsInsideScreenMargins()
	{
		StartSaved("currWeapon", "Knife");
		// A tap near the screen corner. The throw's start is clamped 0.3 inside the walls on x and
		// y, checked to three decimals, and set 2 beyond the weapon target on z.
		Player.Tap(2f, 630f);
		Vector3 p = Thrown("Knife")[0].transform.position;
		ScreenColliders walls = ScreenColliders.Instance;
		Assert.Equal(walls.MaxPositionX() - 0.3f, p.x, 3);
		Assert.Equal(walls.MaxPositionY() - 0.3f, p.y, 3);
		Assert.Equal(Character.targetWeapon.position.z + 2f, p.z, 3);
	}

	[Fact]
	public void HitAnimationSideFollowsTheThrowSide()
	{
		StartSaved("currWeapon", "Knife");
		// A tap on the left gives the right-hit animation; the first knife test tapped on the
		// right and got the left one.
		Player.Tap(240f, 200f);
		Player.Wait(0.6f);
		Assert.Equal(Character.CharAnimState.CAS_RIGHT_HIT, Character.charAnimStae);
	}

	[Fact]
	public void ThrowsFromNearTheSideEdgesPassTheTurnedSideWalls()
	{
		StartSaved("currWeapon", "Knife");
		Player.Tap(60f, 320f);
		Player.Wait(1.5f);
		Player.Tap(900f, 200f);
		Player.Wait(1.5f);
		Player.Tap(60f, 550f);
		Player.Wait(1.5f);
		// Three hits at 5 each: 100 + 15 = 115.
		Assert.Equal(115, MoneyBar.Instance.money);
	}

	[Fact]
	public void HammerKnocksCharacterIntoFreeRagdoll()
	{
		StartSaved("currWeapon", "Hammer");
		Player.Tap(720f, 200f);
		Player.Wait(0.6f);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		// A hammer blow takes at least 20 strength and pays at least 8.
		Assert.True(Character.currStrength <= 80f);
		Assert.True(MoneyBar.Instance.money >= 108);
	}

	[Fact]
	public void HammerBlowsInARowLeaveNoBoneBelowTheGround()
	{
		StartSaved("currWeapon", "Hammer");
		// Sixteen blows 0.6 s apart keep the ragdoll busy; no bone may sink below y = 0, and the
		// character must stand again within 15 s.
		for (int i = 0; i < 16; i++)
		{
			Player.Tap(720f, 200f);
			Player.Wait(0.6f);
		}
		Assert.All(Character.ragdollRigidBodies, b => Assert.True(b.transform.position.y > 0f, b.name + b.transform.position));
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_NORMAL, 15f));
	}

	[Fact]
	public void AxeSticksInBoneAndAtMostTenStay()
	{
		// 20 hearts so the loop can keep healing.
		StartSaved("currWeapon", "Axe", "PlayerHearts", 20);
		Player.Tap(720f, 200f);
		Player.Wait(0.8f);
		WeaponStuckBehavior first = Assert.Single(Character.stuckWeapons);
		Assert.True(first.rigidbody.isKinematic);
		Assert.NotNull(first.transform.parent.GetComponent<CharacterBone>());
		Assert.Equal(115, MoneyBar.Instance.money);
		for (int i = 0; i < 20 && Character.stuckWeapons.Count < 10; i++)
		{
			// Heals below 75 percent so that the hits can keep coming.
			if (Character.percentStrength < 75f)
				Player.Click("HeartButton");
			// Alternates sides so the axes land on different bones.
			Player.Tap(i % 2 == 0 ? 240f : 720f, 200f);
			Player.Wait(0.8f);
		}
		// The cap of ten is reached with the first axe still stuck.
		Assert.Equal(10, Character.stuckWeapons.Count);
		Assert.Contains(first, Character.stuckWeapons);
		Player.Click("HeartButton");
		Player.Tap(720f, 200f);
		Player.Wait(1.5f);
		Assert.Equal(10, Character.stuckWeapons.Count);
		// One more axe keeps the count at ten and destroys the first one; Unity's == reports a
		// destroyed object as null.
		Assert.True(first == null);
	}

	[Fact]
	public void BombBlowsUpPushesBonesAndLoosensStuckWeapons()
	{
		// 1000 coins pay for the bomb.
		StartSaved("currWeapon", "Axe", "PlayerMoney", 1000);
		Player.Tap(720f, 200f);
		Player.Wait(0.8f);
		WeaponStuckBehavior axe = Assert.Single(Character.stuckWeapons);
		Assert.True(Player.Click("MoneyBar"));
		Player.Wait(0.5f);
		Assert.True(Player.Click("ThrowTab"));
		Assert.True(Player.Click("Bomb"));
		// Escape closes the store before the bomb is thrown.
		Player.Key(KeyCode.Escape);
		int money = MoneyBar.Instance.money;
		float strength = Character.currStrength;
		Player.Tap(720f, 200f);
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_RAGDOLL_FREE, 3f));
		// The bomb pays at least 15.
		Assert.True(MoneyBar.Instance.money >= money + 15);
		Assert.True(Character.currStrength < strength);
		// The stuck axe is freed from the bone, and its physics run again.
		Assert.False(axe.rigidbody.isKinematic);
		Assert.Null(axe.transform.parent);
		Assert.True(WaitFor(() => Thrown("Bomb").Count == 0, 1.5f));
	}

	[Fact]
	public void SwipeUpOrDownSteersTheKnifeThatWayAndItStillHits()
	{
		StartSaved("currWeapon", "Knife");
		foreach (float dy in new float[] { 35f, -35f })
		{
			int money = MoneyBar.Instance.money;
			Player.Tap(720f, 200f);
			// Takes the last knife found as the one just thrown.
			Rigidbody knife = Thrown("Knife")[Thrown("Knife").Count - 1].rigidbody;
			float vy = knife.velocity.y;
			Player.Swipe(300f, 300f, 300f, 300f + dy);
			// Gravity alone takes about 2.6 off in the swipe's frames.
			Assert.True(dy > 0f ? knife.velocity.y > vy : knife.velocity.y < vy - 3.5f, vy + " -> " + knife.velocity.y);
			Assert.True(knife.useGravity);
			Player.Wait(1f);
			// Each steered knife still pays its 5.
			Assert.Equal(money + 5, MoneyBar.Instance.money);
		}
	}

	[Fact]
	public void HeldGunFollowsFingerAndFires()
	{
		StartSaved("currWeapon", "Pistol");
		List<Vector3> guns = new List<Vector3>();
		WeaponShotBehavior gun = null;
		// Each new bullet records its gun and the gun's screen point.
		EventManager.OnCreatedBullet += b => { gun = b.weaponShotBehavior; guns.Add(ScreenOf(gun.transform)); };
		Player.Hold(700f, 300f, 1f);
		// At least three shots in a one-second hold; the last one was fired within 50 pixels of
		// the finger on each axis.
		Assert.True(guns.Count >= 3);
		Assert.InRange(guns[guns.Count - 1].x, 650f, 750f);
		Assert.InRange(guns[guns.Count - 1].y, 250f, 350f);
		// The gun is hidden once the finger lifts.
		Assert.False(gun.gameObject.activeSelf);
		Player.Wait(1f);
		Assert.True(MoneyBar.Instance.money > 100);
		Assert.True(Character.currStrength < 100f);
	}

	[Fact]
	public void GunReloadsAfterItsMagazine()
	{
		StartSaved("currWeapon", "Pistol");
		int bullets = 0;
		EventManager.OnCreatedBullet += b => bullets++;
		Player.Hold(700f, 300f, 2f);
		// Six bullets in a two-second hold shows the magazine empties and firing stops; after a
		// one-second wait, the next hold fires again.
		Assert.Equal(6, bullets);
		Player.Wait(1f);
		Player.Hold(700f, 300f, 0.5f);
		Assert.True(bullets > 6);
	}

	[Fact]
	public void ShotgunFiresSpreadPelletsAndABurstThatAllHit()
	{
		StartSaved("currWeapon", "Shotgun");
		List<Vector3> directions = new List<Vector3>();
		EventManager.OnCreatedBullet += b => directions.Add(b.transform.forward);
		Player.Hold(700f, 300f, 0.95f);
		// Six bullets in a 0.95 s hold, and neighbouring directions must differ.
		Assert.Equal(6, directions.Count);
		Assert.NotEqual(directions[0], directions[1]);
		Assert.NotEqual(directions[1], directions[2]);
		Player.Wait(1f);
		// One shot: three pellets and a burst of three, 3 money each.
		Assert.Equal(118, MoneyBar.Instance.money);
	}

	[Fact]
	public void GrenadeExplodesAndThrowsCharacterIntoRagdoll()
	{
		StartSaved("currWeapon", "GrenadeLauncher");
		Player.Hold(700f, 300f, 1.5f);
		Player.Wait(1f);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		Assert.True(Character.currStrength < 100f);
		// The grenade pays at least 6.
		Assert.True(MoneyBar.Instance.money >= 106);
	}

	[Fact]
	public void SniperShotStartsAtCameraAndCameraComesBack()
	{
		StartSaved("currWeapon", "Knife");
		// The camera position before sniper mode; it is compared exactly once the camera returns.
		Vector3 camera = Camera.main.transform.position;
		Assert.True(Player.Click("WeaponModeButton"));
		Assert.True(WeaponController.Instance.m_isSniperMode);
		Assert.Equal("sniper_on", Scene.Ui["WeaponModeButton"].GetComponent<UISprite>().spriteName);
		Player.Tap(480f, 330f);
		Weapon knife = Thrown("Knife")[0];
		// In sniper mode the knife is thrown from within 1 unit of the camera.
		Assert.True(Vector3.Distance(knife.transform.position, camera) < 1f);
		Assert.True(CameraController.Instance.IsFollowWeapon);
		Player.Wait(0.3f);
		// After 0.3 s the camera has moved more than 1 along -z while following the knife.
		Assert.True(Camera.main.transform.position.z < camera.z - 1f);
		Assert.True(WaitFor(() => !CameraController.Instance.IsFollowWeapon, 5f));
		Assert.Equal(camera, Camera.main.transform.position);
	}

	[Fact]
	public void SniperKnifeHitsTheTappedChestAndHead()
	{
		StartSaved("currWeapon", "Knife");
		Vector3 camera = Camera.main.transform.position;
		Player.Click("WeaponModeButton");
		foreach (string bone in new string[] { "Spine", "Head" })
		{
			int money = MoneyBar.Instance.money;
			// Screen point of the named bone, looked up among the character's direct children.
			Vector3 p = ScreenOf(Child(Character.transform, bone));
			Player.Tap(p.x, p.y);
			// The bone name in the message tells which hit missed.
			Assert.True(WaitFor(() => MoneyBar.Instance.money == money + 5, 1.5f), bone);
			Assert.True(WaitFor(() => !CameraController.Instance.IsFollowWeapon, 5f));
			Assert.Equal(camera, Camera.main.transform.position);
		}
	}

	[Fact]
	public void SniperDirectionIsClampedToItsLimits()
	{
		StartSaved("currWeapon", "Knife");
		// 160 E presses before sniper mode; even aimed high, the knife's forward y must stay under
		// 0.53.
		for (int i = 0; i < 160; i++)
			Player.Key(KeyCode.E);
		Player.Click("WeaponModeButton");
		Player.Tap(300f, 620f);
		Vector3 forward = Thrown("Knife")[0].transform.forward;
		Assert.True(forward.y < 0.53f, forward.ToString());
	}

	[Fact]
	public void RopeTiesBoneAndHangsRagdollWhereTapped()
	{
		StartSaved("currWeapon", "Rope");
		Player.Tap(300f, 500f);
		// Tapping before anything is tied throws no rope.
		Assert.Empty(Thrown("Rope"));
		Player.Tap(480f, 291f);
		Weapon rope = Assert.Single(Thrown("Rope"));
		// The tap at 480, 291 ties the rope to the pelvis with a break force of 40.
		Assert.Equal(Character.pelvis.rigidbody, rope.m_jointToCharacter.connectedBody);
		Assert.Equal(40f, rope.m_jointToCharacter.breakForce);
		Player.Tap(300f, 500f);
		// The second tap pins the rope's other end and frees the ragdoll.
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		Player.Wait(4f);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		// After four seconds the pelvis still hangs above 1.5.
		Assert.True(Character.pelvis.position.y > 1.5f, Character.pelvis.position.ToString());
		// The pin is the tapped point at depth 6 from the camera, moved to z = 2, and must match
		// within 0.01.
		Vector3 pin = Camera.main.ScreenToWorldPoint(new Vector3(300f, 500f, 6f));
		pin.z = 2f;
		Assert.True(Vector3.Distance(pin, rope.m_secondtJoint.transform.position) < 0.01f);
		Assert.True(rope.m_secondtJoint.rigidbody.isKinematic);
	}

	[Fact]
	public void RopeIsRemovedTwoAndAHalfSecondsAfterItsJointBreaks()
	{
		StartSaved("currWeapon", "Rope");
		Player.Tap(480f, 291f);
		Player.Tap(300f, 500f);
		Player.Wait(2f);
		Weapon rope = Thrown("Rope")[0];
		Vector3 p = ScreenOf(Character.pelvis);
		// A 300-pixel pull from the pelvis breaks the joint at once.
		Player.Swipe(p.x, p.y, p.x + 300f, p.y - 300f);
		Assert.True(rope.m_jointToCharacter == null);
		// The rope is still there 2 s after the break and gone by 3.2 s, which brackets the 2.5 s
		// delay.
		Player.Wait(2f);
		Assert.True(rope != null);
		Player.Wait(1.2f);
		Assert.True(rope == null);
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_NORMAL, 8f));
	}

	[Fact]
	public void RopeTiedBoneHangsBelowThePinnedEnd()
	{
		StartSaved("currWeapon", "Rope");
		Player.Tap(480f, 393f);
		Player.Tap(480f, 450f);
		Player.Wait(2f);
		Vector3 pin = Assert.Single(Thrown("Rope")).m_secondtJoint.transform.position;
		Vector3 head = Character.headBody.transform.position;
		// The head hangs more than 0.3 below the pin and lines up with it on x to one decimal.
		Assert.True(head.y < pin.y - 0.3f, pin + " " + head);
		Assert.Equal(pin.x, head.x, 1);
	}
}
