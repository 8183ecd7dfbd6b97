using UnityEngine;

// Sharing the screenshot on Twitter. There is no Twitter service here: the share is logged and answered as posted.
public class TwitterControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;

	private int twitterResult = -1;	// -1 nothing asked, 0 posting, 1 failed, 2 posted (as FacebookControl.getFBResult)

	public void initTwitterWithScreenshot(string message) {
		if (Application.internetReachability == NetworkReachability.NotReachable || !pbs.captureScreenShot.screenShotReady) {
			twitterResult = 1;
			return;
		}
		Debug.Log("Twitter: share \"" + message + "\" with VT.png, " + pbs.captureScreenShot.screenShot.Length + " bytes (stand-in, nothing sent)");
		twitterResult = 2;
	}

	public int getTwitterResult() {
		return twitterResult;
	}
}
