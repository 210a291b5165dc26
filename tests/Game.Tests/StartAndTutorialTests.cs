/*
 * Checks what starting brings back from saved prefs, and how the first-run tutorial locks input
 * and walks its steps. Step reads the tutorial's progress as the name of the first active child
 * under the briefing task object. IsInputLocked reads whether the input recognizers are switched
 * off. PlayToAttackStep replays the taps and clicks that the order test shows reach the attack
 * step. Later-run tests go through StartSaved, which seeds the random sequence, and first-run
 * tests call Start(true) directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Starting the game and the first run's tutorial.
public class StartAndTutorialTests : PlayTest
{
	/// <summary>
	/// Returns "done" when there is no briefing task object, the first active child's name
	/// otherwise, and "none" when every child is inactive.
	/// </summary>
	private string Step()
	{
		if (Scene.BriefingTasks == null)
			return "done";
		Transform tasks = Scene.BriefingTasks.transform;
		for (int i = 0; i < tasks.childCount; i++)
		{
			if (tasks.GetChild(i).gameObject.activeSelf)
				return tasks.GetChild(i).name;
		}
		return "none";
	}

	private bool IsTabOpen(string name)
	{
		// Uses activeInHierarchy, so a tab whose parent is hidden also counts as closed.
		return Scene.Ui[name].GetComponent<GuiTab>().root.activeInHierarchy;
	}

	private bool IsInputLocked
	{
		get { return !InputController.Instance.m_inputRecognizers.activeSelf; }
	}

	// Plays the tutorial up to its attack step.
	private void PlayToAttackStep()
	{
		// Uses the same inputs and waits as TutorialRunsItsStepsInOrder, up to the TaskAttack
		// step.
		Start(true);
		Player.Tap(100f, 500f);
		Player.Click("BriefingNextButton");
		Player.Wait(0.3f);
		Player.Click("MoneyBar");
		Player.Wait(0.5f);
		Player.Click("Rope");
		Player.Wait(0.5f);
		Player.Tap(480f, 291f);
		Player.Tap(300f, 500f);
	}

	[Fact]
	public void StartRestoresSavedGameAndSkipsTutorial()
	{
		// Sound 0 is saved as off; each restored value is checked below.
		StartSaved("PlayerMoney", 250, "PlayerHearts", 5, "sound", 0, "currWeapon", "Axe", "currentHat", "Cap", "currentSkin", "Zombie");
		Assert.Equal("250", MoneyBar.Instance.label.text);
		Assert.Equal(5, HeartButton.Instance.HeartCount);
		Assert.False(GuiSoundButton.Instance.IsSoundEnabled);
		Assert.Equal("sound_off", GuiSoundButton.Instance.background.spriteName);
		Assert.Equal("Axe", WeaponController.Instance.GetCurrentWeaponName());
		Assert.NotNull(Child(Character.hatPivot, "Cap"));
		Assert.Equal("Zombie", Character.model.GetComponent<Renderer>().material.name);
		// A restored character carries no DecalTargets child.
		Assert.Null(Child(Character.transform, "DecalTargets"));
		Assert.Equal("done", Step());
		Assert.False(IsInputLocked);
		Assert.Equal(Character.CharState.CS_NORMAL, Character.charState);
		// When any line contains "Error:", the message lists the whole log.
		Assert.False(Logged("Error:"), string.Join("\n", Log));
	}

	[Fact]
	public void FirstRunStartsTutorialWithStartValues()
	{
		// Start(true) skips Engine.Reset, so the hearts saved here are present at start; the first
		// run must still show 2 hearts and 100 money.
		Engine.Reset(DataPath);
		PlayerPrefs.SetInt("PlayerHearts", 5);
		PlayerPrefs.Save();
		Start(true);
		Assert.Equal("TaskOneTap", Step());
		Assert.True(IsInputLocked);
		Assert.Equal(2, HeartButton.Instance.HeartCount);
		Assert.Equal(100, MoneyBar.Instance.money);
		Assert.Null(WeaponController.Instance.GetCurrentWeapon());
	}

	[Fact]
	public void TutorialRunsItsStepsInOrderThenUnlocksInput()
	{
		Start(true);
		List<string> steps = new List<string> { Step() };
		Player.Tap(100f, 500f);
		steps.Add(Step());
		Player.Click("BriefingNextButton");
		steps.Add(Step());
		Player.Wait(0.3f);
		Player.Click("MoneyBar");
		Player.Wait(0.5f);
		steps.Add(Step());
		Assert.True(IsTabOpen("JointTab"));
		Player.Click("Rope");
		Player.Wait(0.5f);
		steps.Add(Step());
		Assert.True(StoreController.Instance.IsHideStore);
		Player.Tap(480f, 291f);
		steps.Add(Step());
		Player.Tap(300f, 500f);
		steps.Add(Step());
		// Waits up to five seconds for the attack step to end by itself.
		Assert.True(WaitFor(() => Step() == "TaskPlayMiniGame", 5f));
		steps.Add(Step());
		Player.Wait(0.5f);
		// Opening the mini-game is the last step, after which Step reports "done".
		Assert.True(Player.Click("RagdollGameButton"));
		steps.Add(Step());
		Assert.Equal(new string[] { "TaskOneTap", "TaskNext", "TaskOpenShop", "TaskTakeRope", "TaskTapOnCharacter", "TaskAttachJoint", "TaskAttack", "TaskPlayMiniGame", "done" }, steps);
		Assert.Equal(1, PlayerPrefs.GetInt("WasBriefing"));
		Assert.False(IsInputLocked);
		Assert.True(InputController.Instance.isRagdollControlEnabled);
		Assert.True(MoneyBar.Instance.clickEnabled);
		Assert.True(Scene.Ui["ClothesButton"].collider.enabled);
	}

	[Fact]
	public void TutorialLocksInputUntilItsStepAllowsIt()
	{
		Start(true);
		// A swipe during TaskOneTap must not throw the character out of its normal state.
		Player.Swipe(480f, 291f, 300f, 400f);
		Assert.Equal(Character.CharState.CS_NORMAL, Character.charState);
		Assert.Equal("TaskOneTap", Step());
		// Money bar clicks are ignored in TaskOneTap and right after BriefingNextButton; the store
		// opens only after a 0.2 s wait.
		Player.Click("MoneyBar");
		Assert.True(StoreController.Instance.IsHideStore);
		Assert.Equal("TaskNext", Step());
		Player.Click("BriefingNextButton");
		Player.Click("MoneyBar");
		Assert.True(StoreController.Instance.IsHideStore);
		Player.Wait(0.2f);
		Player.Click("MoneyBar");
		Player.Wait(0.5f);
		Assert.False(StoreController.Instance.IsHideStore);
		Assert.Equal("TaskTakeRope", Step());
		// In TaskTakeRope the throw tab cannot be opened, and the joint tab stays open.
		Player.Click("ThrowTab");
		Assert.True(IsTabOpen("JointTab"));
		Assert.False(IsTabOpen("ThrowTab"));
	}

	[Fact]
	public void AttackStepCountsToThreeThenKnocksOut()
	{
		PlayToAttackStep();
		UILabel label = Scene.BriefingTasks.GetComponentInChildren<BriefingTaskAttack>().m_attackCountLabel;
		Assert.Equal("ATTACK 0 / 3", label.text);
		Assert.Equal(100f, Character.currStrength);
		// The count goes from 0 / 3 to 3 / 3 with no further input, then the character is knocked
		// out.
		Assert.True(WaitFor(() => Step() != "TaskAttack", 5f));
		Assert.Equal("ATTACK 3 / 3", label.text);
		Assert.True(Character.IsZeroStrength);
		Assert.Equal("TaskPlayMiniGame", Step());
	}
}
