/*
 * Serializable open and locked flags for one door, which starts closed and unlocked.
 */
using System;
using UnityEngine;

[Serializable]
public class Door{
    public bool open;
    public bool locked;
    public Door(){
        this.open = false;
        this.locked = false;
    }
}
