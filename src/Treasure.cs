/*
 * Serializable chest contents: gold pieces and an array of card names. A new chest starts
 * unopened.
 */
using System;
using UnityEngine;

[Serializable]
public class Treasure{
    public bool open;
    public int goldPieces;
    public string[] cards;
    public Treasure(int goldPieces, string[] cards){
        this.open = false;
        this.goldPieces = goldPieces;
        this.cards = cards;
    }
}
