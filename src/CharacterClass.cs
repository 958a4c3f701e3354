// All the Player character's we would like to create with Divine Favor.
[System.Serializable]
public enum CharacterClass
{
	/// <summary>
	/// Serialized enums store the underlying number, so new classes go at the end.
	/// </summary>
	Crusader, // Knight, Fighter
	Viking, // Barbarian
	Sorcerer, // Ronin, Samurai
	Bishop, // Cleric
	Soothsayer, // Monk
	Hoodlum, // Rogue
	Nomad, // Ranger
	Royal // Paladin
}
