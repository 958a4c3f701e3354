[System.Serializable]
public enum FunctionalType {
	/// <summary>
	/// Stored as numbers when serialized; add new kinds at the end so saved tiles keep theirs.
	/// </summary>
	None, // A standard tile
	Door, // Player can open and walk through
	Entrance, // The spot the player starts at - off to the left side of the room
	Exit,	// The spot the player aims for - off to the right side of the room
	Treasure, // A chest or just loose gold
	Wall, // Nothing special, but not walkable
    Torch, // Nothing special, but not walkable. Sheds light.
	Breakable,
	Shopkeeper,
	BuyableItem,
	Signpost
}
