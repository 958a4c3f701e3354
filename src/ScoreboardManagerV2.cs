/*
 * Shows an online high-score list for one character class. Picking a class swaps the class screen
 * for the scores screen and starts a web request. On success the JSON is parsed into rows and
 * rendered as one rich-text block with sprite tags, and the scroll content is sized to fit. The
 * back action steps from scores to the class screen, or from the class screen to the menu scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreboardManagerV2 : MonoBehaviour {
    public GameObject ClassScreen;
    public GameObject ScoresScreen;
    public GameObject ScoresContent;
    public GameObject resetText;
    public GameObject loadingText;
    public GameObject scoresTMP;
    public GameObject scoresNumbers;
    private ScoreDataRowV2[] scores;

    /// <summary>
    /// Indexed by characterClass * 2 + avatar, so there is one slot per avatar for each class; with
    /// 16 entries, the class and avatar values must keep that sum below 16.
    /// </summary>
    private int[] spriteIndices = new int[] { 0, 9, 6, 15, 3, 12, 4, 13, 5, 14, 1, 10, 2, 11, 44, 45 };

    public void BackButtonTapped() {
        // Invoke looks the method up by its string name, so renaming BackToMenu would silently
        // break the back button.
        Invoke("BackToMenu", 0.1f);
    }

    public void CharacterClassClicked(int characterClass) {
        // The request yields before returning, so the loading text below is set before any result
        // arrives. A request still out for another class is dropped.
        StopAllCoroutines();
        StartCoroutine(LoadHighScores(characterClass));
        ClassScreen.SetActive(false);
        ScoresScreen.SetActive(true);
        loadingText.GetComponent<Text>().text = "加载中...";
        loadingText.SetActive(true);
        resetText.SetActive(false);
        scoresTMP.SetActive(false);
    }

    private void LoadScoresContent(int characterClass) {
        // An empty result keeps the loading label visible and reuses it for the message; -1 stands
        // for no specific class, so the message leaves out the class name.
        if (scores.Length == 0) {
            if (characterClass != -1) {
                string selectedClass = ((CharacterClass)characterClass).ToString();
                loadingText.GetComponent<Text>().text = "Be the first to submit a high score as the " + selectedClass + "!";
            } else {
                loadingText.GetComponent<Text>().text = "Be the first to submit a high score!";
            }

            return;
        }

        loadingText.SetActive(false);
        resetText.SetActive(true);
        scoresTMP.SetActive(true);

        string content = string.Empty;
        string space = "            ";

        foreach (var score in scores) {
            string line = score.name + "\n" + space;

            // The two values are sprite indexes that mark a winning or non-winning run.
            int didWinIndex = score.didWin == 1 ? 264 : 400;

            // For example, class 2 with avatar 1 reads slot 2 * 2 + 1 = 5.
            int spriteIndex = spriteIndices[score.characterClass * 2 + score.avatar];

            line += "<sprite=" + didWinIndex + "><sprite=" + spriteIndex + "> " + score.score + "\n";

            content += line;
        }

        scoresTMP.GetComponent<TMPro.TextMeshProUGUI>().text = content;

        // Allows 120 units per row plus 100 of padding: 3 scores give 460, and the text is then
        // anchored at y = 30 - 460 / 2 = -200.
        float height = 100 + (120 * scores.Length);

        RectTransform rt = ScoresContent.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(1, height);

        rt = scoresTMP.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(15, 30 - height / 2);
    }

    private void BackToMenu() {
        // On the class screen, back leaves for the menu scene; on the scores screen, it only
        // returns to the class list.
        if (ClassScreen.activeSelf) {
            StartCoroutine(LoadAsyncScene("NewMenu"));
        } else {
            ScoresScreen.SetActive(false);
            ClassScreen.SetActive(true);
        }
    }

    IEnumerator LoadAsyncScene(string scene) {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Checks the scene load every half second until it finishes; the coroutine does nothing
        // more after that.
        while (!asyncLoad.isDone) {
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator LoadHighScores(int characterClass) {
        using (UnityWebRequest www = UnityWebRequest.Get("http://highscores.example:5000/cardcrusade/v2/highscores?characterClass=" + characterClass)) {
            // Times out after 5 seconds, so an unreachable server ends in the error branch instead
            // of leaving the loading text up.
            www.timeout = 5;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError) {
                Debug.LogError("Error getting scores! Response code: " + www.responseCode + ", body: " + www.downloadHandler.text);
                Debug.Log(www.error);
                loadingText.GetComponent<Text>().text = "The scores could not be loaded. Make sure you are connected to the internet.";
            } else {
                string json = www.downloadHandler.text;
                ScoreDataV2 scoreData = JsonUtility.FromJson<ScoreDataV2>(json);
                // The scores are stored before LoadScoresContent runs, because that method reads
                // the field rather than taking the rows as an argument.
                scores = scoreData.scores;
                LoadScoresContent(characterClass);
            }
        }
    }
}
