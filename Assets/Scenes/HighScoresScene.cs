using UnityEngine;

/// <summary>The older high scores: a column of names and one of scores, and Back.</summary>
public static class HighScoresScene
{
    public static void Build()
    {
        Transform c = AfterRun.Screen();
        ScoreboardManager manager = Make.Object<ScoreboardManager>("Scoreboard Manager");
        Make.Text(c, "Title", "高分榜", 0, 800, 900, 200, 90);
        manager.namesText = Make.Text(c, "Names Text", "加载中...", -200, 0, 600, 1300).gameObject;
        manager.scoresText = Make.Text(c, "Scores Text", "", 350, 0, 300, 1300).gameObject;
        Make.Button(c, "Back Button", "返回", manager.BackButtonTapped, 0, -820);
    }
}
