/*
 * On load, deletes the save file and plays the win sound, and its button loads EndCredits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class YouWonSceneManager : MonoBehaviour {

    public GameObject text;

    void Awake() {
        GameManager.DeleteSaveFile();
        NoiseMaker.Instance.Play("You Won");
    }

    public void ProceedButtonClicked(){
        SceneManager.LoadScene("EndCredits");
    }
}
