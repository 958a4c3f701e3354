using UnityEngine;

/// <summary>
/// The online high scores: the class screen (a button per class, and one for every class), the
/// scores screen with its loading text, reset notice and scrolling score list, and Back over both.
/// </summary>
public static class HighScoresV2Scene
{
    public static readonly string[] ClassNames = { "十字军", "维京人", "术士", "主教", "预言家", "流氓", "游牧民", "皇室" };

    public static void Build()
    {
        Transform c = AfterRun.Screen();
        ScoreboardManagerV2 manager = Make.Object<ScoreboardManagerV2>("Scoreboard Manager");

        manager.ClassScreen = NewMenuScene.Panel(c, "Class Screen");
        Transform classes = manager.ClassScreen.transform;
        Make.Text(classes, "Title", "高分榜", 0, 750, 900, 200, 90);
        for (int i = 0; i < ClassNames.Length; i++)
        {
            int characterClass = i;
            Make.Button(classes, (CharacterClass)i + " Button", ClassNames[i], () => manager.CharacterClassClicked(characterClass), i % 2 == 0 ? -270 : 270, 450 - (i / 2) * 200, 500, 160);
        }
        Make.Button(classes, "All Classes Button", "全部", () => manager.CharacterClassClicked(-1), 0, -400, 500, 160);

        manager.ScoresScreen = NewMenuScene.Panel(c, "Scores Screen");
        Transform scores = manager.ScoresScreen.transform;
        manager.resetText = Make.Text(scores, "Reset Text", "高分榜每月重置", 0, 800).gameObject;
        manager.loadingText = Make.Text(scores, "Loading Text", "加载中...", 0, 300, 900, 400).gameObject;
        manager.ScoresContent = AfterRun.ScrollView(scores, "Scores View", 0, -50, 1000, 1500, 100);
        manager.scoresTMP = Make.Rect(manager.ScoresContent.transform, "Scores", 15, 0, 900, 100);
        manager.scoresTMP.AddComponent<TMPro.TextMeshProUGUI>();
        manager.ScoresScreen.SetActive(false);

        Make.Button(c, "Back Button", "返回", manager.BackButtonTapped, 0, -850);
    }
}
