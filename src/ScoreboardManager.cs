/*
 * Fetches the high-score list from a web API each time this object is enabled, with a five-second
 * timeout. The JSON reply is parsed into ScoreData with JsonUtility and written into two parallel
 * text columns, names and scores. A request or HTTP error leaves a connection message in the names
 * column instead. The back button loads the main menu scene asynchronously after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreboardManager : MonoBehaviour
{
    public GameObject namesText;
    public GameObject scoresText;


    void OnEnable()
    {
        StartCoroutine(LoadHighScores());
    }

    IEnumerator LoadHighScores()
    {
        string apiURL = "http://scores.example:5000/cardcrusade/v1/highscores";

        // The using block disposes the request after either outcome.
        using (UnityWebRequest www = UnityWebRequest.Get(apiURL))
        {
            www.timeout = 5;
            // Request data and wait for a response
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                // Error
                Debug.LogError("Error getting scores! Response code: " + www.responseCode + ", body: " + www.downloadHandler.text);
                Debug.Log(www.error);
                namesText.GetComponent<Text>().text = "The scores could not be loaded. Make sure you are connected to the internet.";
            }
            else
            {
                // Success
                string text = www.downloadHandler.text;
                ScoreData data = JsonUtility.FromJson<ScoreData>(text);

                loadScoresText(data);
            }
        }
    }

    /// <summary>
    /// Each entry adds one line to both columns so names and scores stay row-aligned. An empty list
    /// shows a message in the names column and leaves the scores column blank.
    /// </summary>
    private void loadScoresText(ScoreData data)
    {
        string namesString = string.Empty;
        string scoresString = string.Empty;
        foreach (var scoreData in data.scores)
        {
            namesString += scoreData.name + "\n";
            scoresString += scoreData.score + "\n";
        }

        if (namesString == string.Empty)
        {
            namesString = "No high scores have been submitted.";
        }

        namesText.GetComponent<Text>().text = namesString;
        scoresText.GetComponent<Text>().text = scoresString;
    }

    public void BackButtonTapped()
    {
        // Waits 0.1 s before starting the scene load.
        Invoke("BackToMenu", 0.1f);
    }

    private void BackToMenu()
    {
        StartCoroutine(LoadAsyncScene("NewMenu"));
    }

    /// <summary>
    /// Polls every half second until the load finishes; nothing runs after it, since the new scene
    /// replaces this one.
    /// </summary>
    IEnumerator LoadAsyncScene(string scene)
    {
        // The Application loads the Scene in the background as the current Scene runs.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
