/*
 * Shows the player's level and class in this object's Text and copies the avatar sprite from a
 * prefab under Resources onto the player sprite, after refreshing the health bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{

	public static LevelController Instance;
	public GameObject playerSprite;

	private void Awake()
	{
		//Check if there is already an instance of LevelController
		if (Instance != this)
		{
			//Destroy the old LevelController
			Destroy(Instance);
		}

		//Assign instance to this LevelController
		Instance = this;
	}

	private void Start()
	{
		Refresh();
	}

	public void Refresh()
    {
		// Reads the player's level and class each call, so calling Refresh after either changes
		// keeps the label current.
		GetComponent<Text>().text = "等级" + Player.GetInstance().level + " " + Player.GetInstance().characterClass.ToString();
		if (PlayerCharacterController.Instance != null)
        {
			PlayerCharacterController.Instance.UpdateHealthBar();
		}

		Debug.Log("loading! " + Player.GetInstance().getAvatarFilename());
		// The prefab path is Characters/ plus the player's avatar file name; its SpriteRenderer
		// sprite replaces the displayed one.
		GameObject avatarGameObject = Resources.Load<GameObject>("Characters/" + Player.GetInstance().getAvatarFilename());
		playerSprite.GetComponent<SpriteRenderer>().sprite = avatarGameObject.GetComponent<SpriteRenderer>().sprite;
	}
}
