/*
 * Starts each test from a save, moves the camera rig with the W/Q zoom keys, the E/R tilt keys,
 * pinches and two-finger drags, and then reads the rig's world z, its x and its wrapped x angle.
 * Press calls Player.Key once for each counted frame.
 */
using System;
using UnityEngine;
using Xunit;

// The camera's zoom, tilt, its screen colliders and its follow of the head.
public class CameraTests : PlayTest
{
	private static Transform Rig
	{
		get { return CameraController.Instance.transform; }
	}

	private void Press(KeyCode key, int frames)
	{
		for (int i = 0; i < frames; i++)
			Player.Key(key);
	}

	[Fact]
	public void KeysAndPinchZoomAndTiltCameraAndMoveItsColliders()
	{
		StartSaved();
		ScreenColliders walls = ScreenColliders.Instance;
		float top = walls.bodyTop.transform.position.y;
		Press(KeyCode.W, 10);
		Assert.Equal(5.6f, Rig.position.z, 3);
		Press(KeyCode.Q, 5);
		Assert.Equal(5.8f, Rig.position.z, 3);
		Assert.True(walls.bodyTop.transform.position.y < top);
		// The side colliders turn with zoom: bodyLeft yaws by PositionZ × 1.8 degrees, and
		// bodyRight by the negative of that, which wraps to 360 minus it.
		Assert.Equal(CameraController.Instance.PositionZ * 1.8f, walls.bodyLeft.transform.localEulerAngles.y, 2);
		Assert.Equal(360f - CameraController.Instance.PositionZ * 1.8f, walls.bodyRight.transform.localEulerAngles.y, 2);
		Press(KeyCode.E, 10);
		Assert.Equal(1f, Rig.eulerAngles.x, 2);
		Press(KeyCode.R, 20);
		// Tilt moves 0.1° per press, so 10 E presses give 1°, and then 20 R presses give −1°,
		// which reads back wrapped as 359°.
		Assert.Equal(359f, Rig.eulerAngles.x, 2);
		Player.Pinch(200f);
		Assert.True(Rig.position.z < 5.0f, Rig.position.z.ToString());
		Player.Pinch(-200f);
		Assert.True(Rig.position.z > 5.5f, Rig.position.z.ToString());
	}

	[Fact]
	public void ZoomAndTiltStayWithinLimits()
	{
		StartSaved();
		Press(KeyCode.Q, 100);
		Assert.Equal(9f, Rig.position.z, 3);
		Press(KeyCode.W, 200);
		Assert.Equal(3.5f, Rig.position.z, 3);
		Press(KeyCode.E, 200);
		Assert.Equal(15f, Rig.eulerAngles.x, 2);
		Press(KeyCode.R, 400);
		// Zoom stays between 3.5 and 9, and tilt stays within ±15°, which shows as 345° once
		// wrapped.
		Assert.Equal(345f, Rig.eulerAngles.x, 2);
	}

	[Fact]
	public void TwoFingerDragTiltsTheCameraUpToItsLimit()
	{
		StartSaved();
		Player.Drag2(0f, 60f);
		Assert.Equal(1.8f, Rig.eulerAngles.x, 2);
		Player.Drag2(0f, 600f);
		// A 60 px drag tilts by 1.8°, which is 0.03° per pixel, and 600 px would give 18° but
		// stops at 15°.
		Assert.Equal(15f, Rig.eulerAngles.x, 2);
	}

	[Fact]
	public void CameraFollowsHeadAlongXWithinItsBand()
	{
		StartSaved();
		Player.Swipe(480f, 393f, 100f, 393f);
		Player.Wait(1f);
		Assert.True(Character.headBody.transform.position.x > 2f);
		Assert.InRange(Rig.position.x, 1.5f, 1.6f);
		Assert.True(CameraController.Instance.m_turnTransform.localEulerAngles.y > 1f);
		Assert.True(WaitFor(() => Character.charState == Character.CharState.CS_NORMAL, 5f));
		Player.Wait(1f);
		Assert.Equal(0f, Rig.position.x, 2);
	}
}
