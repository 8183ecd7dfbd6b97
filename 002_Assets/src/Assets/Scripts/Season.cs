using UnityEngine;

// the season numbers of PlayerBehaviourScript.getSeason (SPRING 0, SUMMER 1, AUTUMN 2, WINTER 3)
public static class Season {
	public const int AUTUMN = 2;
}
