using System.Text;
using UnityEngine;

/// <summary>What a player would see on the screen, as text: the engine's listing of the scene.</summary>
public static class ScreenText
{
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder(Engine.Describe());
        FloorScene.Describe(sb);
        BattleObjects.Describe(sb);
        AfterRun.Describe(sb);
        return sb.ToString();
    }
}
