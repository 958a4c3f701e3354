using UnityEngine;

/// <summary>The credits, starting below the screen and scrolled up by EndCreditsManager, with the Theme song.</summary>
public static class EndCreditsScene
{
    public static void Build()
    {
        AfterRun.Music();
        Transform c = AfterRun.Screen();
        EndCreditsManager manager = Make.Object<EndCreditsManager>("End Credits Manager");
        string credits = "卡牌十字军\n\n" + string.Join("\n\n", Credits.credits) + "\n\n谢谢游玩！";
        manager.creditsText = Make.Text(c, "Credits Text", credits, 0, -1300, 1000, 700).gameObject;
        Make.Button(c, "Proceed Button", "继续", manager.ProceedButtonClicked, 0, -820);
    }
}
