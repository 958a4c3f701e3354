/*
 * Drives the menu scenes end to end through the GameTest helpers: each test loads a scene, clicks
 * buttons or taps objects by name, lets engine time pass, then checks which objects show, their
 * text, the active scene and the log. Saved-run and unlock state come from the save file and
 * PlayerPrefs in the fresh data folder each test gets. That state has to be set before Load,
 * because the menu reads it when its scene starts.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// An empty file is enough for the menu to show Continue, so its content does not matter to
    /// these tests.
    /// </summary>
    private void SaveARun() => File.WriteAllText(GameManager.GetSaveFilePath(), "");

    [Fact]
    public void MainMenuOpensOnTheMainPanelWithContinueOnlyWhenARunIsSaved()
    {
        Load("NewMenu", 1);
        Assert.True(Shown("Play Button"));
        Assert.False(Shown("Continue Button"));
        Assert.False(Shown("Almanac Menu"));

        SaveARun();
        // The scene is loaded again because Continue is decided when the menu starts, not when the
        // file appears.
        Load("NewMenu", 1);
        Assert.True(Shown("Continue Button"));
    }

    [Fact]
    public void PanelsSlideInAndBackSlidesTheMainMenuBack()
    {
        Load("NewMenu", 1);
        Click("Almanac Button", 1);
        Assert.True(Shown("Almanac Menu"));
        Assert.False(Shown("Play Button"));
        Click("Almanac Back Button", 1);
        Assert.False(Shown("Almanac Menu"));
        Click("Ranking Button", 1);
        Assert.True(Shown("High Scores Button") && Shown("History Button"));
        Click("Ranking Back Button", 1);
        Click("About Button", 1);
        Assert.Equal(GameManager.Version, TextOf("Version Text"));
        // No wait is needed here, since opening a link only writes an "[open url]" line to the
        // log.
        Click("Website Button", 0);
        Click("Discord Button", 0);
        Assert.True(Logged("[open url] http://studio.example") && Logged("[open url] https://discord.gg/"));
        Click("About Back Button", 1);
        Assert.True(Shown("Play Button"));
        // After the last Back, the one-second wait lets the main menu slide back to a y of 0.1,
        // compared to two decimal places.
        Assert.Equal(0.1f, Engine.Find("Main Menu").transform.position.y, 2);
    }

    [Fact]
    public void GuardianPopupOpensAndCloses()
    {
        Load("NewMenu", 1);
        Click("Guardian Button");
        Assert.True(Shown("Guardian Text"));
        Click("Close Guardian Button");
        Assert.False(Shown("Guardian Text"));
    }

    [Fact]
    public void AlmanacShowsDescriptionsOfUnlockedClassesAndRequirementsOfLockedOnes()
    {
        Load("NewMenu", 1);
        Click("Almanac Button", 1);
        Assert.StartsWith("十字军", TextOf("Crusader Text"));
        Assert.Equal("要解锁:\n使用任意角色达到第5层", TextOf("Viking Text"));
    }

    [Fact]
    public void FirstLaunchOffersTheTutorialAndNewGameGoesToClassSelect()
    {
        Load("NewMenu", 1);
        Click("Play Button", 1);
        Assert.True(Shown("Tutorial Button"));
        Click("Tutorial New Game Button", 0.3f);
        Assert.Equal("CharacterSelect", Engine.ActiveScene);
    }

    [Fact]
    public void NewGameOverASavedRunAsksFirst()
    {
        // With the tutorial marked as played, Play opens the menu without the Tutorial Button that
        // a first launch shows.
        PlayerPrefs.SetString(MainMenuManager.HasPlayedTutorialStr, "true");
        SaveARun();
        Load("NewMenu", 1);
        Click("Play Button", 1);
        Assert.False(Shown("Tutorial Button"));
        Click("New Game Button", 1);
        Assert.True(Shown("Confirm Button"));
        Image cover = Engine.Find("Play Menu Overlay").GetComponent<Image>();
        // While the confirm dialog is up, the overlay dims the play menu at half alpha.
        Assert.Equal(0.5f, cover.color.a);

        Click("Close Button", 1);
        Assert.False(Shown("Confirm Button"));
        Assert.False(Shown("Play Menu Overlay"));
        Assert.Equal("NewMenu", Engine.ActiveScene);

        Click("New Game Button", 1);
        Click("Confirm Button", 0.3f);
        Assert.Equal("CharacterSelect", Engine.ActiveScene);
    }

    [Fact]
    public void ContinueThenTutorialStartsTheTutorialAndTutorialThenContinueTheSavedRun()
    {
        // Save and Exit from a floor makes a real save through the game, so Continue has something
        // to load.
        Load("Floor", 0.5f);
        Tap("Settings Icon");
        Click("Save Exit Button", 1);
        Click("Continue Button", 1.5f);
        Tap("Settings Icon");
        Click("Save Exit Button", 1);
        // The log is cleared so the check below sees only lines from starting the tutorial, not
        // from the earlier Continue.
        Engine.Log.Clear();
        Click("Play Button", 1);
        Click("Tutorial Button", 1);
        Assert.False(Logged("Loading save game from file"));
        Tap("Settings Icon");
        Assert.Equal("主菜单", TextOf("Save Exit Button Label"));
        Click("Save Exit Button", 1);
        Click("Continue Button", 1.5f);
        Assert.True(Logged("Loading save game from file"));
        Tap("Settings Icon");
        Assert.Equal("保存并退出", TextOf("Save Exit Button Label"));
    }

    [Fact]
    public void ClassSelectPicksAClassAndAvatarAndTallyStartsTheRun()
    {
        // Sorcerer is locked on fresh data, so it is unlocked through PlayerPrefs before the scene
        // starts.
        PlayerPrefs.SetInt("IsSorcerorUnlocked", 1);
        Load("CharacterSelect", 0.5f);
        Tap("Sorcerer");
        Assert.True(Shown("Sorcerer Selected"));
        Assert.False(Shown("Crusader Selected"));
        Click("Go Button");
        Assert.Equal("Sorcerer-1", Engine.Find("Second Avatar Image").GetComponent<Image>().sprite.name);
        // The top of an avatar picks only the avatar.
        Bounds avatar = Engine.Find("Second Avatar").GetComponent<BoxCollider2D>().bounds;
        // The tap point comes from the avatar's collider bounds, so it stays inside the avatar
        // whatever the layout.
        Tap(avatar.center.x, avatar.max.y - 0.05f);
        Assert.True(Shown("Sorcerer Selected"));
        // The picked avatar shows at full alpha and the other is dimmed to half.
        Assert.Equal(1f, Engine.Find("Second Avatar Image").GetComponent<Image>().color.a);
        Assert.Equal(0.5f, Engine.Find("First Avatar Image").GetComponent<Image>().color.a);
        // While the avatars show, a tap on a class changes nothing.
        Tap("Viking");
        Click("Tally Button", 1.5f);
        Assert.Equal(CharacterClass.Sorcerer, GameManager.characterClass);
        Assert.Equal(1, GameManager.characterAvatar);
        // False means the run starts new rather than loading a save.
        Assert.False(GameManager.AttemptLoad);
        Assert.True(Logged("[scene] Floor"));
        Tap("Player Icon");
        Assert.Equal("Sorcerer-1", Engine.Find("Avatar").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ALockedClassHidesGoAndBackReturnsToTheMenu()
    {
        Load("CharacterSelect", 0.5f);
        // Nothing unlocks Viking on fresh data, so it is still locked here.
        Tap("Viking");
        Assert.False(Shown("Go Button"));
        Tap("Crusader");
        Assert.True(Shown("Go Button"));
        Click("Back Button", 1.5f);
        Assert.Equal("NewMenu", Engine.ActiveScene);
    }
}
