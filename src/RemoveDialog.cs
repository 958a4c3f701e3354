/*
 * Shopkeeper dialog for removing a card from the deck for gold. On opening it shows the cost and
 * current gold, and enables the yes button only when the player can afford it and more than four
 * non-consumable cards remain. Both buttons close it after a short delay through Switch, which
 * also calls SwitchBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveDialog : MonoBehaviour
{
	/// <summary>
	/// Set by PlayerCharacterController from nextRemoveCardCost before the dialog is activated.
	/// </summary>
	public int cost;

	public GameObject yesButton;

    public ChooseFromDeckController chooseFromDeckController;

    void OnEnable()
    {
        NoiseMaker.Instance.Play("Shopkeeper");

        PlayerCharacterController.isMenuShowing = true;

		Text costText = transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text> ();
        costText.text = cost + " 金币碎片?";

		Text balanceText = transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>();
        var currentBalance = Player.GetInstance().gold;
        balanceText.text = "当前金币: " + currentBalance;
        
        // With gold 30 and cost 40 the button is hidden; with gold 50 and five non-consumable
        // cards it is shown.
        yesButton.SetActive(currentBalance >= cost && Player.GetInstance().deck.CountNonConsumableCards() > 4);
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// With no card selected (index -1) nothing is charged, but the dialog still closes. Otherwise
    /// the charge uses nextRemoveCardCost, which then rises by 10: at 20 and gold 50, gold becomes
    /// 30 and the next cost 30.
    /// </summary>
    public void YesButtonPressed()
    {
        if (chooseFromDeckController.selectedCardIndex != -1) {
            Player.GetInstance().gold -= Player.GetInstance().nextRemoveCardCost;
            Player.GetInstance().deck.originalCards.RemoveAt(chooseFromDeckController.selectedCardIndex);
            Player.GetInstance().nextRemoveCardCost += 10;
        }

        Invoke("Switch", 0.05f);
	}

	public void NoButtonPressed()
	{
        Invoke("Switch", 0.05f);
    }

    void Switch()
    {
        PlayerCharacterController.SwitchBack();
        gameObject.SetActive(false);
    }
}
