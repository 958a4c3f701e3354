/*
 * Builds the score entry screen on the canvas from AfterRun.Screen: a title, a name field made of
 * an Image carrying an InputField, and Submit and Skip buttons whose clicks go to
 * EnterScoreManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The name field and the Submit and Skip buttons of the score entry.</summary>
public static class EnterScoreScene
{
    public static void Build()
    {
        Transform c = AfterRun.Screen();
        EnterScoreManager manager = Make.Object<EnterScoreManager>("Enter Score Manager");
        Make.Text(c, "Title", "输入你的名字", 0, 500, 900, 150, 70);
        manager.nameInput = Make.Image(c, "Name Input", 0, 250, 800, 120).gameObject;
        manager.nameInput.AddComponent<InputField>();
        manager.submitScoreButton = Make.Button(c, "Submit Button", "提交", manager.SubmitButtonPressed, 0, -50).gameObject;
        Make.Button(c, "Skip Button", "跳过", manager.SkipButtonPressed, 0, -250);
    }
}
