/*
 * Runs the character selection screen. A held click or touch picks one character card by collider
 * hit test, dimming the others, and shows the go button only for unlocked classes. The go button
 * opens a popup where one of two avatars is picked, with sprites copied from the chosen card.
 * Starting the game writes the class and avatar into static GameManager fields, then loads the
 * floor scene asynchronously after a half-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class CharacterSelector : MonoBehaviour {

  /// <summary>
  /// Order matters: an index into this array is cast straight to CharacterClass, so element i must
  /// be the card for enum value i.
  /// </summary>
  public GameObject[] characters;

  public GameObject loadingScreen;

  public GameObject popup;

  public GameObject firstAvatar;
  public GameObject secondAvatar;

  public GameObject goButton;

  // positions
  private BoxCollider2D[] characterColliders;
  private BoxCollider2D[] avatarColliders;
  private int activeCharacterIndex;
  /// <summary>
  /// Either 0 or 1, the highlighted avatar in the popup; StartGame hands it to GameManager as the
  /// avatar choice.
  /// </summary>
  private int selectedAvatar;

  void Start() {
    characterColliders = new BoxCollider2D[characters.Length];

    for (int i = 0; i < characters.Length; i++) {
      characterColliders[i] = characters[i].GetComponent<BoxCollider2D>();
    }

    foreach (GameObject character in characters) {
      Deselect(character);
    }

    avatarColliders = new BoxCollider2D[2];
    avatarColliders[0] = firstAvatar.GetComponent<BoxCollider2D>();
    avatarColliders[1] = secondAvatar.GetComponent<BoxCollider2D>();
    // select initial one
    Select(characters[0]);
    activeCharacterIndex = 0;

    // select initial avatar
    selectedAvatar = 0;
  }

  /// <summary>
  /// GetMouseButton is true on every frame the button is held, so HandleClick runs repeatedly
  /// during a press. Picking the same card again is harmless: it is deselected and then selected.
  /// </summary>
  void Update() {
    // left click
    if (Input.GetMouseButton(0)) {
      HandleClick(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }
    // primary touch
    else if (Input.touchCount > 0) {
      HandleClick(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
    }
  }

  /// <summary>
  /// Dims a card to half alpha and hides its first child, the panel that RefreshAvatars also reads
  /// avatar sprites from.
  /// </summary>
  void Deselect(GameObject obj) {
    Image image = obj.GetComponent<Image>();
    Color color = image.color;
    color.a = 0.5f;
    image.color = color;

    obj.transform.GetChild(0).gameObject.SetActive(false);
  }

  void Select(GameObject obj) {
    Image image = obj.GetComponent<Image>();
    Color color = image.color;
    color.a = 1f;
    image.color = color;

    obj.transform.GetChild(0).gameObject.SetActive(true);
  }

  void HandleClick(Vector3 pos) {
    // handle character selection
    // same z coordinate for all characters
    pos.z = characters[0].transform.position.z;
    // ScreenToWorldPoint leaves the point on the camera's plane, so z was moved to the cards'
    // plane above; Bounds.Contains checks all three axes and would otherwise miss.
    for (int i = 0; i < characterColliders.Length; i++) {
      // Card picking is ignored while the popup is open, and the first card whose bounds hold the
      // point wins.
      if (!popup.activeSelf && characterColliders[i].bounds.Contains(pos)) {
        Deselect(characters[activeCharacterIndex]);
        activeCharacterIndex = i;
        Select(characters[activeCharacterIndex]);
        // Start never sets the go button, so its state for the initial card comes from the scene;
        // after that it follows the unlock state of each newly picked class.
        goButton.SetActive(Achievements.Instance().IsUnlocked((CharacterClass) activeCharacterIndex));
        break;
      }
    }

    // handle avatar selection
    for (int i = 0; i < avatarColliders.Length; i++) {
      // Avatar hits are checked even when no card was hit. Both avatars are dimmed first, so
      // exactly one ends at full alpha.
      if (avatarColliders[i].bounds.Contains(pos)) {
        DeselectAvatars();
        SelectAvatar(i);
        return;
      }
    }
  }

  void BackToMenu() {
    StartCoroutine(LoadAsyncScene("NewMenu"));
  }

  /// <summary>
  /// Polls every half second until loading finishes and does nothing else with the result.
  /// </summary>
  IEnumerator LoadAsyncScene(string scene) {
    AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);
    while (!asyncLoad.isDone) {
      yield return new WaitForSeconds(0.5f);
    }
  }

  void DeselectAvatars() {
    Image firstImage = firstAvatar.GetComponentInChildren<Image>();
    Image secondImage = secondAvatar.GetComponentInChildren<Image>();
    Color firstColor = firstImage.color;
    firstColor.a = 0.5f;
    firstImage.color = firstColor;
    Color secondColor = secondImage.color;
    secondColor.a = 0.5f;
    secondImage.color = secondColor;
  }

  /// <summary>
  /// Only raises the chosen avatar's alpha, so callers run DeselectAvatars first, as HandleClick
  /// and GoButtonPressed do.
  /// </summary>
  void SelectAvatar(int i) {
    selectedAvatar = i;
    Image firstImage = firstAvatar.GetComponentInChildren<Image>();
    Image secondImage = secondAvatar.GetComponentInChildren<Image>();

    if (i == 0) {
      Color firstColor = firstImage.color;
      firstColor.a = 1f;
      firstImage.color = firstColor;
    } else {
      Color secondColor = secondImage.color;
      secondColor.a = 1f;
      secondImage.color = secondColor;
    }
  }

  // updates sprites in avatar selectors to match the currently selected character class
  void RefreshAvatars() {
    GameObject selected = characters[activeCharacterIndex];
    // Depends on the card hierarchy: under the card's first child, the third and fourth children
    // hold the two avatar images.
    Sprite firstAvatarSprite = selected.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite;
    Sprite secondAvatarSprite = selected.transform.GetChild(0).GetChild(3).GetComponent<Image>().sprite;

    Image firstImage = firstAvatar.GetComponentInChildren<Image>();
    Image secondImage = secondAvatar.GetComponentInChildren<Image>();

    firstImage.sprite = firstAvatarSprite;
    secondImage.sprite = secondAvatarSprite;
  }

  void StartGame() {
    loadingScreen.SetActive(true);

    AnalyticsEvent.GameStart();

    // These static fields are set before the load starts, so the floor scene can read the chosen
    // class and avatar.
    GameManager.AttemptLoad = false;
    GameManager.characterClass = (CharacterClass) activeCharacterIndex;
    GameManager.characterAvatar = selectedAvatar;

    if (LevelController.Instance != null) {
      LevelController.Instance.Refresh();
    }

    StartCoroutine(LoadAsyncScene("Floor"));
  }

  // methods that will be wired up to the interface buttons

  public void GoButtonPressed() {
    // show popup to select avatar
    RefreshAvatars();
    // Sprites are refreshed first so the popup shows the current card's avatars, then the first
    // avatar is preselected.
    DeselectAvatars();
    SelectAvatar(0);
    popup.SetActive(true);
  }

  public void BackButtonPressed() {
    // Invoke finds the method by its name string, so renaming BackToMenu or StartGame breaks these
    // buttons.
    Invoke("BackToMenu", 0.5f);
  }

  public void TallyButtonPressed() {
    // begin game
    Invoke("StartGame", 0.5f);
  }

  public void ClosePopupButtonPressed() {
    popup.SetActive(false);
  }
}
