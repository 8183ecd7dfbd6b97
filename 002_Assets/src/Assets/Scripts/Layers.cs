using UnityEngine;

// the ground layers: TERRAIN the grass ground (soft footsteps), PATH the dirt paths (footprints); both can be dug
public enum Layers { PATH = 9, TERRAIN = 15 }
