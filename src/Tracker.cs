/*
 * Counts tiles walked and encounters defeated through one shared instance, created lazily or
 * swapped in from outside.
 */
using UnityEngine;
using System;

[Serializable]
public class Tracker
{
    public int Encounters;
    public int TilesWalked;
    static Tracker Instance;

    public Tracker()
    {
        this.Encounters = 0;
        this.TilesWalked = 0;
    }

    /// <summary>
    /// Creates a zeroed tracker on first use, and again after ResetInstance.
    /// </summary>
    public static Tracker GetInstance()
    {
        if (Instance == null)
        {
            Instance = new Tracker();
        }
        return Instance;
    }

    /// <summary>
    /// Replaces the shared tracker. Passing null has the same effect as ResetInstance.
    /// </summary>
    public static void SetInstance(Tracker tracker)
    {
        Instance = tracker;
    }

    public static void ResetInstance()
    {
        Instance = null;
    }

    public void IncrementTilesWalked()
    {
        this.TilesWalked++;
    }

    public void IncrementEncountersDefeated()
    {
        this.Encounters++;
    }
}
