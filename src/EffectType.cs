/// <summary>
/// Serializable enum whose members take implicit values 0 to 2, so reordering shifts them.
/// </summary>
[System.Serializable]
public enum EffectType {
    StartOfTurn,
    AttackModifier,
    DefendModifier
}
