/// <summary>
/// Distinguishes two creature kinds: Monster and Spellcaster, valued 0 and 1.
/// </summary>
public enum CreatureType{
	Monster,
	Spellcaster
}
