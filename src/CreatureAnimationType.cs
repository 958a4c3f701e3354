/// <summary>
/// Lists four creature animation kinds, the last of which is None.
/// </summary>
public enum CreatureAnimationType {
	Bump,
	Swirl,
	Shake,
	None
}
