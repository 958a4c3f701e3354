/*
 * Shows the class description in this object's Text when the class is unlocked, otherwise a prefix
 * plus its unlock requirements, refreshed on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterClassText : MonoBehaviour {

  [Multiline]
  public string description;

  public CharacterClass characterClass;

  private void OnEnable() {
    if (Achievements.Instance().IsUnlocked(characterClass)) {
      gameObject.GetComponent<Text>().text = description;
    } else {
      gameObject.GetComponent<Text>().text = "要解锁:\n" + Achievements.Instance().GetUnlockRequirements(characterClass);
    }
  }
}
