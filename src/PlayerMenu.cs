/*
 * Player menu panel that, while enabled, marks a menu as showing and copies the level's player
 * sprite into its avatar image. Each frame it checks mouse or touch input and closes itself when a
 * fresh press lands outside all of its child BoxCollider2Ds. Disabling it hands control back
 * through PlayerCharacterController.SwitchBack.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMenu : MonoBehaviour
{
    public GameObject characterAvatar;
    bool isNewPress;


    void OnEnable()
	{
		PlayerCharacterController.isMenuShowing = true;

		// Starts true so the first press after opening can close the menu.
		isNewPress = true;

		GameObject avatarPrefab = (GameObject)Resources.Load("Characters/" + Player.GetInstance().getAvatarFilename(), typeof(GameObject));
		characterAvatar.GetComponent<Image>().sprite = LevelController.Instance.playerSprite.GetComponent<SpriteRenderer>().sprite;
	}

    void OnDisable()
    {
        PlayerCharacterController.SwitchBack();
		PlayerCharacterController.isMenuShowing = false;
    }

    /// <summary>
    /// Any frame with the button or a finger down calls Click; a frame with no input re-arms
    /// isNewPress, so only the first frame of a press can close the menu.
    /// </summary>
    void Update()
    {
        //check for taps outside the menu to close it
        if (Input.GetMouseButton(0))
        {
			Click(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
        else if (Input.touchCount > 0)
        {
			Click(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
        }
		else
		{
            isNewPress = true;
        }
    }

    /// <summary>
    /// Z is aligned to each collider's centre before Contains; a point inside any child collider
    /// keeps the menu open. Every call clears isNewPress.
    /// </summary>
    void Click(Vector3 position)
    {
        BoxCollider2D[] colliders = gameObject.GetComponentsInChildren <BoxCollider2D>();
        bool shouldClose = true;
        foreach (BoxCollider2D collider in colliders) {
            position.z = collider.bounds.center.z;
            if (collider.bounds.Contains (position)) {
                shouldClose = false;
            }
        }

        if (shouldClose && isNewPress) {
            NoiseMaker.Instance.Play("Button");
            this.gameObject.SetActive(false);
        }

        isNewPress = false;
    }
}
