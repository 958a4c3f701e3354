/*
 * Builds the main menu scene from nothing: an orthographic camera of size 5, a canvas rendered by
 * it, and a MainMenuManager whose fields receive each panel, popup and the loading screen so its
 * handlers can reach them. Panels are full-screen canvas children made in sequence and left active
 * here. Later canvas children draw over earlier ones, so the popups and then the loading screen
 * come last. Panel is public and is reused by other scene builders.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu: main, play (with and without the tutorial), almanac, ranking and about panels,
/// each with its overlay Image as its last child; the confirm and guardian popups; the loading
/// screen.
/// </summary>
public static class NewMenuScene
{
    /// <summary>
    /// Entry i belongs to (CharacterClass)i, so the order must follow the enum; each entry is a
    /// name line, then its effect. Eight entries make four almanac rows.
    /// </summary>
    private static readonly string[] ClassDescriptions =
    {
        "十字军\n坚固的骑士。格挡效果提高30%。",
        "维京人\n狂暴的战士。失去的血量越多，物理伤害越高，最多提高75%。",
        "术士\n魔法的大师。魔法伤害提高80%。",
        "主教\n神圣的治疗者。治疗效果提高60%。",
        "预言家\n看透命运的人。每回合多1点能量。",
        "流氓\n灵巧的小偷。每打出3张牌恢复2点血量。",
        "游牧民\n远方的猎人。弓的能量消耗减少1，开局带着20金币。",
        "皇室\n富有的贵族。毒的效果提高50%，开局带着20金币。",
    };

    public static void Build()
    {
        Camera camera = Make.Camera("Main Camera", 5);
        GameObject canvas = Make.Canvas("Canvas", camera);
        Transform c = canvas.transform;
        MainMenuManager manager = Make.Object<MainMenuManager>("Menu Manager");

        manager.mainMenu = Panel(c, "Main Menu");
        Make.Text(manager.mainMenu.transform, "Title", "卡牌十字军", 0, 650, 900, 200, 90);
        manager.continueButton = Make.Button(manager.mainMenu.transform, "Continue Button", "继续", manager.ContinueButtonPressed, 0, 300).gameObject;
        Make.Button(manager.mainMenu.transform, "Play Button", "开始", manager.PlayButtonPressed, 0, 120);
        Make.Button(manager.mainMenu.transform, "Almanac Button", "图鉴", manager.AlmanacButtonPressed, 0, -60);
        // Built with no handler, so Make.Button adds no listener. The two listeners added here run
        // in the order added, hiding the main menu before EnableRankingMenu.
        Button ranking = Make.Button(manager.mainMenu.transform, "Ranking Button", "排行", null, 0, -240);
        ranking.onClick.AddListener(() => manager.mainMenu.SetActive(false));
        ranking.onClick.AddListener(manager.EnableRankingMenu);
        Make.Button(manager.mainMenu.transform, "About Button", "关于", manager.AboutButtonPressed, 0, -420);
        Make.Button(manager.mainMenu.transform, "Guardian Button", "家长须知", manager.OpenGuardianPopup, 0, -600);
        // Called after the panel's buttons so the overlay is its last child and, when shown,
        // covers them.
        Overlay(manager.mainMenu);

        manager.playMenu = Panel(c, "Play Menu");
        Make.Button(manager.playMenu.transform, "New Game Button", "新游戏", manager.NewGameButtonPressed, 0, 120);
        Make.Button(manager.playMenu.transform, "Play Back Button", "返回", manager.GoBackFromPlayMenu, 0, -420);
        Overlay(manager.playMenu);

        // Uses the same New Game and Back handlers as the play menu, plus a Tutorial button above
        // them.
        manager.playMenuWithTutorial = Panel(c, "Play Menu With Tutorial");
        Make.Button(manager.playMenuWithTutorial.transform, "Tutorial Button", "教程", manager.TutorialButtonPressed, 0, 300);
        Make.Button(manager.playMenuWithTutorial.transform, "Tutorial New Game Button", "新游戏", manager.NewGameButtonPressed, 0, 120);
        Make.Button(manager.playMenuWithTutorial.transform, "Tutorial Back Button", "返回", manager.GoBackFromPlayMenu, 0, -420);
        Overlay(manager.playMenuWithTutorial);

        // Holds only its overlay here.
        manager.characterSelectMenu = Panel(c, "Character Select Menu");
        Overlay(manager.characterSelectMenu);

        manager.almanacMenu = Panel(c, "Almanac Menu");
        for (int i = 0; i < ClassDescriptions.Length; i++)
        {
            CharacterClass characterClass = (CharacterClass)i;
            // Two columns at x -270 and 270, in rows 300 apart from y 700: i = 5 gives x 270, y
            // 700 - 2 * 300 = 100. The text starts empty; the CharacterClassText added next is
            // given the class and its description.
            Text text = Make.Text(manager.almanacMenu.transform, characterClass + " Text", "", i % 2 == 0 ? -270 : 270, 700 - (i / 2) * 300, 520, 280, 30);
            CharacterClassText classText = text.gameObject.AddComponent<CharacterClassText>();
            classText.characterClass = characterClass;
            classText.description = ClassDescriptions[i];
        }
        Make.Button(manager.almanacMenu.transform, "Almanac Back Button", "返回", manager.GoBackFromAlmanacMenu, 0, -700);
        Overlay(manager.almanacMenu);

        manager.rankingMenu = Panel(c, "Ranking Menu");
        Make.Button(manager.rankingMenu.transform, "High Scores Button", "高分榜", manager.OpenHighScoresScene, 0, 120);
        Make.Button(manager.rankingMenu.transform, "History Button", "历史", manager.OpenHistoryScene, 0, -60);
        Make.Button(manager.rankingMenu.transform, "Ranking Back Button", "返回", manager.GoBackFromRankingMenu, 0, -420);
        Overlay(manager.rankingMenu);

        manager.aboutMenu = Panel(c, "About Menu");
        Make.Text(manager.aboutMenu.transform, "About Text", "一款卡牌地牢游戏。", 0, 600, 900, 200);
        Make.Text(manager.aboutMenu.transform, "Version Text", "", 0, 450).gameObject.AddComponent<VersionText>();
        Make.Button(manager.aboutMenu.transform, "Twitter Button", "Twitter", manager.OpenTwitter, 0, 200);
        Make.Button(manager.aboutMenu.transform, "Discord Button", "Discord", manager.OpenDiscord, 0, 20);
        Make.Button(manager.aboutMenu.transform, "Website Button", "网站", manager.OpenWebsite, 0, -160);
        Make.Button(manager.aboutMenu.transform, "About Back Button", "返回", manager.GoBackFromAboutMenu, 0, -420);
        Overlay(manager.aboutMenu);

        // Made under the canvas after every panel, so it draws above them. Like the panels, it
        // gets an overlay as its last child, and it starts hidden.
        manager.confirmNewGamePopup = Make.Image(c, "Confirm New Game Popup", 0, 0, 900, 700).gameObject;
        Make.Text(manager.confirmNewGamePopup.transform, "Confirm Text", "开始新游戏会删除已保存的游戏。\n确定吗？", 0, 150, 800, 250);
        Make.Button(manager.confirmNewGamePopup.transform, "Confirm Button", "确认", manager.ConfirmNewGameButtonPressed, -200, -200, 350);
        Make.Button(manager.confirmNewGamePopup.transform, "Close Button", "关闭", manager.CloseConfirmPopup, 200, -200, 350);
        Overlay(manager.confirmNewGamePopup);
        manager.confirmNewGamePopup.SetActive(false);

        // Unlike the confirm popup, this one gets no overlay child.
        manager.guardianPopup = Make.Image(c, "Guardian Popup", 0, 0, 900, 900).gameObject;
        Make.Text(manager.guardianPopup.transform, "Guardian Text", "请合理安排游戏时间，注意休息。", 0, 150, 800, 400);
        Make.Button(manager.guardianPopup.transform, "Close Guardian Button", "关闭", manager.CloseGuardianPopup, 0, -300);
        manager.guardianPopup.SetActive(false);

        // Built last, which makes it the canvas's last child and so drawn over the panels and both
        // popups.
        manager.loadingScreen = LoadingScreen(c);
    }

    /// <summary>A full-screen panel.</summary>
    public static GameObject Panel(Transform parent, string name)
    {
        // Stretch anchors the rect to its parent's corners with a zero size delta, so the panel
        // matches its parent's size exactly.
        return Make.Stretch(parent, name);
    }

    /// <summary>The panel's overlay Image, its last child, hidden until a slide shows it.</summary>
    public static void Overlay(GameObject panel)
    {
        // Alpha 1 makes the overlay opaque black; it is named after the panel and switched off at
        // once.
        Make.Overlay(panel.transform, panel.name + " Overlay", 1).gameObject.SetActive(false);
    }

    /// <summary>A full-screen image with a text child, hidden until something loads.</summary>
    public static GameObject LoadingScreen(Transform parent)
    {
        // An opaque black full-screen image. Its text uses Make.Text's defaults (800 x 100 at the
        // centre, font size 40), and the whole screen is returned inactive.
        Image screen = Make.Overlay(parent, "Loading Screen", 1);
        Make.Text(screen.transform, "Loading Text", "加载中...");
        screen.gameObject.SetActive(false);
        return screen.gameObject;
    }
}
