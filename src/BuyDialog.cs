/*
 * Runs a shop prompt for one item at a grid cell. On enable it plays the shopkeeper sound, shows
 * the price and balance, offers Yes only when affordable, and builds a card thumbnail. Yes deducts
 * gold, adds the card to the deck, and clears the cell's tiles and buyable entry. Both buttons
 * close the dialog after a short delay that restores the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuyDialog : MonoBehaviour
{
    /// <summary>
    /// item, cost and coords must be set before the object is enabled, because OnEnable reads them
    /// at once; item is the key into deck.library.
    /// </summary>
    public string item;
    public int cost;
    public Vector2Int coords;
    public GameObject yesButton;

    private GameObject itemCard;
    private BoxCollider2D canvasCollider;

    void OnEnable()
    {
        NoiseMaker.Instance.Play("Shopkeeper");
        // Setting this makes CameraController.Update return early, so zooming is blocked while the
        // prompt is open.
        PlayerCharacterController.isMenuShowing = true;
        Text costText = this.transform.GetChild(2).GetComponent<Text>();
        costText.text = cost + " 金币碎片?";
        Text balanceText = this.transform.GetChild(3).GetComponent<Text>();
        int gold = Player.GetInstance().gold;
        balanceText.text = "当前金币: " + gold;

        // For example, 5 gold against a cost of 8 hides Yes, leaving only No.
        yesButton.SetActive(gold >= cost);

        this.itemCard = DisplayUtils.BuildCardThumbnail(this.transform, Player.GetInstance().deck.library[this.item], new Vector3(0f, 0f, 0f), false);
        this.canvasCollider = GetComponent<BoxCollider2D>();
    }

    void OnDisable()
    {
        // Destroying the thumbnail here stops repeated openings from stacking cards inside the
        // dialog.
        Destroy(this.itemCard);
    }

    public void YesButtonPressed()
    {
        Player.GetInstance().gold -= this.cost;
        Player.GetInstance().deck.originalCards.Add(Player.GetInstance().deck.library[this.item]);
        // Both tilemaps are cleared at the same cell, at z 0, so the bought item disappears from
        // the map.
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(this.coords.x, this.coords.y, 0), null);
        GameManager.FurnitureTilemap.SetTile(new Vector3Int(this.coords.x, this.coords.y, 0), null);
        LevelStateManager.Instance.Buyables.Remove(this.coords);
        // let frame end so that we can process button click before destroying canvas / camera
        Invoke("Switch", 0.05f);
    }

    public void NoButtonPressed()
    {
        // let frame end so that we can process button click before destroying canvas / camera
        Invoke("Switch", 0.05f);
    }

    private void Switch()
    {
        // switch camera back
        PlayerCharacterController.SwitchBack();
        this.gameObject.SetActive(false);
    }
}
