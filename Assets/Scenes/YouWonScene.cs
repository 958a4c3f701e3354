/*
 * Builds the victory screen: a fixed two-line message kept in YouWonSceneManager's text field, and
 * a Proceed button wired to that manager.
 */
using UnityEngine;

/// <summary>The victory screen; Proceed goes to the credits.</summary>
public static class YouWonScene
{
    public static void Build()
    {
        AfterRun.Sounds();
        Transform c = AfterRun.Screen();
        YouWonSceneManager manager = Make.Object<YouWonSceneManager>("You Won Manager");
        manager.text = Make.Text(c, "Victory Text", "你赢了！\n你征服了地牢。", 0, 300, 900, 400, 70).gameObject;
        Make.Button(c, "Proceed Button", "继续", manager.ProceedButtonClicked, 0, -600);
    }
}
