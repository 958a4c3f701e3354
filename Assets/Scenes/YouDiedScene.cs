/*
 * Builds the death screen after AfterRun.Sounds, handing YouDiedSceneManager six empty texts and
 * wiring Proceed to it.
 */
using UnityEngine;

/// <summary>The end of a run: the run's numbers and its score, then Proceed to the score entry.</summary>
public static class YouDiedScene
{
    public static void Build()
    {
        AfterRun.Sounds();
        Transform c = AfterRun.Screen();
        YouDiedSceneManager manager = Make.Object<YouDiedSceneManager>("You Died Manager");
        Make.Text(c, "Title", "你死了", 0, 650, 900, 200, 90);
        // The five stat texts step down 120 pixels from y 350 to -130, in the order floors,
        // encounters, gold, experience, tiles.
        manager.FloorsText = Make.Text(c, "Floors Text", "", 0, 350).gameObject;
        manager.EncountersText = Make.Text(c, "Encounters Text", "", 0, 230).gameObject;
        manager.GoldText = Make.Text(c, "Gold Text", "", 0, 110).gameObject;
        manager.ExperienceText = Make.Text(c, "Experience Text", "", 0, -10).gameObject;
        manager.TilesWalkedText = Make.Text(c, "Tiles Walked Text", "", 0, -130).gameObject;
        // Larger than the stat texts: 120 high with font size 60, against the default 100 and 40.
        manager.ScoreText = Make.Text(c, "Score Text", "", 0, -280, 800, 120, 60).gameObject;
        Make.Button(c, "Proceed Button", "继续", manager.ProceedButtonClicked, 0, -600);
    }
}
