/*
 * Controls the clothes store seller. Once the HUD exists, Update turns the seller toward the
 * player every frame. doClothesStoreInteraction opens a conversation when the seller is tapped, or
 * on the first visit. The talk phase is loaded from saved prefs in Start and saved again after
 * each increment, so the phase passed to initTalkToPlayer carries over between sessions.
 */
using UnityEngine;

public class ClothesStoreInteractionControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public NPCControl storeSeller;

	//Box stuff

	public int storeSellerTalkPhase = 0;

	private float xoff;
	private float yoff;

	private float xgap = 112;

	private bool mousedown = false;
	private Vector3 touchStart;
	private Vector3 touchContinue;
	private Vector3 ptouchContinue;
	private Vector3 touchDiff;
	private bool dragging = false;
	private float dragAmountX = 0;
	private float momentumX = 0;
	private float totalXScroll = 0;
	private float ptotalXScroll = 0;
	private int closestBox;

	void Start ()
	{
		// Scale factors against a 1024x600 reference; on a 2048-pixel-wide screen xoff is 2 and
		// xgap becomes 224.
		xoff = Screen.width / 1024f;
		yoff = Screen.height / 600f;
		xgap = xgap * xoff;

		storeSellerTalkPhase = PreviewLabs.PlayerPrefs.GetInt("clothesTalk");
	}

	void Update ()
	{
		if (pbs.hudcontrol == null)
			return;

		storeSeller.RotateTowards(pbs.player.transform.position-storeSeller.transform.position, 5f);
	}

	public bool doClothesStoreInteraction() {
		if (pbs.speechDialogOn || pbs.hudcontrol.uiIsActive2())
			return false;

		// && binds tighter than ||, so a mouse-up tap within 6 units of the seller starts the
		// talk, while phase 0 starts it with no tap at all.
		if (pbs.testTapOnObject(storeSeller.transform.position, 6f) != -1 && Input.GetMouseButtonUp(0)
		    || storeSellerTalkPhase == 0) {
			storeSeller.initTalkToPlayer(storeSellerTalkPhase);
			Vector3 offset = storeSeller.gameObject.transform.position;
			offset.x -= 4;
			offset.z -= 2;
			pbs.interiorSpeechTarget = offset;
			pbs.npcTarget = storeSeller.gameObject;
			storeSeller.characterName = "Victor Hargreaves";

			Debug.Log("Init Talk To Clothes Store Holder");
			storeSellerTalkPhase++;
			PreviewLabs.PlayerPrefs.SetInt("clothesTalk", storeSellerTalkPhase);

			pbs.playMaleOrFemaleHmmm(storeSeller.cg, 4);
			pbs.dialogSpeechControl.testDialogNeeded(20f);
			return true;
		}

		return false;
	}

	public void initStoreHolders() {
		storeSeller.cg.GetComponent<Animation>().CrossFade("idlemove");
	}

	public bool testTapOnStoreHolders() {
		return false;
	}
}
