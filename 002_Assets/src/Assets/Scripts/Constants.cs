using UnityEngine;

public static class Constants {
	// Bytes per entry in CharacterGeneration's clothing combo arrays (type, material, rarity); suits add 2 more.
	public const int maxClothingItems = 3;
}
