/*
 * Collects a player name for the high score board and prefills it from PlayerPrefs. On submit the
 * name is filtered, saved for next time, and posted with the player's score, class, avatar and win
 * flag in a coroutine. The menu scene load begins a tenth of a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text.RegularExpressions;

public class EnterScoreManager : MonoBehaviour {

  public GameObject nameInput;
  public GameObject submitScoreButton;

  private void Awake() {
    submitScoreButton.SetActive(true);
    nameInput.GetComponent<InputField>().text = PlayerPrefs.GetString("playername", "player one");
  }

  public void SubmitButtonPressed() {
    string name = nameInput.GetComponent<InputField>().text;
    // strip non-alphanumeric-space-or-dash from name
    Regex regex = new Regex("[^a-zA-Z0-9 -]");
    // Keeps only ASCII letters, digits, spaces and dashes: "Ace_99!" becomes "Ace99".
    name = regex.Replace(name, string.Empty);

    // refuse to do anything if the submitted name is empty
    if (string.IsNullOrEmpty(name)) {
      // A name made only of removed characters becomes empty and is refused, so the button stays
      // visible for another try.
      return;
    }

    // to prevent double-submission
    submitScoreButton.SetActive(false);

    // save the user's name for next time
    PlayerPrefs.SetString("playername", name);

    // submit the high score to the server
    SubmitScore(name);

    // after a short delay, return to the main menu
    Invoke("SwitchToMenu", 0.1f);
  }

  public void SkipButtonPressed() {
    // after a short delay, return to the main menu
    Invoke("SwitchToMenu", 0.1f);
  }

  void SwitchToMenu() {
    StartCoroutine(LoadAsyncScene("NewMenu"));
  }

  /// <summary>
  /// Polls every half second until the menu scene has loaded.
  /// </summary>
  IEnumerator LoadAsyncScene(string scene) {
    AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);
    while (!asyncLoad.isDone) {
      yield return new WaitForSeconds(0.5f);
    }
  }


  public void SubmitScore(string name) {
    StartCoroutine(submitScore(name));
  }

  IEnumerator submitScore(string name) {

    // gather relevant data
    int score = Player.GetInstance().score;
    int characterClass = (int) Player.GetInstance().characterClass;
    int avatar = Player.GetInstance().characterAvatar;
    // The boolean is sent as 1 or 0 because the form takes text or integer fields.
    int didWin = Player.GetInstance().didWin ? 1 : 0;

    Debug.Log("Submitting high score: name=" + name + ", score=" + score
      + ", characterClass=" + characterClass + ", avatar=" + avatar + ", didWin=" + didWin);

    // perform http request
    WWWForm form = new WWWForm();
    form.AddField("name", name);
    form.AddField("score", score);
    form.AddField("characterClass", characterClass);
    form.AddField("avatar", avatar);
    form.AddField("didWin", didWin);

    using (var www = UnityWebRequest.Post("http://highscores.example:5000/cardcrusade/v2/highscores", form)) {
      // Timeout is in seconds, so a stalled server is abandoned after five.
      www.timeout = 5;
      www.SetRequestHeader("X-Authorization", "YOUR_API_TOKEN");
      yield return www.SendWebRequest();

      // Transport or HTTP failures are only logged; the score is not retried or stored locally.
      if (www.isNetworkError || www.isHttpError) {
        Debug.LogError("Error posting scores! Response code: " + www.responseCode + ", body: " + www.downloadHandler.text);
        Debug.LogError(www.error);
      } else {
        string response = www.downloadHandler.text;
        Debug.Log(response);

        // Even a successful request is treated as failed when the code is not 200 or the body
        // contains the word "error", but again only a log entry follows.
        if (www.responseCode != 200 || response.Contains("error")) {
          Debug.LogError("Error response submitting high score: " + www.responseCode + ", response body: " + response);
        }
      }
    }
  }
}
