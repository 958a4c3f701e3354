/*
 * Records the outcome of one run, building a score and a grouped deck list from the live Player,
 * Tracker and GameManager state. Each run is stored in two XML-serialized lists in PlayerPrefs,
 * one newest-first and one highest-score-first. DidWin or DidLose must run before Save, because
 * they fill the fields through SetData. Each list is cut to MaxPastRuns before it is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class PastRun {
	public const int MaxPastRuns = 100;
	public const string ByDateKey = "pastRunList";
	public const string ByScoreKey = "pastRunsByScore";

	public bool didWin;
	public int characterClass;
	public int avatar;
	public int level;
	public int floor;
	public int xp;
	public int gold;
	public int encounters;
	public int tilesWalked;
	public int score;
	public string cards;

	string[] deathWords = new string[] { "死亡", "被征服", "结束", "被肢解", "被消灭" };
	string[] deathAdjectives = new string[] { "残忍", "暴力", "冷酷", "无情", "无情" };
	public string deathText;

	public bool wasUploaded;

	public static List<PastRun> LoadAllByDate() {
		return LoadAll(ByDateKey);
	}

	/// <summary>
	/// When the score key holds nothing, the date list is sorted instead, so a store that has only
	/// the date list still yields a score ranking.
	/// </summary>
	public static List<PastRun> LoadAllByScore() {
		List<PastRun> pastRunsByScore = LoadAll(ByScoreKey);
		if (pastRunsByScore.Count == 0) {
			pastRunsByScore = SortByScore(LoadAllByDate());
		}
		return pastRunsByScore;
	}

	private static List<PastRun> LoadAll(string keyName) {
		List<PastRun> pastRunList = new List<PastRun>();
		// A missing or empty key gives an empty list rather than null.
		string value = PlayerPrefs.GetString(keyName, string.Empty);
		if (!string.IsNullOrEmpty(value)) {
			pastRunList = (List<PastRun>)DeserializeFromString(value);
		}
		return pastRunList;
	}

	private static List<PastRun> SortByScore(List<PastRun> runs) {
		return runs.OrderByDescending(p => p.score).ToList();
	}

	private void SetData() {
		this.characterClass = (int)Player.GetInstance().characterClass;
		this.avatar = Player.GetInstance().characterAvatar;
		// CurrentFloor is stored plus one, so floor index 0 is recorded as floor 1.
		this.floor = (GameManager.Instance.CurrentGameState.CurrentFloor + 1);
		this.encounters = Tracker.GetInstance().Encounters;
		this.gold = Player.GetInstance().gold;
		this.xp = Player.GetInstance().experience;
		this.level = Player.GetInstance().level;
		this.tilesWalked = Tracker.GetInstance().TilesWalked;
		// Floor 3, 4 encounters, 50 gold, 20 xp and 120 tiles give 30 + 40 + 50 + 100 - 2 = 218,
		// because tiles are divided by 50 with integer division.
		this.score = floor * 10 + encounters * 10 + gold + xp * 5 - tilesWalked / 50;
		this.wasUploaded = true;

		var originalCards = new List<PlayerCard>(Player.GetInstance().deck.originalCards);
		// Sorting by name puts equal names next to each other, so the loop below can count each
		// run of identical cards.
		originalCards = originalCards.OrderBy(x => x.name).ToList();
		cards = string.Empty;
		// First() throws on an empty list, so SetData needs at least one original card in the
		// deck.
		string currentName = originalCards.First().name;
		int nameCount = 0;
		// Each name change writes out the previous group as one line, adding the count only when
		// it is above one; A, A, B gives " - A x 2" and then " - B".
		foreach (PlayerCard card in originalCards) {
			if (card.name.Equals(currentName)) {
				nameCount++;
			} else {
				cards += " - " + currentName;
				if (nameCount > 1) {
					cards += " x " + nameCount;
				}
				cards += "\n";
				nameCount = 1;
			}
			currentName = card.name;
		}
		// The last group is never written inside the loop, so it is written here.
		cards += " - " + currentName;
		if (nameCount > 1) {
			cards += " x " + nameCount;
		}
		cards += "\n";
		Debug.Log(cards);
	}

	public void DidWin() {
		this.didWin = true;
		this.deathText = "Survived the dungeon";
		this.SetData();
	}

	public void DidLose() {
		this.didWin = false;
		this.SetData();
		// deathText is built after SetData because it reads this.floor, which SetData fills.
		this.deathText = GetDeathWord() + " " + GetDeathAdjective() + " 在层 " + this.floor;
	}

	public void Save() {
		// Each save reloads its list from PlayerPrefs and adds this instance, so calling Save
		// twice stores the run twice in both lists.
		this.SaveByScoreList();
		this.SaveByDateList();
	}

	private void SaveByDateList() {
		List<PastRun> runs = LoadAllByDate();
		// Inserting at index 0 keeps the newest run first, so trimming drops the oldest runs.
		runs.Insert(0, this);
		SaveList(ByDateKey, runs);
	}

	private void SaveByScoreList() {
		List<PastRun> runs = LoadAllByScore();
		runs.Add(this);
		// OrderByDescending is stable, so the new run goes after existing runs with an equal
		// score; trimming then drops the lowest scores.
		runs = SortByScore(runs);
		SaveList(ByScoreKey, runs);
	}

	private void SaveList(string key, List<PastRun> runs) {
		runs = trimToMaxEntries(runs);
		string serializedList = SerializeToString(runs);
		PlayerPrefs.SetString(key, serializedList);
	}

	public static List<PastRun> trimToMaxEntries(List<PastRun> pastRunList) {
		if (pastRunList.Count <= MaxPastRuns)
			return pastRunList;
		// Keeps the first MaxPastRuns entries, which are the newest or the highest scoring,
		// depending on the list.
		return pastRunList.GetRange(0, MaxPastRuns);
	}

	public static string SerializeToString(object obj) {
		// The serializer is built from the runtime type, which SaveList always passes as a
		// List<PastRun>, the same type DeserializeFromString reads.
		XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
		using (StringWriter textWriter = new StringWriter()) {
			xmlSerializer.Serialize(textWriter, obj);
			return textWriter.ToString();
		}
	}

	public static object DeserializeFromString(string str) {
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<PastRun>));
		using (StringReader textReader = new StringReader(str)) {
			return xmlSerializer.Deserialize(textReader);
		}
	}

	string GetDeathWord() {
		return this.deathWords[UnityEngine.Random.Range(0, this.deathWords.Length)];
	}

	string GetDeathAdjective() {
		return this.deathAdjectives[UnityEngine.Random.Range(0, this.deathWords.Length)];
	}

}
