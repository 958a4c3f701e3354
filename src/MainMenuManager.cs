/*
 * Drives the main menu scene. Each button handler slides the visible panel down with SlideDown,
 * and that coroutine's callback slides the next panel up with SlideUp, so panels change one after
 * another. Both slide coroutines need the last child of every animated panel to be a black Image,
 * which they use as a fade overlay. OpenConfirmPopup and EnablePlayMenuBacklay reuse the play
 * menu's overlay as a dimming backdrop for the new-game confirmation. Starting a game sets the
 * static GameManager flags isTutorial and AttemptLoad before the Floor scene loads, and a loadable
 * save decides whether Continue is shown and whether New Game must be confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public GameObject mainMenu;
    public GameObject playMenu;
    public GameObject playMenuWithTutorial;
    public GameObject characterSelectMenu;
    public GameObject almanacMenu;
    public GameObject rankingMenu;
    public GameObject aboutMenu;
    public GameObject continueButton;

    public GameObject confirmNewGamePopup;
    public GameObject guardianPopup;

    public GameObject loadingScreen;

    /// <summary>
    /// PlayerPrefs key read as a string; a missing key defaults to "false", so a first launch gets
    /// the tutorial variant of the play menu.
    /// </summary>
    public const string HasPlayedTutorialStr = "hasPlayedTutorial";

    /// <summary>
    /// Each time the object is enabled the menu resets to the main panel, and Continue is shown
    /// only when GameManager reports a loadable save.
    /// </summary>
    private void OnEnable()
    {
        DisableAllMenus();
        EnableMainMenu();
        if (GameManager.CanLoadFromFile())
        {
            continueButton.SetActive(true);
        }
        else
        {
            continueButton.SetActive(false);
        }
    }

    public void PlayButtonPressed()
    {
        StartCoroutine(SlideDown(mainMenu, EnablePlayMenu));
    }

    public void AlmanacButtonPressed()
    {
        StartCoroutine(SlideDown(mainMenu, EnableAlmanacMenu));
    }

    public void AboutButtonPressed()
    {
        StartCoroutine(SlideDown(mainMenu, EnableAboutMenu));
    }

    public void ContinueButtonPressed()
    {
        // Continue is ignored while the new-game confirmation is open, so the popup has to be
        // closed first.
        if (confirmNewGamePopup.activeSelf)
            return;
        DisableAllMenus();
        EnableLoadingScreen("加载游戏...");
        LoadGame();
    }

    public void ConfirmNewGameButtonPressed()
    {
        confirmNewGamePopup.SetActive(false);
        DisableAllMenus();
        SceneManager.LoadScene("CharacterSelect");
    }

    public void GoBackFromPlayMenu()
    {
        if (confirmNewGamePopup.activeSelf)
            return;
        // Both play-menu variants slide down because either one may be the panel on screen. Only
        // playMenu's callback brings the main menu back, so it is shown once.
        StartCoroutine(SlideDown(playMenu, EnableMainMenu));
        StartCoroutine(SlideDown(playMenuWithTutorial, null));
    }

    public void GoBackFromAlmanacMenu()
    {
        StartCoroutine(SlideDown(almanacMenu, EnableMainMenu));
    }

    public void GoBackFromAboutMenu()
    {
        StartCoroutine(SlideDown(aboutMenu, EnableMainMenu));
    }

    public void GoBackFromRankingMenu()
    {
        StartCoroutine(SlideDown(rankingMenu, EnableMainMenu));
    }

    public void EnableMainMenu()
    {
        StartCoroutine(SlideUp(mainMenu, null));
    }

    public void EnablePlayMenu()
    {
        GameObject menu = playMenu;
        if (PlayerPrefs.GetString(HasPlayedTutorialStr, "false") == "false")
        {
            menu = playMenuWithTutorial;
        }
        StartCoroutine(SlideUp(menu, null));
    }

    public void EnableAlmanacMenu()
    {
        StartCoroutine(SlideUp(almanacMenu, null));
    }

    public void EnableRankingMenu()
    {
        StartCoroutine(SlideUp(rankingMenu, null));
    }

    public void EnableAboutMenu()
    {
        StartCoroutine(SlideUp(aboutMenu, null));
    }

    public void EnableLoadingScreen(string text)
    {
        // Needs a Text component under the loading screen; the first one found receives the
        // message.
        loadingScreen.SetActive(true);
        loadingScreen.GetComponentInChildren<Text>().text = text;
    }

    /// <summary>
    /// Hides every panel and the loading screen but leaves the confirmation and guardian popups as
    /// they are.
    /// </summary>
    public void DisableAllMenus()
    {
        mainMenu.SetActive(false);
        playMenu.SetActive(false);
        playMenuWithTutorial.SetActive(false);
        characterSelectMenu.SetActive(false);
        almanacMenu.SetActive(false);
        rankingMenu.SetActive(false);
        aboutMenu.SetActive(false);
        loadingScreen.SetActive(false);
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

    public void TutorialButtonPressed()
    {
        // A tutorial run sets isTutorial and clears AttemptLoad, so Floor starts without the save.
        // This load is synchronous, unlike LoadGame.
        GameManager.isTutorial = true;
        GameManager.AttemptLoad = false;
        playMenuWithTutorial.SetActive(false);
        EnableLoadingScreen("加载中...");
        SceneManager.LoadScene("Floor");
    }
    public void NewGameButtonPressed()
    {
        // isTutorial is cleared before the popup check, so it is reset even when the tap is then
        // ignored.
        GameManager.isTutorial = false;
        if (confirmNewGamePopup.activeSelf)
            return;
        // With an existing save, a new game first needs confirmation in the popup; otherwise it
        // goes straight to character select.
        if (GameManager.CanLoadFromFile())
        {
            OpenConfirmPopup();
        }
        else
        {
            DisableAllMenus();
            SceneManager.LoadScene("CharacterSelect");
        }
    }

    public void OpenConfirmPopup()
    {
        // The play menu's last child is the overlay that SlideUp and SlideDown fade. Here it stays
        // visible at half alpha to dim the menu behind the popup.
        GameObject cover = playMenu.transform.GetChild(playMenu.transform.childCount - 1).gameObject;
        cover.SetActive(true);
        Image image = cover.GetComponent<Image>();
        image.color = new Color(0f, 0f, 0f, 0.5f);
        StartCoroutine(SlideUp(confirmNewGamePopup, null));
    }

    public void CloseConfirmPopup()
    {
        // Once the popup has slid away, EnablePlayMenuBacklay sets that overlay back to opaque
        // black and hides it, the state SlideDown leaves overlays in.
        StartCoroutine(SlideDown(confirmNewGamePopup, EnablePlayMenuBacklay));
    }

    public void EnablePlayMenuBacklay()
    {
        GameObject cover = playMenu.transform.GetChild(playMenu.transform.childCount - 1).gameObject;
        Image image = cover.GetComponent<Image>();
        image.color = new Color(0f, 0f, 0f, 1f);
        cover.SetActive(false);
    }

    public void OpenHighScoresScene()
    {
        mainMenu.SetActive(false);
        EnableLoadingScreen("加载分数...");
        SceneManager.LoadScene("HighScoresV2");
    }


    public void OpenHistoryScene()
    {
        mainMenu.SetActive(false);
        EnableLoadingScreen("加载回合...");
        SceneManager.LoadScene("History");
    }

    public void LoadGame()
    {
        // The flags are set before the async load begins, so they are already in place when Floor
        // loads.
        GameManager.AttemptLoad = true;
        GameManager.isTutorial = false;
        StartCoroutine(LoadAsyncScene("Floor"));
    }

    public void OpenGuardianPopup()
    {
        guardianPopup.SetActive(true);
    }

    public void CloseGuardianPopup()
    {
        guardianPopup.SetActive(false);
    }

    /// <summary>
    /// Moves a panel in world space from y = -5 up to about 0 while fading out its overlay, then
    /// runs action if one is given. Each 0.02 s step adds velocity to y and then lowers velocity by
    /// 0.1, so y goes -3.9, -2.9, -2.0, -1.2, -0.5, 0.1. The loop stops after six steps, slightly
    /// above 0. Alpha falls 0.15 per step to about 0.1 and is then forced to 0 before the overlay
    /// is hidden.
    /// </summary>
    IEnumerator SlideUp(GameObject obj, System.Action action)
    {
        GameObject overlayobj = obj.transform.GetChild(obj.transform.childCount-1).gameObject;
        overlayobj.SetActive(true);
        Image overlay = overlayobj.GetComponent<Image>();
        Color startcolor = new Color(0f, 0f, 0f, 1f);
        overlay.color = startcolor;

        Vector3 startpos = new Vector3(0, -5.0f, 0);
        obj.transform.position = startpos;
        float velocity = 1.1f;
        obj.SetActive(true);
        while (startpos.y < 0)
        {
            startpos.y += velocity;
            obj.transform.position = startpos;
            velocity -= 0.1f;
            if (startcolor.a > 0)
            {
                startcolor.a -= 0.15f;
                overlay.color = startcolor;
            }
            yield return new WaitForSeconds(0.02f);
        }
        overlay.color = new Color(0, 0, 0, 0);
        overlayobj.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Reverse of SlideUp. y starts at 0 and velocity starts at 0, growing by 0.1 each step, so y
    /// runs 0, -0.1, -0.3, -0.6, up to -4.5 and then -5.5, ending after eleven steps. Alpha rises
    /// 0.15 per step and stops rising once it reaches 1. The panel is deactivated and its overlay
    /// reset to opaque and hidden before the callback runs, so the next panel starts from a reset
    /// state.
    /// </summary>
    IEnumerator SlideDown(GameObject obj, System.Action action)
    {
        GameObject overlayobj = obj.transform.GetChild(obj.transform.childCount - 1).gameObject;
        overlayobj.SetActive(true);
        Image overlay = overlayobj.GetComponent<Image>();
        Color startcolor = new Color(0f, 0f, 0f, 0f);
        overlay.color = startcolor;

        Vector3 startpos = Vector3.zero;
        obj.transform.position = startpos;
        float velocity = 0.0f;
        while (startpos.y > -5f)
        {
            startpos.y -= velocity;
            obj.transform.position = startpos;
            velocity += 0.1f;
            if (startcolor.a < 1)
            {
                startcolor.a += 0.15f;
                overlay.color = startcolor;
            }
            yield return new WaitForSeconds(0.02f);
        }
        obj.SetActive(false);
        overlay.color = new Color(0, 0, 0, 1);
        overlayobj.SetActive(false);
        if (action != null)
        {
            action();
        }
    }



    /// <summary>
    /// Starts an async load of the scene and checks it every half second until it completes;
    /// nothing else is done with the operation.
    /// </summary>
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
