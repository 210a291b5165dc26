/*
 * Starts from a save, sometimes with one save key overridden, acts on the ragdoll with swipes and
 * taps, and checks Character's state, strength, countdown and clips. Playing returns the first
 * animation state found playing, or "nothing", and Voice is the CharacterAudio source whose clip
 * names the sound heard.
 */
using System;
using UnityEngine;
using Xunit;

// Dragging the ragdoll, strength with knock-out and recovery, idle life.
public class CharacterTests : PlayTest
{
	private string Playing()
	{
		foreach (AnimationState state in Character.animation)
		{
			if (Character.animation.IsPlaying(state.name))
				return state.name;
		}
		return "nothing";
	}

	private AudioSource Voice
	{
		get { return Character.GetComponent<CharacterAudio>().source; }
	}

	[Fact]
	public void DragMovesBoneUnderFingerThenLeavesFreeRagdoll()
	{
		StartSaved();
		Player.Swipe(480f, 291f, 300f, 400f);
		Vector3 pelvis = ScreenOf(Character.pelvis);
		// The pelvis ends within 15 px of the swipe's end point (300, 400), so the dragged bone
		// followed the finger, and letting go leaves the body free.
		Assert.InRange(pelvis.x, 285f, 315f);
		Assert.InRange(pelvis.y, 385f, 415f);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
	}

	[Fact]
	public void NoDragWhileGettingUp()
	{
		StartSaved();
		Player.Swipe(480f, 291f, 300f, 400f);
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_FOOTING, 5f));
		Vector3 pelvis = ScreenOf(Character.pelvis);
		// This swipe starts on the pelvis while the character is getting up, yet the state becomes
		// neither free nor dragged ragdoll.
		Player.Swipe(pelvis.x, pelvis.y, pelvis.x + 200f, pelvis.y + 100f);
		Assert.NotEqual(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		Assert.NotEqual(Character.CharState.CS_RAGDOLL_DRAG, Character.charState);
	}

	[Fact]
	public void KnockOutCountsDownThenStrengthAndPoseComeBack()
	{
		StartSaved("currWeapon", "Bomb");
		// There are up to five bomb taps, each given 2 s to knock the character out, and the loop
		// stops at the first knock-out.
		for (int i = 0; i < 5 && !Character.IsZeroStrength; i++)
		{
			Player.Tap(720f, 200f);
			WaitFor(() => Character.IsZeroStrength, 2f);
		}
		Assert.True(Character.IsZeroStrength);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		Assert.Equal(10, Character.guiTimer.currSecond);
		Assert.Equal("die", Voice.clip.name);
		Player.Wait(5f);
		Assert.Equal(0f, Character.currStrength);
		Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Character.charState);
		// Five seconds into the 10 s count the timer shows 4 or 5, strength is still 0 and the
		// body is still free.
		Assert.InRange(Character.guiTimer.currSecond, 4, 5);
		Assert.True(WaitFor(() => !Character.IsZeroStrength, 5.5f));
		Assert.Equal(100f, Character.currStrength);
		Assert.Equal("wake_up", Voice.clip.name);
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_FOOTING, 3f));
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_NORMAL, 3f));
		Assert.Equal("idle", Playing());
		// The head is back at 1.7 once the character stands in idle.
		Assert.Equal(1.7f, Character.headBody.transform.position.y, 2);
	}

	[Fact]
	public void HeartRestoresStrengthOnlyBelowThreeQuarters()
	{
		StartSaved("currWeapon", "Knife");
		Player.Tap(720f, 200f);
		Player.Wait(1f);
		float strength = Character.currStrength;
		Assert.InRange(strength, 75f, 99f);
		Player.Click("HeartButton");
		Assert.Equal(2, HeartButton.Instance.HeartCount);
		// Above three quarters the click leaves strength unchanged, and the loop hits until
		// percentStrength drops below 75, when the click restores 100.
		Assert.Equal(strength, Character.currStrength);
		while (Character.percentStrength >= 75f)
		{
			Player.Tap(720f, 200f);
			Player.Wait(1f);
		}
		Player.Click("HeartButton");
		Assert.Equal(1, HeartButton.Instance.HeartCount);
		Assert.Equal("1", HeartButton.Instance.lable.text);
		Assert.Equal(100f, Character.currStrength);
	}

	[Fact]
	public void HeartClickWithNoHeartsOpensStoreOnHeartsTab()
	{
		StartSaved("PlayerHearts", 0);
		Player.Click("HeartButton");
		Player.Wait(0.5f);
		Assert.False(StoreController.Instance.IsHideStore);
		// With no hearts the click opens the store with the hearts tab's root active, and the
		// count stays 0.
		Assert.True(Scene.Ui["HeartsButton"].GetComponent<GuiTab>().root.activeInHierarchy);
		Assert.Equal(0, HeartButton.Instance.HeartCount);
	}

	[Fact]
	public void IdleLifePlaysRandomClipWithSoundThenGoesBackToIdle()
	{
		StartSaved();
		Player.Wait(5.5f);
		Assert.Equal("idle", Playing());
		Assert.False(Voice.isPlaying);
		// The character is still idle and silent at 5.5 s, and within the next 5 s a random clip
		// starts with a sound.
		Assert.True(WaitFor(() => Character.CharacterAnimation.IsPlayAnim(), 5f));
		Assert.Contains(Playing(), new string[] { "dance", "talk", "stretch" });
		Assert.True(Voice.isPlaying);
		Assert.Contains(Voice.clip.name, new string[] { "music", "hey", "stop_it", "yawn" });
		Assert.True(WaitFor(() => !Character.CharacterAnimation.IsPlayAnim(), 15f));
		Player.Wait(0.5f);
		Assert.Equal("idle", Playing());
		Assert.Equal(Character.CharAnimState.CAS_IDLE, Character.charAnimStae);
	}

	[Fact]
	public void HitPostponesIdleClip()
	{
		StartSaved("currWeapon", "Knife");
		Player.Wait(4f);
		Player.Tap(720f, 200f);
		Assert.True(WaitFor(() => Character.currStrength < 100f, 2f));
		Assert.True(WaitFor(() => Time.time >= 10.1f, 7f));
		// A hit at about 4 s keeps any idle clip from starting by the time Time.time reaches 10.1.
		Assert.False(Character.CharacterAnimation.IsPlayAnim());
	}
}
