using UnityEngine;

// Compared with (int)CharacterGeneration.gender, so it keeps its order.
public enum PLAYERGENDER { MALE, FEMALE }
