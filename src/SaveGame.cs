/*
 * Bundles the floor list, current floor index, player and tracker; the constructor leaves
 * PlayerState and TrackerState null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveGame
{
    public List<Floor> Floors;
    public int CurrentFloor;
    public Player PlayerState;
    public Tracker TrackerState;

    public SaveGame(List<Floor> allFloors, int currentFloor)
    {
        this.Floors = allFloors;
        this.CurrentFloor = currentFloor;
    }
}
