/*
 * Builds the older main menu on AfterRun's screen. The MenuManager is made first so that each
 * button can be wired to one of its methods, and the manager is given the Continue button and both
 * loading texts. The main buttons sit 180 pixels apart, and the four link buttons form two
 * 400-wide columns at x -270 and 270.
 */
using UnityEngine;

/// <summary>The older main menu: continue, new run, high scores, feedback and the links.</summary>
public static class MenuScene
{
    public static void Build()
    {
        Transform c = AfterRun.Screen();
        MenuManager manager = Make.Object<MenuManager>("Menu Manager");
        Make.Text(c, "Title", "卡牌十字军", 0, 700, 900, 200, 90);
        manager.continueButton = Make.Button(c, "Continue Button", "继续", manager.ContinueButtonTapped, 0, 400).gameObject;
        // Placed at the Continue button's own position and hidden; the New Run loading text
        // likewise shares its button's y of 220.
        manager.continueLoadingText = Make.Text(c, "Continue Loading Text", "加载中...", 0, 400).gameObject;
        manager.continueLoadingText.SetActive(false);
        Make.Button(c, "New Run Button", "新游戏", manager.NewRunButtonTapped, 0, 220);
        manager.newRunLoadingText = Make.Text(c, "New Run Loading Text", "加载中...", 0, 220).gameObject;
        manager.newRunLoadingText.SetActive(false);
        Make.Button(c, "High Scores Button", "高分榜", manager.HighscoresButtonTapped, 0, 40);
        Make.Button(c, "Feedback Button", "反馈", manager.FeedbackButtonTapped, 0, -140);
        Make.Button(c, "Twitter Button", "Twitter", manager.OpenTwitter, -270, -400, 400);
        Make.Button(c, "Discord Button", "Discord", manager.OpenDiscord, 270, -400, 400);
        Make.Button(c, "Website Button", "网站", manager.OpenWebsite, -270, -580, 400);
        Make.Button(c, "Mail Button", "邮件", manager.OpenMail, 270, -580, 400);
    }
}
