/*
 * Writes the level seed and game version into this object's Text each time it is enabled, so the
 * values are current when it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedController : MonoBehaviour {
    void OnEnable() {
        GetComponent<Text>().text = "种子: " + LevelStateManager.Instance.seed + "\n版本: " + GameManager.Version;
    }
}
