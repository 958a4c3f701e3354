/*
 * Shows the death screen. It computes a score from run statistics, stores it on the player, fills
 * six labels, deletes the save file and plays the death sound, and its button then loads the
 * EnterScore scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class YouDiedSceneManager : MonoBehaviour {

    public GameObject FloorsText;
    public GameObject EncountersText;
    public GameObject GoldText;
    public GameObject ExperienceText;
    public GameObject TilesWalkedText;
    public GameObject ScoreText;

    void Start() {
        // calculate score
        int floors = GameManager.Instance.CurrentGameState.CurrentFloor + 1;
        int encounters = Tracker.GetInstance().Encounters;
        int gold = Player.GetInstance().gold;
        int experience = Player.GetInstance().experience;
        int tilesWalked = Tracker.GetInstance().TilesWalked;
        // Integer division takes one point per full 50 tiles. With floors 3, encounters 4, gold
        // 50, experience 10 and 260 tiles, the score is 30+40+50+50-5 = 165.
        int score = floors * 10 + encounters * 10 + gold + experience * 5 - tilesWalked / 50;

        Player.GetInstance().score = score;

        // fill in text
        FloorsText.GetComponent<Text>().text = "层数: " + floors;
        EncountersText.GetComponent<Text>().text = "遭遇战: " + encounters;
        GoldText.GetComponent<Text>().text = "金币: " + gold;
        ExperienceText.GetComponent<Text>().text = "经验: " + experience;
        TilesWalkedText.GetComponent<Text>().text = "行进距离: " + tilesWalked;
        ScoreText.GetComponent<Text>().text = "分数: " + score;

        // Runs after all statistics are read from the in-memory singletons, which the deletion
        // does not affect.
        GameManager.DeleteSaveFile();
        NoiseMaker.Instance.Play("You Died");
    }

    public void ProceedButtonClicked(){
        SceneManager.LoadScene("EnterScore");
    }
}
