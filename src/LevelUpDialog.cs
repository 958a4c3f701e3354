/*
 * Each time the level-up panel is shown, its text is filled with the player's level and per-level
 * max health gain; confirming hides the panel and hands control back to the player controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpDialog : MonoBehaviour
{
    public GameObject LevelText;
    public GameObject EnergyIncreased;
    public GameObject MaxHealthGainText;

    void OnEnable()
    {
        LevelText.GetComponent<Text>().text = "等级 " + Player.GetInstance().level;

        MaxHealthGainText.GetComponent<Text>().text = "你获得了:\n\n" +
                                                      "+" + Player.GetInstance().HealthPerLevel + " 血量上限";
    }

    public void OkayButtonPressed()
    {
        gameObject.SetActive(false);
        PlayerCharacterController.SwitchBack();
    }
}
