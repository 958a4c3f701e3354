/*
 * Fills a scrollable list with one thumbnail per card in the player's original deck each time it
 * is enabled, and destroys them on disable. A click or touch inside the scroll view's collider
 * moves a highlight frame onto the hit thumbnail and stores its index for a later confirm button;
 * -1 means nothing is chosen yet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseFromDeckController : MonoBehaviour {

  private PlayerCards deck;
  private List<GameObject> thumbnails;
  public int selectedCardIndex;
  public GameObject frame;
  public GameObject parentScrollView;
  private Vector3 lastMousePosition;

  private BoxCollider2D parentScrollViewBoxCollider;

  private void OnEnable() {
    selectedCardIndex = -1;
    frame.SetActive(false);
    thumbnails = new List<GameObject>();

    deck = Player.GetInstance().deck;

    RectTransform rect = GetComponent<RectTransform>();
    // Each thumbnail takes 124 units plus 20 of padding: for 5 cards size is 640, and the content
    // is made 640 minus the height from GetComponentInParent.
    int size = deck.originalCards.Count * 124 + 20;
    rect.sizeDelta = new Vector2(1, size - GetComponentInParent<RectTransform>().rect.height);

    // Integer division centres the column: for size 640 the first card sits at y 248, then 124, 0,
    // -124 and -248.
    Vector3 pos = new Vector3(0, size / 2 - 72, 0);
    foreach (PlayerCard card in deck.originalCards) {
      thumbnails.Add(DisplayUtils.BuildCardThumbnail(transform, card, pos, false));
      pos.y -= 124;
    }
    // Scrolls back to the top, because normalized y 1 is the upper end.
    transform.parent.parent.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0,1);

    // Moving the frame to the last sibling draws it on top of the new thumbnails.
    frame.transform.SetSiblingIndex(transform.childCount - 1);
    parentScrollViewBoxCollider = parentScrollView.GetComponent<BoxCollider2D>();

  }

  private void OnDisable() {
    foreach (GameObject thumbnail in thumbnails) {
      Destroy(thumbnail);
    }
    GetComponent<RectTransform>().sizeDelta = Vector2.zero;
  }

  // Update is called once per frame
  void Update() {
    // left click
    if (Input.GetMouseButton(0)) {
      Click(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }
    // primary touch
    else if (Input.touchCount > 0) {
      Click(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
    }
  }

  void Click(Vector3 position) {
    // bounce if not in scrollable area
    position.z = parentScrollViewBoxCollider.bounds.center.z;
    if (!parentScrollViewBoxCollider.bounds.Contains(position)) {
      return;
    }

    // The z is matched to the thumbnails' plane, since the 3D bounds test would otherwise fail;
    // this reads thumbnails[0], so it expects at least one card.
    position.z = thumbnails[0].GetComponent<BoxCollider2D>().bounds.center.z;

    // check for clicked card
    for (int i = 0; i < thumbnails.Count; i++) {
      BoxCollider2D collider = thumbnails[i].GetComponent<BoxCollider2D>();
      if (collider.bounds.Contains(position)) {
        Vector3 cardPos = thumbnails[i].transform.position;
        frame.transform.position = new Vector3(cardPos.x, cardPos.y, cardPos.z);

        // highlight selected card
        frame.SetActive(true);

        // record which card we click, for use when the OK button is eventually clicked
        selectedCardIndex = i;

        NoiseMaker.Instance.Play("Button");

        return;
      }
    }
  }
}
