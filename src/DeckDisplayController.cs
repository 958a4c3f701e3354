/*
 * Builds one thumbnail per card in the player's original deck on enable, stacked 124 units apart
 * from the top, and destroys them on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeckDisplayController : MonoBehaviour {

  private PlayerCards deck;
  private List<GameObject> thumbnails;

  // Use this for initialization
  void OnEnable() {
    thumbnails = new List<GameObject>();
    deck = Player.GetInstance().deck;

    // create card thumbnails
    Vector3 pos = new Vector3(205, -69, 0);
    RectTransform rect = GetComponent<RectTransform>();
    // Height is 124 per card, so 10 cards give 1240 units of scrollable content.
    rect.sizeDelta = new Vector2(1, deck.originalCards.Count * 124); // make room for scroll view
    foreach (PlayerCard card in deck.originalCards) {
      thumbnails.Add(DisplayUtils.BuildCardThumbnail(transform, card, pos, true));
      pos.y -= 124;
    }
  }

  private void OnDisable() {
    foreach (GameObject thumbnail in thumbnails) {
      Destroy(thumbnail);
    }
  }
}
