using UnityEngine;
using Xunit;

// Jobs 21 (debug helpers) and 22 (effects).
public class DebugAndEffectsTests : PartTest
{
	[Fact]
	public void ShowPositionButtonsNudgeTheObjectByAFortiethOfAUnit()
	{
		Start();
		GameObject marker = new GameObject("Marker");
		marker.transform.localPosition = new Vector3(1f, 2f, 3f);
		marker.AddComponent<ShowPosition>();
		foreach (string button in new string[] { ">> x", ">> x", "<< x", "<< y", ">> z" })
		{
			GUI.Click(button);
			Engine.Frame();
		}
		Vector3 p = marker.transform.localPosition;
		Assert.Equal(1.025, p.x, 4);
		Assert.Equal(1.975, p.y, 4);
		Assert.Equal(3.025, p.z, 4);
	}

	[Fact]
	public void AnimTestStepsItsClipWithSpaceAndTheArrows()
	{
		Start();
		GameObject model = new GameObject("Model");
		AnimationClip walk = new AnimationClip("walk", 2f, true);
		model.AddComponent<Animation>().AddClip(walk, "walk");
		model.AddComponent<AnimTest>().clip = walk;
		Engine.Frame();
		Assert.True(Logged("walk : 2 : 1"));
		int from = Log.Count;
		Player.Key(KeyCode.Space);
		Input.SetKey(KeyCode.LeftArrow, true);
		Engine.RunFrames(2);
		Input.SetKey(KeyCode.LeftArrow, false);
		Input.SetKey(KeyCode.RightArrow, true);
		Engine.Frame();
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Frame();
		Assert.Equal(new string[] { "1", "2", "3", "2" }, Log.GetRange(from, Log.Count - from));
	}

	[Fact]
	public void ExplosionTurnsLosesItsFinishedParticlesThenGoes()
	{
		StartWith("WasBriefing", 1, "PlayerMoney", 1000);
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
		Assert.InRange(explosion.transform.eulerAngles.y - turn, 28f, 32f);
		Assert.Equal(1, explosion.transform.childCount);
		Player.Wait(1.5f);
		Assert.True(explosion == null);
	}
}
