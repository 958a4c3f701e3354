public enum MonsterState {
	/// <summary>
	/// Sleeping is 0, so a monster with no state set starts Sleeping.
	/// </summary>
	Sleeping, // not yet found the player
	Aggroed, // looking for the player with everything it has
	Leashed, // was chasing the player, but now can't find - look for where player disappeared
}
