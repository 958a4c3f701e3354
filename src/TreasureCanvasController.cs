/*
 * Shows the gold and experience rewards and adds the gold to the player each time it is enabled;
 * this script only displays the experience.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureCanvasController : MonoBehaviour {
    void OnEnable() {
        // The gold is computed once and reused, so the shown amount and the added amount match.
        int gold = GameManager.Instance.CalculateGold();
        transform.GetChild(2).GetComponent<Text>().text = gold + " 金币";
        transform.GetChild(3).GetComponent<Text>().text = GameManager.Instance.CalculateExperience() + " 经验";

        Player.GetInstance().gold += gold;

        NoiseMaker.Instance.Play("Coins");
    }
}
