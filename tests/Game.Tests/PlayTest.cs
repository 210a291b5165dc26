using System;
using UnityEngine;

// A later run on prefs saved as an earlier run would leave them, with a fixed random sequence.
public abstract class PlayTest : GameTest
{
	protected Character Character
	{
		get { return CharacterChangeController.Instance.CurrentCharacter; }
	}

	protected void StartSaved(params object[] prefs)
	{
		SavePrefs(prefs);
		Start();
		UnityEngine.Random.InitState(7);
	}

	protected static T[] All<T>() where T : Component
	{
		return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));
	}

	protected static Transform Child(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i).name == name)
				return parent.GetChild(i);
		}
		return null;
	}

	protected static Vector3 ScreenOf(Transform t)
	{
		return Camera.main.WorldToScreenPoint(t.position);
	}

	// Waits up to the given seconds until the condition holds; true when it did.
	protected static bool WaitFor(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += Engine.FrameTime)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}
}
