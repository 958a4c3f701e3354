/*
 * Runs the in-game settings popup. While enabled it flags that a menu is open, closes itself when
 * the pointer is outside its collider, and offers sound and music toggles plus a save-and-exit
 * button. Save-and-exit writes the save file, or outside that path records the tutorial as played,
 * then loads the menu scene after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

public class Settings : MonoBehaviour {
    public GameObject saveExitButton;
    public GameObject toggleSoundButton;
    public GameObject toggleMusicButton;
    public GameObject savingText;
    public GameObject buttonsGroup;
    BoxCollider2D settingsMenuCollider;

    void Start() {
        // Start caches the collider that Click tests against and sets the initial toggle labels.
        settingsMenuCollider = GetComponent<BoxCollider2D>();
        UpdateToggleSoundButtonText();
        UpdateToggleMusicButtonText();
    }

    void OnEnable() {
        // Set on enable and cleared in OnDisable, so the flag tracks whether the popup is active.
        PlayerCharacterController.isMenuShowing = true;
        buttonsGroup.SetActive(true);
        savingText.SetActive(false);
        if (GameManager.isTutorial) {
            saveExitButton.GetComponentInChildren<Text>().text = "主菜单";
        } else {
            saveExitButton.GetComponentInChildren<Text>().text = "保存并退出";
        }
    }

    void OnDisable() {
        // Closing the popup by any route, including a click outside it, runs this and hands
        // control back to the player controller.
        PlayerCharacterController.SwitchBack();
        PlayerCharacterController.isMenuShowing = false;
    }

    // Update is called once per frame
    void Update() {
        // GetMouseButton is true on every frame the button is held, so Click runs each frame until
        // release.
        if (Input.GetMouseButton(0)) {
            Click(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        } else if (Input.touchCount > 0) {
            Click(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
        }
    }

    public void SaveExitClicked() {
        try {
            if (!GameManager.isTutorial) {
                savingText.GetComponent<Text>().text = "保存中...";
                // When SaveToFile throws an IOException, the catch below restores the buttons and
                // hides the saving text, so the player stays in the menu.
                GameManager.Instance.SaveToFile();
            } else {
                PlayerPrefs.SetString("hasPlayedTutorial", "true");
                savingText.GetComponent<Text>().text = "请稍等...";
            }
            
            buttonsGroup.SetActive(false);
            savingText.SetActive(true);
            // Delays the scene switch half a second so the saving or wait text is visible first.
            Invoke("SwitchToMenu", 0.5f);
        }
        catch (IOException ex) {
            Debug.LogError(ex);
            buttonsGroup.SetActive(true);
            savingText.SetActive(false);
        }
    }

    public void ToggleSoundClicked() {
        NoiseMaker.Instance.ToggleMute();
        UpdateToggleSoundButtonText();
    }

    public void ToggleMusicClicked() {
        int isMusicOn = PlayerPrefs.GetInt("isMusicOn", 1);

        // The button label is rebuilt from IsMuted after toggling, so it follows the state
        // MusicMaker reports.
        MusicMaker.Instance.ToggleMute();
        UpdateToggleMusicButtonText();
    }

    void Click(Vector3 position) {
        // Copies the collider's z onto the point so the bounds test depends only on x and y.
        position.z = settingsMenuCollider.bounds.center.z;
        if (!settingsMenuCollider.bounds.Contains(position)) {
            // A press outside the popup plays a click and deactivates it, which triggers
            // OnDisable.
            NoiseMaker.Instance.Play("Button");
            gameObject.SetActive(false);
        }
    }

    void SwitchToMenu() {
        // Clears game state before loading the menu so the next run starts fresh.
        GameManager.Instance.Clear();
        SceneManager.LoadScene("NewMenu", LoadSceneMode.Single);
    }

    void UpdateToggleSoundButtonText() {
        string message = "声音: 开";
        if (NoiseMaker.Instance.IsMuted()) {
            message = "声音: 关";
        }

        toggleSoundButton.GetComponentInChildren<Text>().text = message;
    }

    void UpdateToggleMusicButtonText() {
        string message = "音乐: 开";
        if (MusicMaker.Instance.IsMuted()) {
            message = "音乐: 关";
        }

        toggleMusicButton.GetComponentInChildren<Text>().text = message;
    }
}
