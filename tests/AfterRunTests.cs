/*
 * Checks the scenes a run ends in. Each test first sets up what the run leaves behind: a
 * GameManager, player and tracker through RunEnded, a save file, saved PastRuns or score rows. It
 * then loads a scene, clicks and types, and reads back shown text, log lines, the save file,
 * PlayerPrefs and the scores file. Tests that need scores start a separate score server under mono
 * on a free loopback port, with a temporary JSON file of rows that it serves and adds to, and set
 * http_proxy so the game's requests reach it. Dispose undoes all of that after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes after a run (death, victory, credits, score entry, high scores, history) and the
/// older menu and high scores. Score jobs talk to the score server stand-in, started here on a
/// free port and reached through http_proxy as the README starts it.
/// </summary>
public class AfterRunTests : GameTest, IDisposable
{
    /// <summary>
    /// The score server process; null unless StartServer ran in this test.
    /// </summary>
    private Process server;
    /// <summary>
    /// Temporary file with the server's scores JSON; tests read it to see what the game posted.
    /// Null when no server was started.
    /// </summary>
    private string scoresFile;

    /// <summary>
    /// Declared with new and listed again through IDisposable, so the interface call reaches this
    /// method rather than GameTest's. The proxy variable is cleared first so that the next test's
    /// requests are not sent to a port that is about to close. The process is killed only if it is
    /// still running, and the scores file is deleted after the base cleanup has run.
    /// </summary>
    public new void Dispose()
    {
        Environment.SetEnvironmentVariable("http_proxy", null);
        if (server != null && !server.HasExited) server.Kill();
        server?.Dispose();
        base.Dispose();
        if (scoresFile != null) File.Delete(scoresFile);
    }

    /// <summary>
    /// Binding to port 0 makes the system pick an unused loopback port; the listener is stopped at
    /// once so that the server, or nothing at all, can use that number.
    /// </summary>
    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the score server stand-in with these scores (JSON rows) and points the game's requests at it.</summary>
    private void StartServer(string rows = "")
    {
        // The build configuration is the name of the folder above the test output folder. For
        // example, ".../tests/bin/Debug/net48/" is trimmed to ".../net48", its directory is
        // ".../bin/Debug", and GetFileName of that gives "Debug".
        string testDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        string config = Path.GetFileName(Path.GetDirectoryName(testDir));
        // The loop below walks up through parent folders until one holds stubs/ScoreServer; if no
        // ancestor does, root becomes null and the next FullName access throws.
        DirectoryInfo root = new DirectoryInfo(testDir);
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "ScoreServer"))) root = root.Parent;
        string exe = Path.Combine(root.FullName, "stubs", "ScoreServer", "bin", config, "net48", "ScoreServer.exe");
        scoresFile = Path.GetTempFileName();
        // Rows are inserted between the brackets as given, so the default empty string makes an
        // empty scores list and several rows must be joined with commas by the caller.
        File.WriteAllText(scoresFile, "{\"scores\":[" + rows + "]}");
        int port = FreePort();
        // The paths are quoted so they survive spaces. Standard output is redirected so that its
        // first line can be read below.
        server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + scoresFile + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
        // ReadLine blocks until the server prints its first line, so http_proxy is set only after
        // it reports that it is listening.
        Assert.StartsWith("score server listening", server.StandardOutput.ReadLine());
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Polls done every 0.1 s of game time, about 60 times with the default 6 s. The final assert
    /// repeats the check and shows Screen as its message on failure.
    /// </summary>
    private static void WaitFor(Func<bool> done, float seconds = 6)
    {
        for (float waited = 0; !done() && waited < seconds; waited += 0.1f) Wait(0.1f);
        Assert.True(done(), Screen);
    }

    /// <summary>
    /// What a run leaves behind: the Floor scene's GameManager (gone with its scene, keeping its
    /// fields), the player of the class chosen and the tracker.
    /// </summary>
    private static void RunEnded(int floorIndex, CharacterClass characterClass, int avatar, int gold, int xp, int encounters, int tiles)
    {
        // The object is deactivated before the component is added, so this GameManager stands only
        // as a holder of fields, like one left over from the unloaded Floor scene.
        GameObject floorScene = new GameObject("Game Manager");
        floorScene.SetActive(false);
        GameManager.Instance = floorScene.AddComponent<GameManager>();
        // No floors are needed; the scenes read the floor index and show it plus one, so index 2
        // shows as "层数: 3".
        GameManager.Instance.CurrentGameState = new SaveGame(new List<Floor>(), floorIndex);
        GameManager.characterClass = characterClass;
        GameManager.characterAvatar = avatar;
        // A fresh player is made before gold and experience are set, so the values set here are
        // the run's own.
        Player.ResetInstance();
        Player.GetInstance().gold = gold;
        Player.GetInstance().experience = xp;
        Tracker.GetInstance().Encounters = encounters;
        Tracker.GetInstance().TilesWalked = tiles;
    }

    /// <summary>
    /// The contents are arbitrary: these tests depend only on whether a file exists at the save
    /// path.
    /// </summary>
    private static void SaveFileExists() => File.WriteAllText(GameManager.GetSaveFilePath(), "saved run");

    private static string NameInput => Engine.Find("Name Input").GetComponent<UnityEngine.UI.InputField>().text;

    /// <summary>
    /// Keeps the Screen lines that start with prefix and drops the prefix. For example, "text Text:
    /// Survived the dungeon" with "text Text: " gives "Survived the dungeon".
    /// </summary>
    private static List<string> Lines(string prefix) =>
        Screen.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToList();

    [Fact]
    public void YouDied_ShowsTheRunAndItsScore_DeletesTheSave_ThenScoreEntryAndMenuWithoutContinue()
    {
        // Arguments: floor index 2, Viking, avatar 0, 25 gold, 6 experience, 4 encounters, 260
        // tiles.
        RunEnded(2, CharacterClass.Viking, 0, 25, 6, 4, 260);
        SaveFileExists();
        Load("YouDied");
        Assert.Equal("层数: 3", TextOf("Floors Text"));
        Assert.Equal("遭遇战: 4", TextOf("Encounters Text"));
        Assert.Equal("金币: 25", TextOf("Gold Text"));
        Assert.Equal("经验: 6", TextOf("Experience Text"));
        Assert.Equal("行进距离: 260", TextOf("Tiles Walked Text"));
        Assert.Equal("分数: 120", TextOf("Score Text"));
        Assert.True(Logged("[sound] VideoGameSFX_whoopCrash_01"));
        // Loading YouDied alone removes the save, since nothing else ran after SaveFileExists.
        Assert.False(GameManager.CanLoadFromFile());

        Click("Proceed Button");
        Assert.Equal("EnterScore", Engine.ActiveScene);
        // Skipping must send nothing; the last assert checks that no [http] line was logged.
        Click("Skip Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
        // With the save gone the new menu offers no Continue.
        Assert.False(Shown("Continue Button"));
        Assert.False(Logged("[http]"));
    }

    [Fact]
    public void YouWon_DeletesTheSave_CreditsScrollUpWithTheTheme_ThenTheRunsNumbers()
    {
        RunEnded(9, CharacterClass.Royal, 1, 100, 20, 30, 1000);
        SaveFileExists();
        Load("YouWon");
        Assert.True(Shown("Victory Text"));
        Assert.True(Logged("[sound] VideoGameSFX_powerup_02"));
        Assert.False(GameManager.CanLoadFromFile());

        Click("Proceed Button");
        Assert.Equal("EndCredits", Engine.ActiveScene);
        Assert.True(Logged("[music] Theme (looping)"));
        // The credits are checked by world position: over 1.5 s their y must rise by more than
        // 0.1.
        float start = Engine.Find("Credits Text").transform.position.y;
        Wait(1.5f);
        Assert.True(Engine.Find("Credits Text").transform.position.y > start + 0.1f);

        // Proceeding from the credits leads to YouDied, which scores this run's numbers as 580.
        Click("Proceed Button");
        Assert.Equal("YouDied", Engine.ActiveScene);
        Assert.Equal("分数: 580", TextOf("Score Text"));
    }

    [Fact]
    public void EnterScore_SendsTheStrippedNameWithTheRun_RemembersTheName_AndReturnsToTheMenu()
    {
        StartServer();
        // EnterScore reads these Player fields rather than the GameManager and tracker, so
        // RunEnded is not used here.
        Player.GetInstance().score = 77;
        Player.GetInstance().characterClass = CharacterClass.Nomad;
        Player.GetInstance().characterAvatar = 1;
        Player.GetInstance().didWin = true;
        Load("EnterScore");
        // With no stored name, the input starts as "player one".
        Assert.Equal("player one", NameInput);

        // Stripping keeps letters, digits, spaces and hyphens. So "Bob_ O'Neil-2 勇者!" loses "_",
        // "'", "勇者" and "!", giving "Bob ONeil-2 " with its trailing space kept.
        Engine.TypeText("Name Input", "Bob_ O'Neil-2 勇者!");
        Click("Submit Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
        // The post finishes after the scene has already changed, so the test waits until the
        // server has written the name to its file.
        WaitFor(() => File.ReadAllText(scoresFile).Contains("ONeil"));
        ScoreDataRowV2 row = JsonUtility.FromJson<ScoreDataV2>(File.ReadAllText(scoresFile)).scores.Single();
        // The row carries the Nomad as class 6 and the win as 1.
        Assert.Equal(("Bob ONeil-2 ", 77, 6, 1, 1), (row.name, row.score, row.characterClass, row.avatar, row.didWin));

        Load("EnterScore");
        // On the next visit the input starts with the submitted name instead of "player one".
        Assert.Equal("Bob ONeil-2 ", NameInput);
    }

    [Fact]
    public void EnterScore_ANameWithNothingLeftAfterStripping_IsRefused()
    {
        Load("EnterScore");
        // Every character here is stripped, so the name is empty and refused: the scene stays,
        // nothing is submitted, and the playername preference is never written.
        Engine.TypeText("Name Input", "勇者!!");
        Click("Submit Button", 0.5f);
        Assert.Equal("EnterScore", Engine.ActiveScene);
        Assert.True(Shown("Submit Button"));
        Assert.False(Logged("Submitting high score"));
        Assert.Equal("player one", PlayerPrefs.GetString("playername", "player one"));
    }

    [Fact]
    public void HighScores_AClassShowsOnlyItsScoresBestFirst_WithMarks_EmptyClassesSayBeFirst_BackTwice()
    {
        // Two rows have characterClass 3, which the Bishop button shows, best (90) above low (10).
        // The 500 row has class 1 and must not appear. No row has the Royal's class.
        StartServer(
            "{\"name\":\"low\",\"score\":10,\"characterClass\":3,\"avatar\":0,\"didWin\":0}," +
            "{\"name\":\"other\",\"score\":500,\"characterClass\":1,\"avatar\":0,\"didWin\":1}," +
            "{\"name\":\"best\",\"score\":90,\"characterClass\":3,\"avatar\":1,\"didWin\":1}");
        Load("NewMenu");
        Click("Ranking Button", 1);
        Click("High Scores Button");
        Assert.Equal("HighScoresV2", Engine.ActiveScene);

        Click("Bishop Button", 0);
        WaitFor(() => !Shown("Loading Text"));
        // Each entry is a name line followed by an indented line of two sprites and the score;
        // this is the indent.
        string sp = "            ";
        Assert.Equal("best\n" + sp + "<sprite=264><sprite=13> 90\nlow\n" + sp + "<sprite=400><sprite=4> 10\n",
            Engine.Find("Scores").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Shown("Reset Text"));

        Click("Back Button");
        Assert.True(Shown("Class Screen"));
        Click("Royal Button", 0);
        // The request is done once the text is no longer the loading text, whatever replaced it.
        WaitFor(() => TextOf("Loading Text") != "加载中...");
        Assert.Equal("Be the first to submit a high score as the Royal!", TextOf("Loading Text"));
        Assert.False(Shown("Scores"));

        // The first Back returns to the class screen, the second leaves the scene.
        Click("Back Button");
        Click("Back Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
    }

    [Fact]
    public void HighScores_AServerThatCannotBeReached_SaysToCheckTheConnection()
    {
        // Nothing listens on a fresh free port, so every request fails to connect.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + FreePort());
        const string message = "The scores could not be loaded. Make sure you are connected to the internet.";
        Load("HighScoresV2");
        Click("All Classes Button", 0);
        WaitFor(() => TextOf("Loading Text") == message);
        Assert.False(Shown("Scores"));
        Assert.False(Shown("Reset Text"));

        // The older HighScores scene reports the same failure in its names column.
        Load("HighScores");
        WaitFor(() => TextOf("Names Text") == message);
    }

    [Fact]
    public void History_ListsRunsNewestFirstWithAvatars_SortsByScore_AndOpensARun()
    {
        // Each PastRun is created right after its RunEnded, so it takes that run's class, avatar
        // and numbers. They are saved in the order won, first, last.
        RunEnded(4, CharacterClass.Crusader, 0, 300, 10, 5, 100);
        PastRun won = new PastRun();
        won.DidWin();
        won.Save();
        RunEnded(0, CharacterClass.Sorcerer, 1, 5, 1, 1, 10);
        PastRun first = new PastRun();
        first.DidLose();
        first.Save();
        RunEnded(2, CharacterClass.Hoodlum, 1, 50, 3, 2, 60);
        PastRun last = new PastRun();
        last.DidLose();
        last.Save();

        Load("NewMenu");
        Click("Ranking Button", 1);
        Click("History Button");
        Assert.Equal("History", Engine.ActiveScene);
        // By date the newest comes first: last, first, won.
        Assert.Equal(new[] { last.deathText, first.deathText, "Survived the dungeon" }, Lines("text Text: "));
        // Avatar 1 shows as female and 0 as male.
        Assert.Equal(new[] { "Hoodlum female", "Sorcerer female", "Crusader male" }, Lines("image ").Where(l => l.StartsWith("Male: ") || l.StartsWith("Female: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)));
        Assert.Equal("按分数\n排序", TextOf("Sort Button Label"));
        // One of five verbs, one of four adverbs, and the floor shown as index plus one (2 becomes
        // 3).
        Assert.Matches("^(死亡|被征服|结束|被肢解|被消灭) (残忍|暴力|冷酷|无情) 在层 3$", last.deathText);

        // Sorting by score puts the win first; the label switches to offer sorting by date.
        Click("Sort Button");
        Assert.Equal(new[] { "Survived the dungeon", last.deathText, first.deathText }, Lines("text Text: "));
        Assert.Equal("按日期\n排序", TextOf("Sort Button Label"));

        Click("PastRunEntry(Clone)#2", 0.1f);
        Assert.Equal("等级1 Hoodlum", TextOf("Popup Title"));
        // The popup numbers for the Hoodlum run are floor 3 (index 2 plus one), gold 50,
        // encounters 2, tiles 60 and score 114.
        Assert.Equal("3\n50\n2\n60\n114", TextOf("Popup Numbers"));
        Assert.Equal("卡牌:\n" + last.cards, TextOf("Popup Cards"));
        Assert.Contains("image Popup Avatar: Hoodlum female", Screen);
        Click("Close Popup Button", 0.1f);
        Assert.False(Shown("Popup"));

        Click("Back Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
    }

    [Fact]
    public void History_WithNoRuns_HidesSortAndCentresBack()
    {
        Load("History");
        Assert.False(Shown("Sort Button"));
        // With no runs and the sort button hidden, Back sits at x 0.
        Assert.Equal(0, Engine.Find("Back Button").transform.localPosition.x);
        Assert.Empty(Lines("text Text: "));
    }

    [Fact]
    public void PastRuns_KeepTheNewestAndTheBestHundred_InTheirOrders()
    {
        // The loop saves MaxPastRuns + 1 runs, with scores that are a permutation of 0..100
        // because 37 and 101 are coprime. The first run scores 5 and run 49 scores 0.
        for (int i = 0; i <= PastRun.MaxPastRuns; i++)
            new PastRun { score = (i * 37 + 5) % 101 }.Save();
        List<int> byDate = PastRun.LoadAllByDate().Select(r => r.score).ToList();
        List<int> byScore = PastRun.LoadAllByScore().Select(r => r.score).ToList();
        // The date list drops the oldest run, i = 0 with score 5, and lists the rest newest first.
        Assert.Equal(Enumerable.Range(1, 100).Select(i => (i * 37 + 5) % 101).Reverse(), byDate);
        // The score list drops the lowest score, 0 from i = 49, so it still holds the 5 that the
        // date list lost.
        Assert.Equal(Enumerable.Range(1, 100).Reverse(), byScore);
    }

    [Fact]
    public void OldMenu_ContinueNeedsASave_NewRunStartsAFreshFloor_LinksOpen()
    {
        Load("Menu");
        // Without a save file the Continue button cannot be clicked.
        Assert.False(Engine.Click("Continue Button"));
        SaveFileExists();
        Load("Menu");
        Assert.True(Engine.Find("Continue Button").GetComponent<UnityEngine.UI.Button>().interactable);

        // Each link button logs one opened URL, and the mail button's URL is a mailto one.
        foreach (string link in new[] { "Feedback", "Twitter", "Discord", "Website", "Mail" }) Click(link + " Button", 0);
        Assert.Equal(5, Engine.Log.Count(l => l.StartsWith("[open url] ")));
        Assert.True(Logged("[open url] mailto:"));

        // Set beforehand so the test can see New Run clear it.
        GameManager.AttemptLoad = true;
        Click("New Run Button", 0.4f);
        Assert.True(Logged("[analytics] game_start"));
        Assert.False(GameManager.AttemptLoad);
        Assert.Contains(Engine.Log, l => l.Contains("Floor"));
    }

    [Fact]
    public void OldMenu_HighScoresListsNamesAndScores_ThenBack()
    {
        StartServer("{\"name\":\"ann\",\"score\":5,\"characterClass\":0,\"avatar\":0,\"didWin\":0},{\"name\":\"bo\",\"score\":8,\"characterClass\":2,\"avatar\":0,\"didWin\":0}");
        Load("Menu");
        Click("High Scores Button", 0.5f);
        Assert.Equal("HighScores", Engine.ActiveScene);
        // Names and scores come in two parallel columns, highest score first: bo with 8 above ann
        // with 5.
        WaitFor(() => TextOf("Names Text") == "bo\nann\n");
        Assert.Equal("8\n5\n", TextOf("Scores Text"));
        Click("Back Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
    }
}
