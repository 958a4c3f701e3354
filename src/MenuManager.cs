/*
 * Runs a start menu whose buttons wait 0.25 s through Invoke, then hide the tapped button, show a
 * loading label and load a scene asynchronously. New Run and Continue both load the Floor scene
 * and differ only in the static GameManager.AttemptLoad flag set just before the load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MenuManager : MonoBehaviour
{
    public GameObject continueLoadingText, newRunLoadingText;
    public GameObject continueButton;


    private void OnEnable()
    {
        // Continue stays visible but can only be clicked when GameManager finds a save.
        continueButton.GetComponent<Button>().interactable = GameManager.CanLoadFromFile();
    }

    public void NewRunButtonTapped()
    {
        // Cancelling first means repeated taps within 0.25 s still schedule a single NewGame call.
        CancelInvoke("NewGame");
        Invoke("NewGame", 0.25f);
    }

    public void ContinueButtonTapped()
    {
        CancelInvoke("LoadGame");
        Invoke("LoadGame", 0.25f);
    }

    private void LoadGame()
    {
        // GameObject.Find looks the button up by name and finds only active objects, so the button
        // must still be active at this point.
        GameObject.Find("Continue Button").SetActive(false);
        continueLoadingText.SetActive(true);
        GameManager.AttemptLoad = true;
        StartCoroutine(LoadAsyncScene("Floor"));
    }

    private void NewGame()
    {
        // An analytics game-start event is sent before the scene load begins.
        AnalyticsEvent.GameStart();
        GameObject.Find("New Run Button").SetActive(false);
        newRunLoadingText.SetActive(true);
        GameManager.AttemptLoad = false;
        StartCoroutine(LoadAsyncScene("Floor"));

    }

    public void FeedbackButtonTapped()
    {
        Application.OpenURL("http://studio.example/card-crusade-feedback/");
    }

    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleStudioGames");
    }

    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void OpenWebsite()
    {
        Application.OpenURL("http://studio.example");
    }

    public void OpenMail()
    {
        Application.OpenURL("mailto:feedback@studio.example");
    }

    public void HighscoresButtonTapped()
    {
        Invoke("OpenHighscoresScene", 0.25f);

    }

    private void OpenHighscoresScene()
    {
        StartCoroutine(LoadAsyncScene("HighScores"));
    }


    IEnumerator LoadAsyncScene(string scene)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
