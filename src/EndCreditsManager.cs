/*
 * Plays the theme and, after one second, scrolls the credits text upward until it passes its own
 * height. The proceed button loads the death scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndCreditsManager : MonoBehaviour {

  public GameObject creditsText;

  private void Start() {
    MusicMaker.Instance.Play("Theme");
    StartCoroutine(RollCredits());
  }

  IEnumerator RollCredits() {
    yield return new WaitForSeconds(1);
    var rt = (RectTransform) creditsText.transform;
    Vector3 pos = rt.position;

    // Each step raises y by 0.02 world units every 0.03 seconds, about 0.67 units per second. The
    // loop stops once y reaches the rect height, and the text is then snapped to x 0 at that
    // height.
    while(pos.y < rt.rect.height) {
      rt = (RectTransform) creditsText.transform;
      pos = rt.position;
      pos.y += 0.02f;
      creditsText.transform.position = pos;
      yield return new WaitForSeconds(0.03f);
    }

    creditsText.transform.position = new Vector3(0, rt.rect.height, 0);
  }

  public void ProceedButtonClicked() {
    SceneManager.LoadScene("YouDied");
  }
}
