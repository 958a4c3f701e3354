/*
 * Offers a treasure of gold plus a choice between two cards. On enable it adds the gold at once,
 * builds two thumbnails from library indexes in the treasure, and places a selection frame on the
 * first. Clicks move the frame and the selection; confirm adds the chosen card to the deck, skip
 * adds nothing. Both then close the menu after a short delay, and disabling it destroys the
 * thumbnails.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureMenu : MonoBehaviour {
    public Treasure treasure;
    GameObject card1;
    GameObject card2;
    BoxCollider2D card1Collider;
    BoxCollider2D card2Collider;
    BoxCollider2D canvasCollider;

    GameObject frame;

    int selectedCardIndex;

    void OnEnable() {
        PlayerCharacterController.isMenuShowing = true;

        Text goldText = transform.GetChild(2).GetComponent<Text>();
        goldText.text = treasure.goldPieces + " 金币碎片";

        // The gold is granted here on enable, so skipping the card still keeps it.
        Player.GetInstance().gold += treasure.goldPieces;

        card1 = DisplayUtils.BuildCardThumbnail(transform, Player.GetInstance().deck.library[treasure.cards[0]], new Vector3(0, 0, 0), false);
        // Sits 124 units below the first thumbnail, which is 120 tall, leaving a small gap.
        card2 = DisplayUtils.BuildCardThumbnail(transform, Player.GetInstance().deck.library[treasure.cards[1]], new Vector3(0, -124, 0), false);
        card1Collider = card1.GetComponent<BoxCollider2D>();
        card2Collider = card2.GetComponent<BoxCollider2D>();
        canvasCollider = transform.GetComponent<BoxCollider2D>();

        frame = transform.GetChild(6).gameObject;
        // Moves the frame later in the child order so it is drawn after siblings that come before
        // that index.
        frame.transform.SetSiblingIndex(8);
        Vector3 card1Position = card1.transform.position;
        frame.transform.position = new Vector3(card1Position.x, card1Position.y, card1Position.z);

        // The first card is selected by default, matching where the frame was just placed.
        selectedCardIndex = 0;
    }

    void OnDisable() {
        // The thumbnails are rebuilt on each enable, so they are destroyed here to keep them from
        // stacking up.
        Destroy(card1);
        Destroy(card2);
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButton(0)) {
            Click(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        } else if (Input.touchCount > 0) {
            Click(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
        }
    }

    void Click(Vector3 position) {
        // Uses the first card's z so the bounds tests compare only x and y; a press on neither
        // card leaves the selection unchanged.
        position.z = card1Collider.bounds.center.z;
        if (card1Collider.bounds.Contains(position)) {
            Vector3 card1Position = card1.transform.position;
            frame.transform.position = new Vector3(card1Position.x, card1Position.y, card1Position.z);
            selectedCardIndex = 0;
            NoiseMaker.Instance.Play("Light Click");
        } else if (card2Collider.bounds.Contains(position)) {
            Vector3 card2Position = card2.transform.position;
            frame.transform.position = new Vector3(card2Position.x, card2Position.y, card2Position.z);
            selectedCardIndex = 1;
            NoiseMaker.Instance.Play("Light Click");
        }
    }

    public void ConfirmButtonPressed() {
        // Adds the selected library card to originalCards.
        Player.GetInstance().deck.originalCards.Add(Player.GetInstance().deck.library[treasure.cards[selectedCardIndex]]);
        Invoke("Switch", 0.25f);
    }

    public void SkipButtonPressed() {
        Invoke("Switch", 0.25f);
    }

    /// <summary>
    /// Runs after the 0.25 second delay from either button, returns control to the player
    /// controller and hides the menu.
    /// </summary>
    void Switch() {
        PlayerCharacterController.SwitchBack();
        gameObject.SetActive(false);
    }
}
