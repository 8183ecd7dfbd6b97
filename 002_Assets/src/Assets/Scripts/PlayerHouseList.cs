using UnityEngine;

public static class PlayerHouseList {
	// Values are 1 + the index in TownFeatureUI.interiorRoomLayouts: 0-2 are the main rooms, 8 left+right.
	public enum ROOMTYPES { NONE = 0, ROOM_RIGHT = 4, ROOM_LEFT = 5, ROOM_BACK = 6, ROOM_BACKRIGHT = 7, ROOM_BACKLEFT = 8, ROOM_BACKLEFTRIGHT = 10 }
}
