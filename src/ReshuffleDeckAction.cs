/*
 * Asks the card manager to reshuffle the deck and ignores the target; both the log line and the
 * description are fixed strings.
 */
using System;
using UnityEngine;

[Serializable]
public class ReshuffleDeckAction : PlayerAction {

	public ReshuffleDeckAction() {
	}

	public override string Execute(CreatureCard target) {
		CardManager.Instance.ReshuffleDeck();
		return "You discarded your deck and drew all new cards";
	}

	public override string GetDescription() {
		return "Discard your hand and draw all new cards";
	}
}
