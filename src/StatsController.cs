/*
 * Fills the level, health, experience and gold labels each time the stats panel is shown. The
 * label Texts are found once by child position, at indices 2 to 5, so reordering the panel's
 * children would put values in the wrong labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsController : MonoBehaviour {
    Text LevelText;
    Text HealthText;
    Text ExpText;
    Text GoldText;

    void Awake() {
        LevelText = transform.GetChild(2).gameObject.GetComponent<Text>();
        HealthText = transform.GetChild(3).gameObject.GetComponent<Text>();
        ExpText = transform.GetChild(4).gameObject.GetComponent<Text>();
        GoldText = transform.GetChild(5).gameObject.GetComponent<Text>();
    }

    void OnEnable() {
        // Copies the level text straight from LevelController's own Text rather than reading a
        // level number.
        LevelText.text = LevelController.Instance.GetComponent<Text>().text;
        HealthText.text = "血量: " + Player.GetInstance().health.ToString() + "/" + Player.GetInstance().maxHealth;
        ExpText.text = "经验: " + Player.GetInstance().experience + "/" + Player.GetInstance().experienceUntilNextLevel;
        GoldText.text = "金币: " + Player.GetInstance().gold;
    }
}
