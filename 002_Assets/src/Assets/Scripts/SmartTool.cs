using UnityEngine;

public static class SmartTool {
	// Dropped-object IDs are HUDControl.UIObjectID values: tools on the ground, and the daily event's stolen objects.
	public enum toolID { SCISSORS = (int)HUDControl.UIObjectID.TOOL, WATERMELON = (int)HUDControl.UIObjectID.STOLEN_OBJECTS }
}
