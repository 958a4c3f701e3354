/*
 * Serializable class with an empty constructor and no fields or state.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BuffManager
{ 
    public BuffManager()
    {
       
    } 
}
