/*
 * Shows a one-message result window after a rubbish search, reporting either the gold found or a
 * lost point of health. Closing it hides the window and hands control back to the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreakerDialog : MonoBehaviour
{

    public BreakerDialog()
    {
    }

    public void SetGoldText(int gold)
    {
        this.gameObject.SetActive(true);
        string suffix = gold == 1 ? "piece" : "pieces";
        // Child 1 must hold the Text component, and the English word chosen above is appended
        // after the Chinese message.
        this.transform.GetChild(1).GetComponent<Text>().text = "在垃圾堆里搜寻，\n你发现:\n" + gold + " 金币 " + suffix;
    }

    public void SetHealthText()
    {
        PlayerCharacterController.Instance.UpdateHealthBar();
        this.gameObject.SetActive(true);
        this.transform.GetChild(1).GetComponent<Text>().text = "你在锋利的物体上\n刺伤了手，失去了\n1点血量.";
    }

    public void CloseWindow()
    {
        this.gameObject.SetActive(false);
        PlayerCharacterController.SwitchBack();
    }
}
