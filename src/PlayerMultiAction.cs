/*
 * Runs several actions in order against one target and joins their log lines with newlines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerMultiAction : PlayerAction {
	List<PlayerAction> actions;
	public string overrideDescription;

	public PlayerMultiAction(params PlayerAction[] actions) {
		this.actions = new List<PlayerAction>();
		foreach (PlayerAction action in actions) {
			this.actions.Add(action);
			// The combined damageType is the last type among the parts that is not none, and the
			// class-bonus helpers on this object use it.
			if (action.damageType != DamageType.none) {
				this.damageType = action.damageType;
			}
		}
	}

	public override string Execute(CreatureCard target) {
		string text = string.Empty;
		foreach (PlayerAction action in this.actions) {
			text += action.Execute(target) + "\n";
		} 
		// Drops the newline added after the last line.
		text = text.Substring(0,text.Length-1);
		return text;
	}

	public override string GetDescription() {
		if (this.overrideDescription != null) {
			return formatDescription(this.overrideDescription);
		} else if (this.actions.Count == 2) {
			// Without an override, only exactly two parts get joined text, with the second part
			// lowercased.
			return this.actions[0].GetDescription() + " and " + this.actions[1].GetDescription().ToLower();
		} else {
			return "undefined";
		}
	}

}
