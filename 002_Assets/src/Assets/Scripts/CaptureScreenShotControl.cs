using System.Collections;
using UnityEngine;

// The HUD camera button: the screen is read into a texture (shown by the screenshot menu) and PNG bytes (for sharing).
public class CaptureScreenShotControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public Texture screenBackdropCapture;
	public byte[] screenShot;
	public bool screenShotReady;

	private bool capturePending;

	public void initFullScreenShot() {
		screenShotReady = false;
		capturePending = true;
	}

	// Read once the frame has been rendered.
	void LateUpdate() {
		if (!capturePending) {
			return;
		}
		// Clearing the flag before starting means one request reads exactly one frame.
		capturePending = false;
		StartCoroutine(readAtEndOfFrame());
	}

	private IEnumerator readAtEndOfFrame() {
		// ReadPixels needs the end of the frame to see the fully rendered screen.
		yield return new WaitForEndOfFrame();
		Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		shot.Apply();
		screenBackdropCapture = shot;
		screenShot = shot.EncodeToPNG();
		screenShotReady = true;
		pbs.hudcontrol.activateScreenshotPanel();
	}
}
