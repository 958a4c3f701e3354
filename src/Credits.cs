/*
 * Holds a static, mutable list of attribution text for third-party assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class Credits{
    public static List<string> credits = new List<string>(){
        "Glass breaking sounds by SoundContributor\nhttps://freesound.org/people/SoundContributor"
    };
}
