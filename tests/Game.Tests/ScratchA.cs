using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchA : GameTest
{
	private readonly ITestOutputHelper m_out;
	public ScratchA(ITestOutputHelper o) { m_out = o; }

	void StartWith(string weapon)
	{
		Engine.Reset(DataPath);
		PlayerPrefs.SetInt("WasBriefing", 1);
		PlayerPrefs.SetString("currWeapon", weapon);
		PlayerPrefs.Save();
		Start();
	}

	string Weapons()
	{
		string s = "";
		foreach (Weapon w in (Weapon[])UnityEngine.Object.FindObjectsOfType(typeof(Weapon))) s += w.name + w.transform.position + (w.transform.parent != null ? "@" + w.transform.parent.name : "") + " ";
		return s;
	}

	[Theory]
	[InlineData("Knife")]
	[InlineData("Hammer")]
	[InlineData("Axe")]
	[InlineData("Bomb")]
	public void Throw(string name)
	{
		StartWith(name);
		Character c = CharacterChangeController.Instance.CurrentCharacter;
		foreach (float x in new float[] { 200, 760 })
		{
			Player.Tap(x, 450);
			m_out.WriteLine("after tap " + Weapons());
			for (int i = 0; i < 12; i++)
			{
				Player.Wait(0.25f);
				m_out.WriteLine(Time.time + " " + c.charState + " " + c.charAnimStae + " str " + c.currStrength + " money " + MoneyBar.Instance.money + " stuck " + c.stuckWeapons.Count + " " + Weapons());
			}
		}
		foreach (string l in Log) m_out.WriteLine(l);
	}
}
