/*
 * Shows the message for the next class unlock whenever the dialog appears, and on okay hides it
 * and returns control to the player controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockClassDialog : MonoBehaviour {
    public GameObject UnlockText;

    void OnEnable() {
        UnlockText.GetComponent<Text>().text = Achievements.Instance().NextUnlockMessage();
    }

    public void OkayButtonPressed() {
        gameObject.SetActive(false);
        PlayerCharacterController.SwitchBack();
    }
}
