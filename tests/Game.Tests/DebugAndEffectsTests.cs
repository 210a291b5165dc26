/*
 * Checks the debug panels through taps, keys and the log, and checks how long a bomb's explosion
 * effect lasts.
 */
using UnityEngine;
using Xunit;

// Debug helpers and effects.
public class DebugAndEffectsTests : PartTest
{
	[Fact]
	public void ShowPositionButtonsNudgeTheObjectByAFortiethOfAUnit()
	{
		Start();
		// The buttons >> x, << y and >> z.
		Player.Tap(80f, 525f);
		Player.Tap(25f, 490f);
		Player.Tap(80f, 455f);
		// The panel draws its text before its buttons: the next frame shows the last change.
		Player.Wait(0.1f);
		// Each button moves the object by 1/40 = 0.025 units, here plus on x, minus on y and plus
		// on z.
		Assert.Contains("gui 0.025 -0.025 0.025", Player.Show());
	}

	[Fact]
	public void AnimTestStepsItsClipWithSpaceAndTheArrows()
	{
		Start();
		Assert.True(Logged("walk : 2 : 1"));
		int from = Log.Count;
		Player.Key(KeyCode.Space);
		Player.Key(KeyCode.RightArrow);
		Player.Key(KeyCode.RightArrow);
		Player.Key(KeyCode.LeftArrow);
		// Space logs 1, each right arrow adds one and the left arrow takes one away.
		Assert.Equal(new string[] { "1", "2", "3", "2" }, Log.GetRange(from, Log.Count - from));
	}

	[Fact]
	public void ExplosionTurnsLosesItsFinishedParticlesThenGoes()
	{
		StartWith("WasBriefing", 1, "PlayerMoney", 1000);
		// The fixed seed makes the random outcome of the bomb tap repeat from run to run.
		UnityEngine.Random.InitState(7);
		Click("MoneyBar", "Bomb");
		Player.Key(KeyCode.Escape);
		Player.Tap(700f, 500f);
		CFX2_AutoRotate explosion = null;
		for (int i = 0; i < 150 && explosion == null; i++)
		{
			Engine.Frame();
			explosion = Object.FindObjectOfType<CFX2_AutoRotate>();
		}
		Assert.NotNull(explosion);
		float turn = explosion.transform.eulerAngles.y;
		Assert.Equal(2, explosion.transform.childCount);
		Player.Wait(0.75f);
		// The effect turns about 30° in 0.75 s while one of its two children is removed, and 1.5 s
		// later the whole effect is gone.
		Assert.InRange(explosion.transform.eulerAngles.y - turn, 28f, 32f);
		Assert.Equal(1, explosion.transform.childCount);
		Player.Wait(1.5f);
		Assert.True(explosion == null);
	}
}
