/*
 * Tracks which character classes are unlocked and which have won a game, storing both as 0/1
 * integers in PlayerPrefs. A lazily created shared instance caches the six unlock flags when it is
 * built, while win flags are read from PlayerPrefs whenever Royal is checked. DoUnlock and
 * DefeatedGameAs push a message onto a stack when a class first becomes available.
 * CheckClassUnlocked opens the dialog if any are pending, and NextUnlockMessage pops them newest
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Achievements
{

	static Achievements instance = null;

	/// <summary>
	/// Cached unlock flags, index-aligned with unlockStrings: 0 is Viking through 5 Nomad.
	/// </summary>
	bool[] isUnlocked;
	string[] unlockStrings = { "IsVikingUnlocked", "IsSorcerorUnlocked", "IsBishopUnlocked", "IsSoothsayerUnlocked", "IsHoodlumUnlocked", "IsNomadUnlocked" };
	string[] defeatGameStrings = { "WonAsCrusader", "WonAsViking", "WonAsSorcerer", "WonAsBishop", "WonAsSoothsayer", "WonAsHoodlum", "WonAsNomad", "WonAsRoyal" };

	Stack<string> unlockMessages;

	public Achievements()
	{
		unlockMessages = new Stack<string>();
		isUnlocked = new bool[unlockStrings.Length];
		// Missing keys default to 0, so a fresh install starts with each of these classes locked.
		isUnlocked[0] = (PlayerPrefs.GetInt(unlockStrings[0], 0) == 1) ? true : false;
		isUnlocked[1] = (PlayerPrefs.GetInt(unlockStrings[1], 0) == 1) ? true : false;
		isUnlocked[2] = (PlayerPrefs.GetInt(unlockStrings[2], 0) == 1) ? true : false;
		isUnlocked[3] = (PlayerPrefs.GetInt(unlockStrings[3], 0) == 1) ? true : false;
		isUnlocked[4] = (PlayerPrefs.GetInt(unlockStrings[4], 0) == 1) ? true : false;
		isUnlocked[5] = (PlayerPrefs.GetInt(unlockStrings[5], 0) == 1) ? true : false;
	}

	public static Achievements Instance()
	{
		if (instance == null)
		{
			instance = new Achievements();
		}

		return instance;
	}


	/// <summary>
	/// Resets every stored unlock and win key and the cached flags; messages already on the stack
	/// stay queued.
	/// </summary>
	public void Clear()
	{
		foreach(string s in unlockStrings)
		{
			PlayerPrefs.SetInt(s, 0);
		}
		foreach(string s in defeatGameStrings)
		{
			PlayerPrefs.SetInt(s,0);
		}
		for(int i = 0; i < isUnlocked.Length; i++)
		{
			isUnlocked[i] = false;
		}
	}

	public bool IsUnlocked(CharacterClass characterClass)
	{
		bool isUnlocked = false;

		switch (characterClass)
		{
		case CharacterClass.Crusader:
			isUnlocked = true;
			break;
		case CharacterClass.Viking:
			isUnlocked = this.isUnlocked[0];
			break;
		case CharacterClass.Sorcerer:
			isUnlocked = this.isUnlocked[1];
			break;
		case CharacterClass.Bishop:
			isUnlocked = this.isUnlocked[2];
			break;
		case CharacterClass.Soothsayer:
			isUnlocked = this.isUnlocked[3];
			break;
		case CharacterClass.Hoodlum:
			isUnlocked = this.isUnlocked[4];
			break;
		case CharacterClass.Nomad:
			isUnlocked = this.isUnlocked[5];
			break;
		case CharacterClass.Royal:
			isUnlocked = true;
			// Length - 1 skips the last key, so a Royal win is not required: wins for the seven
			// other classes make this true.
			for (int i = 0; i < (defeatGameStrings.Length - 1); i++)
			{
				if (PlayerPrefs.GetInt (defeatGameStrings [i], 0) == 0)
				{
					isUnlocked = false;
				}
			}
			break;
		}

		return isUnlocked;
	}

	/// <summary>
	/// Crusader, and any class already unlocked, returns before a message is pushed, so each class
	/// yields at most one message.
	/// </summary>
	public void DoUnlock(CharacterClass characterClass)
	{
		//already unlocked
		if (IsUnlocked (characterClass))
			return;
		
		//push message
		unlockMessages.Push ("THE " + characterClass.ToString().ToUpper());

		//dispatch
		switch (characterClass)
		{
		case CharacterClass.Viking:
			doUnlock (0);
			break;
		case CharacterClass.Sorcerer:
			doUnlock (1);
			break;
		case CharacterClass.Bishop:
			doUnlock (2);
			break;
		case CharacterClass.Soothsayer:
			doUnlock (3);
			break;
		case CharacterClass.Hoodlum:
			doUnlock (4);
			break;
		case CharacterClass.Nomad:
			doUnlock (5);
			break;
		case CharacterClass.Royal:
			// Royal has no cached flag; unlocking it writes the win keys its check reads, leaving
			// the last one untouched.
			for (int i = 0; i < (defeatGameStrings.Length - 1); i++)
			{
				PlayerPrefs.SetInt (defeatGameStrings [i], 1);
			}
			break;
		}
	}

	void doUnlock(int i)
	{
		isUnlocked [i] = true;
		PlayerPrefs.SetInt (unlockStrings [i], 1);
	}

	public string GetUnlockRequirements(CharacterClass characterClass)
	{
		string unlockReq = string.Empty;
		switch (characterClass)
		{
		case CharacterClass.Viking:
			unlockReq = "使用任意角色达到第5层";
			break;
		case CharacterClass.Sorcerer:
			unlockReq = "一回合使用4张魔法卡";
			break;
		case CharacterClass.Bishop:
			unlockReq = "在一次战斗中使用三种消耗性生命药水";
			break;
		case CharacterClass.Soothsayer:
			unlockReq = "打败最终BOSS";
			break;
		case CharacterClass.Hoodlum:
			unlockReq = "一回合打10张牌";
			break;
		case CharacterClass.Nomad:
			unlockReq = "拥有10点能量时结束战斗";
			break;
		case CharacterClass.Royal:
			unlockReq = "用其他职业击败最终BOSS";
			break;
		}

		return unlockReq;
	}

	/// <summary>
	/// The enum value indexes defeatGameStrings directly, so enum order must match that array.
	/// Royal's status is read before and after the write, so the message is pushed only when it
	/// changes from locked to unlocked.
	/// </summary>
	public void DefeatedGameAs(CharacterClass characterClass)
	{
		//first check if royal is unlocked
		bool royalUnlocked = IsUnlocked (CharacterClass.Royal);
		//mark class victory
		PlayerPrefs.SetInt (defeatGameStrings[(int)characterClass], 1);
		//check if royal got unlocked
		if (IsUnlocked (CharacterClass.Royal) && !royalUnlocked)
		{
			unlockMessages.Push ("THE ROYAL");
		}
	}

	public void CheckClassUnlocked()
	{
		if (unlockMessages.Count > 0)
		{
			PlayerCharacterController.Instance.ShowUnlockClassDialog();
		}
	}

	/// <summary>
	/// Returns an empty string once the stack is drained.
	/// </summary>
	public string NextUnlockMessage()
	{
		if (unlockMessages.Count > 0)
			return unlockMessages.Pop ();
		else
			return string.Empty;
	}
}
