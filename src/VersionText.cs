/*
 * In Awake, copies GameManager.Version into this object's Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    private void Awake()
    {
        Text text = GetComponent<Text>();
        text.text = GameManager.Version;
    }
}
