using UnityEngine;

/// <summary>
/// The battle objects of the Floor scene, inactive until a battle: the battle camera, and the
/// battle overlay with CardManager on it (its activeSelf tells GameManager a battle is on) and the
/// battle UI under it.
/// </summary>
public static class BattleObjects
{
    public static void Build(out GameObject battleOverlay, out GameObject battleCamera)
    {
        battleCamera = Make.Camera("Battle Camera", 5).gameObject;
        battleCamera.SetActive(false);
        battleOverlay = Make.Object("Battle Overlay");
        battleOverlay.SetActive(false);
    }
}
