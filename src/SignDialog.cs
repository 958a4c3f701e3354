/*
 * Exposes a Text field for the dialog body; the okay button only hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignDialog : MonoBehaviour {
    public Text ContentText;

    public void OkayButtonPressed() {
        gameObject.SetActive(false);
    }
}
