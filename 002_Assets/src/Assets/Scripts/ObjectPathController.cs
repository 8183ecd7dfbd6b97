/*
 * Moves and animates the player character in a Unity scene. initPlayer clones a
 * CharacterGeneration model and sets its clip speeds. Each Update then copies this transform onto
 * the model, steps along the path held in pathBank/pathLocation/pathLength using points from
 * pbs.pfc, and picks a clip through two fields: playerAnimationTypeToPlay is the requested state
 * and playerAnimationType the one already started. On arrival, OnTargetReached starts any tool
 * action pending on pbs. saveCharacter and restoreCharacter pack the model, speed and miscData
 * counters into one PlayerPrefs string. Update does nothing until initPlayer has set cg, and it
 * needs pbs assigned.
 */
using System.Linq;
using UnityEngine;
using PreviewLabs;
using System.IO.Compression;
using System;

public class ObjectPathController : MonoBehaviour {

	public string characterName;
	/// <summary>
	/// Speed cut-off: a path velocity whose squared magnitude is at or below sleepVelocity squared
	/// (0.16 at the default) is zeroed, and the idle branch of Update treats it as standing still.
	/// </summary>
	public float sleepVelocity = 0.4F;
	public float animationSpeed = 0.2F;
	
	public CharacterGeneration cg;
	public CharacterGeneration cgMale;
    public CharacterGeneration cgFemale;

	public float cameraheight = 0.4F;

	public float camerayadjust = 4F;
	public float camerazadjust = 8.84F;

	public float zoomin = 1F;

	public bool pathControllerActive = true;

	private float currentHeadVel = .3F;

	public float height = 0.15F;

	private Vector3 planeorient = new Vector3(0, 1, 0);
	private Vector3 planePoint = new Vector3(0, 0, 1000);
	private Vector3 hitPoint = new Vector3(0, 0, 0);
	private Vector3 hitPoint2 = new Vector3(0, 0, 0);
	private Vector3 startPoint = new Vector3(0, 0, 0);

	public float characterSpeed = 1F;
	private float turningSpeed = 10f;

	private CharacterController controller;
	public float doubleclicktime;

	private float camerayposinit;

	public float speed = 1.0f;
	
	public bool canMove = true;

	/// <summary>
	/// Path buffer handed to pbs.pfc.getNextPathPoint together with the one-element pathLocation
	/// and pathLength arrays; because these are arrays, any change the path finder makes to their
	/// single element is seen here, and Update compares them to detect arrival.
	/// </summary>
	public int[] pathBank = new int[4000];
	public int[] pathLocation = new int[1];
	public int[] pathLength = new int[1];

	/// <summary>
	/// While false, Update steps along the path each frame; OnTargetReached sets it back to true.
	/// </summary>
	public bool playerTargetReached = true;

	public CharacterGeneration uiPlayer;

	public bool playerrotatingtodirection;

	public bool playershouldrun;
	public bool playerWasRunning;

	public int beginMove;

	private float wanderrange = 10F;

	private bool firstIn = true;

	private Vector3 bridgePos = new Vector3(-142, 0, 27);

	public bool testingDoubleTap;

	public float standAndWaitTime;
	public float walkTime;

	public float headRotation;
	public float headRotationGoto;

	private float timeToHeadRotation;

	public bool takePortrait = true;

	public bool dontscale;

	public bool isChild;

	/// <summary>
	/// Eight counters, each saved as two characters by saveCharacter; the static TOTAL values below
	/// lie in 0..7 and so fit these slots.
	/// </summary>
	public int[] miscData = new int[8];

	/// <summary>
	/// Order matters: Update treats every value from WALK onward, including all tool actions, as
	/// not idle through playerAnimationType &gt;= WALK, so any new idle variant must be placed
	/// before WALK.
	/// </summary>
	public enum animationType
	{
		IDLE,IDLE2,IDLE3,HIPS,WHISTLE,KICK,TAICHI,RUNONSPOT,WALK,RUN,RUNTHENSWIPE,DIG,CLIMBINTOBED,OPENCUPBOARD,SNEAKUPWITHNET,SKID,USEMACHETE,USEPICKAXE,USEAXE,USEWATERINGCAN,PULLWEED,FILLHOLE,CLIMBINTOBED2,NONE
	};
	private AnimationState swingnetanimation;
	private float swingnetframe;
	private float swingnetlastholdframetime;
	
	/// <summary>
	/// TOTALTREESCHOPPED has no initializer and is therefore 0; with the others it covers indices
	/// 0..7 of miscData.
	/// </summary>
	public static int TOTALGRASSCHOPPED = 2;
	public static int TOTALCOMMONINSECTSCAUGHT = 3;
	public static int TOTALUNCOMMONINSECTSCAUGHT = 4;
	public static int TOTALRAREINSECTSCAUGHT = 5;
	public static int TOTALMINERALSFOUND = 6;
	public static int TOTALPLANTSPECIESBRED = 7;
	public static int TOTALTREESCHOPPED;
	public static int	TOTALTREASURESFOUND = 1;
	
	public GameObject endOfPathEffect;
	public GameObject zoombutton;
	public GameObject player;
	public GameObject minimapcamera;
	public GameObject player2;
	public GameObject playershadow;
	public GameObject playerhead;
	public GameObject statusAvatar;
	public GameObject mainPlayer;
	public GameObject playerBody;
	public GameObject uiplayerBody;

	public NPCControl npcLink;
	
	
	public AnimationClip player2walk;
    public Component body;
	
	public Texture[] clothing;
	public Texture oldFace;
	public Texture youngFace;
	public Color[] oldFacePixels;
	public Color[] youngFacePixels;
	public Color[] faceBuffer;

	public GameObject faceObject;
	public GameObject uifaceObject;
	public GameObject headObject;
	public GameObject bodyObject;
	
		
	private float timeToNextIdleAnimation;
	public bool noTurn;
		
	public bool ignoreIdle;

	public bool talking;
	public bool forceStop;
	
	public bool testProcess;
		
	public PlayerBehaviourScript pbs;

	public bool noPathFound;

	public Vector3 pathTarget;

	private Vector3 targetDirection;
	private int temp;

	public Camera portraitCamera;

	/// <summary>
	/// State whose clip has already been started; Update compares it with playerAnimationTypeToPlay
	/// so each clip is started only once per change.
	/// </summary>
	public animationType playerAnimationType;
	/// <summary>
	/// Requested state; one-shot actions and idle variants set it back to IDLE when their clip
	/// stops.
	/// </summary>
	public animationType playerAnimationTypeToPlay;

	protected Vector3 lastTarget;
	private bool done;

	private bool playertappedonce;
	private bool isMoving;


	public bool thisobjectselected;
	
	public Camera maincamera;

	private GameObject maincameraobject;

	private Quaternion statusAvatarHeadRotationFix;

	private float timeToNextExpression;

	public RenderTexture ptex;
	public byte[] portraitBytes;
	private Color[] newFacePixels;

    public void Start()
	{
    }
	
	
	/// <summary>
	/// Clones the template, so the caller's object is left untouched, and looks up scene objects by
	/// name; if no object named MainCamera exists, Find returns null and the GetComponent call
	/// throws. Several clip speeds are assigned more than once here, and the last assignment wins.
	/// </summary>
	public void initPlayer(CharacterGeneration cgi)
	{
		cg = (CharacterGeneration)GameObject.Instantiate(cgi);
		cg.gameObject.SetActive(true);
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		cg.isPlayer = true;
		playerhead = cg.npcHead;
		playershadow = GameObject.Find("CharacterShadow");
		mainPlayer = GameObject.Find("Male1 Controller");
		maincameraobject = GameObject.Find("MainCamera");
		maincamera = maincameraobject.GetComponent<Camera>();
		cg.GetComponent<Animation>().Play("idlemove");
		controller = this.GetComponent<CharacterController>();
		startPoint = transform.position;
		turningSpeed = 10F;
		wanderrange = 10F;
		float personalspace = 0.07f;
		float playerspace = 0.07f;
		AnimationState theanimation = cg.GetComponent<Animation>()["walk"];
		// With personalspace 0.07 this gives 1.5 + 0.03*10 = 1.8, but Update recomputes the walk
		// and run speeds every frame.
		theanimation.speed = 1.5f + ((personalspace-0.04f)*10f);
		theanimation = cg.GetComponent<Animation>()["idle"];
		theanimation.speed = 0f;
		theanimation = cg.GetComponent<Animation>()["idlemove"];
		theanimation.speed = 1f;
		if(thisobjectselected)
		{
			theanimation = cg.GetComponent<Animation>()["skid"];
			theanimation.speed = 0.5f;
			theanimation = cg.GetComponent<Animation>()["run"];
			theanimation.speed = 1.5f;
		}
		// First idle variant may start five seconds after setup.
		timeToNextIdleAnimation = Time.time + 5f;
		if(!dontscale)
		{
			transform.localScale = new Vector3(personalspace,playerspace,personalspace);
		}
		// (0.07 - 0.02) * 100 = 5.
		speed = ((personalspace-0.02f)*100);
		standAndWaitTime = Time.time + UnityEngine.Random.value*10;
		timeToHeadRotation = Time.time + 2;

		// Overrides the 1.5 set above for a selected object, so run ends at 2 in every case, and
		// idle ends at 1.
		theanimation = cg.GetComponent<Animation>()["run"];
		theanimation.speed = 2;
		
		theanimation = cg.GetComponent<Animation>()["idle"];
		theanimation.speed = 1;

		theanimation = cg.GetComponent<Animation>()["swingnet"];
		theanimation.speed = 0.01F;
		
		theanimation = cg.GetComponent<Animation>()["sneakupwithnet"];
		theanimation.speed = 2F;
	}

	/// <summary>
	/// Reads the 256x256 block at the origin of each face texture; both must be Texture2D and
	/// readable, otherwise the cast or GetPixels throws. faceBuffer starts as a copy of the young
	/// face.
	/// </summary>
	public void initFaces()
	{
		oldFacePixels = ((Texture2D)oldFace).GetPixels(0,0,256,256);
		youngFacePixels= ((Texture2D)youngFace).GetPixels(0,0,256,256);
		faceBuffer = ((Texture2D)youngFace).GetPixels(0,0,256,256);
	}

	/// <summary>
	/// Called from Update once pathLocation passes pathLength, or through setTargetReached.
	/// </summary>
	public void OnTargetReached()
	{
		if (pbs.mrsMottershead.tutorialOn && pbs.mrsMottershead.tutorialActionPoint > 12)
		{
			// Player may have walked or ran.
			pbs.setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions.CLICKANYWHERE);
			if(playerWasRunning)
			{
				pbs.setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions.RUN);
			}
		}
		lastTarget = pathTarget;
		playerTargetReached = true;
		if(pbs.digPending)
		{
			pbs.initiateDigOrFill();
			Vector3 digDir = (pbs.digPoint)-(transform.position);
			// A turn rate of 1000 makes the Slerp factor 2000 * deltaTime, which is clamped to 1
			// at any normal frame time, so the character snaps to face the target point at once.
			RotateTowards2(digDir, 1000);
		}
		if(pbs.pickaxePending)
		{
			pbs.initiatePickaxe();
			Vector3 picDir = (pbs.pickaxePoint)-(transform.position);
			RotateTowards2(picDir, 1000);
		}
		if(pbs.axePending)
		{
			pbs.initiateAxe();
			Vector3 picDir = (pbs.pickaxePoint)-(transform.position);
			RotateTowards2(picDir, 1000);
		}
		if(pbs.machetePending)
		{
			pbs.initiateMachete();
			Vector3 picDir = (pbs.machetePoint)-(transform.position);
			RotateTowards2(picDir, 1000);
		}
		if(pbs.netPending)
		{
			pbs.initiateNet();
			Vector3 picDir = (pbs.netPoint)-(transform.position);
			RotateTowards2(picDir, 1000);
		}
		// Only the first arrival of an unselected character waits 0 seconds; every later arrival
		// waits a random 4 to 12 seconds.
		if(firstIn && !thisobjectselected)
		{
			standAndWaitTime = 0;
			firstIn = false;
		}
		else
		{
			standAndWaitTime = Time.time + UnityEngine.Random.value*8+4;
		}
	}

	public Vector3 GetFeetPosition()
	{
		return transform.position;

	}

	/// <summary>
	/// Sync, then path movement, then clip choice. The selected-object skid and distance-move
	/// branches return early, so they skip the final sync at the bottom.
	/// </summary>
	protected void Update () 
	{
		bool keepingYPos = true;

		if(cg == null)
		{
			return;
		}

		// Older models move their legs more slowly: with ageDiff 2 and characterSpeed 1, run is
		// 2*(1-0.3) = 1.4 and walk is 1.05.
		cg.GetComponent<Animation>()["run"].speed = 2f*(1f-(0.15f*cg.ageDiff))*characterSpeed;
		cg.GetComponent<Animation>()["walk"].speed = 1.5f*(1f-(0.15f*cg.ageDiff))*characterSpeed;
		
		// The model follows this object before any early return, so it stays in place even while
		// the controller is inactive.
		cg.transform.position = transform.position;
		cg.transform.rotation = transform.rotation;
		pbs.hudcontrol.playerBodyHUD.eyelids.SetActive(cg.eyelids.activeSelf);
		pbs.hudcontrol.playerBodyHUD.eyelids.layer = 13;
	
		// When inactive, no movement, expression or clip change happens.
		if(!pathControllerActive)
		{
			return;
		}
		// Every six seconds a random index, normally 0..5, is played on both the model and the HUD
		// copy, so the two faces match.
		if(Time.time > timeToNextExpression)
		{
			int expressionToPlay = (int)(UnityEngine.Random.value*6f);
			cg.initExpression((CharacterGeneration.expressions)expressionToPlay,2f);
			pbs.hudcontrol.playerBodyHUD.initExpression((CharacterGeneration.expressions)expressionToPlay,2f);
			timeToNextExpression = Time.time + 6F;
		}
		Vector3 velocity = Vector3.zero;

		if(!playerTargetReached)
		{
			// Arrival is only flagged here; the rest of this frame still computes and applies a
			// velocity.
			if(pathLocation[0] > pathLength[0])
			{
				OnTargetReached();
			}

			// Scaled by the same age and speed factor as the walk and run clips, so stride and
			// ground speed stay in step.
			Vector3 nextVelocity = CalculateVelocity(GetFeetPosition())*(1f-(0.15f*cg.ageDiff))*characterSpeed;
		
			if(canMove)
			{
				if(targetDirection != Vector3.zero)
				{
					RotateTowards(targetDirection);
					playerrotatingtodirection = true;
				}
				else
				{				
					playerrotatingtodirection = false;
				}
				// Zeroing small velocities stops jitter near a path point and lets the idle branch
				// below take over.
				if(nextVelocity.sqrMagnitude > sleepVelocity * sleepVelocity)
				{
				}
				else
				{
					nextVelocity = Vector3.zero;
				}
				// Without a CharacterController no movement happens and velocity stays zero.
				if(controller != null)
				{
					if(nextVelocity.x == 0 && nextVelocity.z == 0 && nextVelocity.y == 0)
					{
						move(nextVelocity);
						isMoving = false;
					}
					else
					{
						move(nextVelocity);
						isMoving = true;
						// When airborne, the character sinks 0.05 per frame but never below a y of
						// 0.12.
						if(!controller.isGrounded)
						{
							Vector3 temp = transform.position;
							if(temp.y > 0.12f)
							{
								temp.y -= 0.05f;
							}
							if(temp.y < 0.12f)
							{
								temp.y = 0.12f;
							}
							transform.position = temp;
						}
					}
					velocity = nextVelocity;
				}
				else
				{
					temp = 0;
				}
			}
			else
			{
				velocity = Vector3.zero;
			}
		}
		
		// Only the selected object uses skid and the distance-move clips. The skid plays until its
		// state is disabled, then IDLE is requested and pbs is told to stop the skid dust.
		if(thisobjectselected)
		{
			if(playerAnimationTypeToPlay == animationType.SKID)
			{
				if(playerAnimationType != animationType.SKID)
				{
					cg.GetComponent<Animation>().Play("skid");
				}
				playerAnimationType = animationType.SKID;
				if(!cg.GetComponent<Animation>()["skid"].enabled)
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					pbs.playershouldskid = false;
					pbs.stopSkidDust();
				}
				return;
			}
			else
			if(pbs.distanceMove)
			{
				// During a distance move, walk, run and sneak are kept as requested, and this
				// frame skips the idle logic.
				if(playerAnimationTypeToPlay == animationType.WALK)
				{
					if(playerAnimationType != animationType.WALK)
					{
						cg.GetComponent<Animation>().CrossFade("walk");
					}
					playerAnimationType = animationType.WALK;
					return;
				}
				else
				if(playerAnimationTypeToPlay == animationType.RUN)
				{
					if(playerAnimationType != animationType.RUN)
					{
						cg.GetComponent<Animation>().CrossFade("run");
					}
					playerAnimationType = animationType.RUN;
					return;
				}
				else
				if(playerAnimationTypeToPlay == animationType.SNEAKUPWITHNET)
				{
					if(playerAnimationType != animationType.SNEAKUPWITHNET)
					{
						cg.GetComponent<Animation>().CrossFade("sneakupwithnet");
					}
					playerAnimationType = animationType.SNEAKUPWITHNET;
					return;
				}
			}
		}
		// One-shot actions: each clip is started once, and when its state becomes disabled IDLE is
		// requested. Pickaxe, machete and dig do not cross-fade back here; the idle branch does
		// that on a later frame, because the state they leave is at or past WALK.
		if(playerAnimationTypeToPlay == animationType.PULLWEED)
		{
			if(playerAnimationType != animationType.PULLWEED)
			{
				cg.GetComponent<Animation>().CrossFade("pullweed");
			}
			playerAnimationType = animationType.PULLWEED;
			if(!cg.GetComponent<Animation>()["pullweed"].enabled)
			{
				cg.GetComponent<Animation>().CrossFade("idlemove");
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(playerAnimationTypeToPlay == animationType.SNEAKUPWITHNET && playerAnimationType != animationType.SNEAKUPWITHNET)
		{
			// Only taken on the first frame of sneaking; after that the velocity branches below
			// choose the clip.
			if(playerAnimationType != animationType.SNEAKUPWITHNET)
			{
				cg.GetComponent<Animation>().CrossFade("sneakupwithnet");
			}
			playerAnimationType = animationType.SNEAKUPWITHNET;
		}
		else
		if(playerAnimationTypeToPlay == animationType.FILLHOLE)
		{
			if(playerAnimationType != animationType.FILLHOLE)
			{
				cg.GetComponent<Animation>().CrossFade("fillhole");
			}
			playerAnimationType = animationType.FILLHOLE;
			if(!cg.GetComponent<Animation>()["fillhole"].enabled)
			{
				cg.GetComponent<Animation>().CrossFade("idlemove");
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(playerAnimationTypeToPlay == animationType.USEWATERINGCAN)
		{
			if(playerAnimationType != animationType.USEWATERINGCAN)
			{
				cg.GetComponent<Animation>().CrossFade("usewateringcan");
			}
			playerAnimationType = animationType.USEWATERINGCAN;
			if(!cg.GetComponent<Animation>()["usewateringcan"].enabled)
			{
				cg.GetComponent<Animation>().CrossFade("idlemove");
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(playerAnimationTypeToPlay == animationType.USEAXE)
		{
			if(playerAnimationType != animationType.USEAXE)
			{
				cg.GetComponent<Animation>().CrossFade("useaxe");
			}
			playerAnimationType = animationType.USEAXE;
			AnimationState state = cg.GetComponent<Animation>()["useaxe"];
			int maxFrames = (int)(state.length * state.clip.frameRate);
			int currentFrame = (int)(state.time * state.clip.frameRate);
			if(!cg.GetComponent<Animation>()["useaxe"].enabled)
			{
				cg.GetComponent<Animation>().CrossFade("idlemove");
				playerAnimationTypeToPlay = animationType.IDLE;
				pbs.usingAxe = false;
			}
			
		}
		else
		if(playerAnimationTypeToPlay == animationType.USEPICKAXE)
		{
			if(playerAnimationType != animationType.USEPICKAXE)
			{
				cg.GetComponent<Animation>().CrossFade("usepickaxe");
			}
			playerAnimationType = animationType.USEPICKAXE;
			// Example: when the pickaxe clip ends, IDLE is requested. On the next still frame
			// USEPICKAXE >= WALK resets the idle timer, and the switch below then cross-fades to
			// idlemove.
			if(!cg.GetComponent<Animation>()["usepickaxe"].enabled)
			{
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(playerAnimationTypeToPlay == animationType.USEMACHETE)
		{
			if(playerAnimationType != animationType.USEMACHETE)
			{
				cg.GetComponent<Animation>().Play("usemachete");
			}
			playerAnimationType = animationType.USEMACHETE;
			if(!cg.GetComponent<Animation>()["usemachete"].enabled)
			{
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
	if(playerAnimationTypeToPlay == animationType.DIG)
		{
			if(playerAnimationType != animationType.DIG)
			{
				cg.GetComponent<Animation>().Play("dig");
			}
			playerAnimationType = animationType.DIG;
			if(!cg.GetComponent<Animation>()["dig"].enabled)
			{
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(playerAnimationTypeToPlay == animationType.CLIMBINTOBED)
		{
			// Both bed states pin y to height every frame and have no exit here; they last until
			// other code changes playerAnimationTypeToPlay.
			Vector3 pos = transform.position;
			pos.y = height;
			transform.position = pos;
			if(playerAnimationType != animationType.CLIMBINTOBED)
			{
				cg.GetComponent<Animation>().Play("bed");
			}
			playerAnimationType = animationType.CLIMBINTOBED;
		}
		else
		if(playerAnimationTypeToPlay == animationType.CLIMBINTOBED2)
		{
			Vector3 pos = transform.position;
			pos.y = height;
			transform.position = pos;
			if(playerAnimationType != animationType.CLIMBINTOBED2)
			{
				cg.GetComponent<Animation>().Play("bed2");
			}
			playerAnimationType = animationType.CLIMBINTOBED2;
		}
		else
		if(playerAnimationTypeToPlay == animationType.OPENCUPBOARD)
		{
			if(playerAnimationType != animationType.OPENCUPBOARD)
			{
				cg.GetComponent<Animation>().Play("opencupboard");
			}
			playerAnimationType = animationType.OPENCUPBOARD;
		}
		else
		if(playerAnimationTypeToPlay == animationType.RUNTHENSWIPE)
		{
			if(playerAnimationType != animationType.RUNTHENSWIPE)
			{
				// initPlayer left swingnet almost frozen at 0.01, so the speed is raised to 1
				// before the clip plays.
				swingnetanimation = cg.GetComponent<Animation>()["swingnet"];
				swingnetanimation.speed = 1;
				cg.GetComponent<Animation>().Play("swingnet");
				swingnetframe = 0;
			}
			playerAnimationType = animationType.RUNTHENSWIPE;
			if(!cg.GetComponent<Animation>()["swingnet"].enabled)
			{
				playerAnimationTypeToPlay = animationType.IDLE;
			}
		}
		else
		if(velocity.sqrMagnitude <= sleepVelocity*sleepVelocity && !ignoreIdle)
		{
			
			// Coming from walk, run or any action, IDLE is requested and idle variants are held
			// off for 3 to 13 seconds.
			if(playerAnimationType >= animationType.WALK)
			{
				playerAnimationTypeToPlay = animationType.IDLE;
				timeToNextIdleAnimation = Time.time + 3f + UnityEngine.Random.value * 10;
			}
			
			// When the timer fires, a running variant returns to IDLE. Otherwise a new variant is
			// picked, but only for the selected, empty-handed, standing character outside the
			// opening zoom.
			if(Time.time >= timeToNextIdleAnimation)
			{
				
				timeToNextIdleAnimation = Time.time + 3f + UnityEngine.Random.value * 7;
				if(playerAnimationType == animationType.IDLE2 || playerAnimationType == animationType.IDLE3 || playerAnimationType == animationType.HIPS || playerAnimationType == animationType.KICK || playerAnimationType == animationType.WHISTLE || playerAnimationType == animationType.RUNONSPOT || playerAnimationType == animationType.TAICHI)
				{
					playerAnimationTypeToPlay =  animationType.IDLE;
				}
				else if(thisobjectselected && !pbs.playerHasNet && !pbs.playerHasShovel && !pbs.playerHasMachete && cg.sitDown == 0 && !pbs.gameStartZoom)
				{
					// Seven cases: 1 and 4 both give HIPS, so hips is twice as likely as the
					// others, and TAICHI is never picked here. Any other value, including 7, falls
					// to IDLE3.
					int ptt = (int)(UnityEngine.Random.value*7);
					Debug.Log("Animation to play = " + ptt);
					if(ptt == 0)
					{
						playerAnimationTypeToPlay =  animationType.IDLE2;
					}
					else if(ptt == 1)
					{
						playerAnimationTypeToPlay =  animationType.HIPS;
					}
					else if(ptt == 2)
					{
						playerAnimationTypeToPlay =  animationType.KICK;
						timeToNextIdleAnimation = Time.time+5f;
					}
					else if(ptt == 3)
					{
						playerAnimationTypeToPlay = animationType.WHISTLE;
					}
					else if(ptt == 4)
					{
						playerAnimationTypeToPlay = animationType.HIPS;
					}
					else if(ptt == 5)
					{
						playerAnimationTypeToPlay = animationType.RUNONSPOT;
						timeToNextIdleAnimation = Time.time + 5f;
					}
					else
					{
						playerAnimationTypeToPlay =  animationType.IDLE3;
					}
				}
				
			}
			// Starts the clip for a changed state. States not listed in the switch only update the
			// field.
			if(playerAnimationType != playerAnimationTypeToPlay)
			{
				playerAnimationType = playerAnimationTypeToPlay;
				
				
				switch(playerAnimationType)
				{
				case animationType.IDLE:
					Debug.Log("Play idlemove anim");
					if(thisobjectselected && pbs.playerHasNet)
					{
						cg.GetComponent<Animation>().CrossFade("idlewithnet");
					}
					else
					{
						cg.GetComponent<Animation>().CrossFade("idlemove");
					}
					playershouldrun = false;
					break;
				case animationType.IDLE2:
					cg.GetComponent<Animation>().CrossFade("idle2");
					playershouldrun = false;
					break;
				case animationType.HIPS:
					cg.GetComponent<Animation>().CrossFade("idlehips");
					playershouldrun = false;
					break;
				case animationType.WHISTLE:
					cg.GetComponent<Animation>().CrossFade("whistle");
					playershouldrun = false;
					break;
				case animationType.KICK:
					cg.GetComponent<Animation>().CrossFade("kick");
					playershouldrun = false;
					break;
				case animationType.TAICHI:
					cg.GetComponent<Animation>().CrossFade("taichionce");
					playershouldrun = false;
					break;
				case animationType.RUNONSPOT:
					cg.GetComponent<Animation>().CrossFade("runonspotonce");
					playershouldrun = false;
					break;
				case animationType.IDLE3:
					cg.GetComponent<Animation>().CrossFade("idle3");
					playershouldrun = false;
					break;
				}
			}
			// Each idle variant returns to IDLE once its clip stops playing.
			if(playerAnimationType == animationType.IDLE2)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("idle2"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
				}
			}
			if(playerAnimationType == animationType.IDLE3)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("idle3"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
			if(playerAnimationType == animationType.HIPS)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("idlehips"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
			if(playerAnimationType == animationType.KICK)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("kick"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
			if(playerAnimationType == animationType.WHISTLE)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("whistle"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
			if(playerAnimationType == animationType.RUNONSPOT)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("runonspotonce"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
			if(playerAnimationType == animationType.TAICHI)
			{
				
				if(!cg.GetComponent<Animation>().IsPlaying("taichionce"))
				{
					playerAnimationTypeToPlay = animationType.IDLE;
					
				}
			}
		}
		else if (playershouldrun)
		{
			// The whoosh sound plays only on entry into RUN, not on every frame of running.
			if(playerAnimationType != animationType.RUN)
			{
				cg.GetComponent<Animation>().CrossFade("run");
				playerAnimationType = animationType.RUN;
				playerAnimationTypeToPlay = animationType.RUN;
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_RUN_WHOOSH);
			}
			ignoreIdle = false;
		}
		else
		{
			// With a net the sneak clip plays, but the state is still recorded as WALK, so
			// re-entry checks use WALK.
			if(playerAnimationType != animationType.WALK)
			{
				if(thisobjectselected && pbs.playerHasNet)
				{
					cg.GetComponent<Animation>().CrossFade("sneakupwithnet");
				}
				else 
				{
					Debug.Log("Play walk");
					cg.GetComponent<Animation>().CrossFade("walk");
				}
			}
			playerAnimationType = animationType.WALK;
			playerAnimationTypeToPlay = animationType.WALK;
		}
		
		// Final sync after this frame's movement.
		cg.transform.position = transform.position;
		cg.transform.rotation = transform.rotation;
		cg.isHUD = false;
		
	}

	void LateUpdate()
	{
		
	}
	
	/// <summary>
	/// Gives a base speed of 2.5 * 1.5 = 3.75 units per second, or 7.5 * 1.5 = 11.25 when running,
	/// before Update applies its scale. Returns zero when no path was found.
	/// </summary>
	Vector3 CalculateVelocity(Vector3 currentPos)
	{
		float speed = 2.5F;
		
		
		if(noPathFound)
		{
			return Vector3.zero;
		}
		
	
		if(playerAnimationType == animationType.RUN)
		{
			speed = 7.5F;
		}
		

		// Called twice, and a third time when running; only the last point returned is used.
		Vector3  thisPoint = pbs.pfc.getNextPathPoint(pathBank,pathLocation, pathLength, transform.position);
		thisPoint = pbs.pfc.getNextPathPoint(pathBank,pathLocation, pathLength, transform.position);
			if(playerAnimationType == animationType.RUN)
			{
				thisPoint = pbs.pfc.getNextPathPoint(pathBank,pathLocation, pathLength, transform.position);
			}

		targetDirection = thisPoint-currentPos;
		// targetDirection keeps the raw offset for turning. The velocity uses the normalized
		// direction, which Vector3.Normalize makes zero when the point equals the current
		// position.
		Vector3 dir = Vector3.Normalize(thisPoint-currentPos);
		return dir*speed*1.5F;
	}
	
	void OnGUI()
	{
		
	}
	
	/// <summary>
	/// Applies one frame of velocity and chooses how to move: a sine height profile inside a fixed
	/// x/z box, CharacterController.Move during a distance move, and a plain translation elsewhere.
	/// </summary>
	public void move(Vector3 dir)
	{
		float deltaTime = Time.deltaTime;
		// The clamp limits a slow frame to 0.1 seconds of travel, so at 11.25 units per second a
		// step is at most 1.125.
		if(deltaTime > 0.1f)
		{
			deltaTime = 0.1f;
		}
		Vector3 moveAmt = dir * deltaTime;
		
		bool isSwing = false;
		// Box is x from -147 to -137 and z from 15 to 41, bounds inclusive.
		if(transform.position.x >= -147)
		{
			if(transform.position.x <= -137)
			{
				if(transform.position.z >= 15)
				{
					if(transform.position.z <= 41)
					{
						isSwing = true;
					}
				}
			}
		}
		
		if(isSwing || pbs.distanceMove)
		{
			if(!pbs.distanceMove)
			{
				Vector3 tmp = transform.position;
				tmp += moveAmt;
			
				// Height comes from the z before the step: (z - 15) * 7 degrees, so y is 0 at z
				// 15, peaks at 2 near z 27.86, and returns to 0 near z 40.71.
				float multiplier = transform.position.z - 15;
				multiplier *= 7;
				tmp.y = Mathf.Sin(multiplier*Mathf.Deg2Rad)*2;
				transform.position = tmp;
			}
			else
			{
				controller.Move(moveAmt);
			}
		}
		else
		{
			// Outside the box and without a distance move, the position is set directly and
			// collisions are ignored.
			Vector3 tmp = transform.position;
			tmp += moveAmt;
			transform.position = tmp;
		}
	}

	/// <summary>
	/// With a zero direction Update stops turning and clears playerrotatingtodirection until
	/// CalculateVelocity sets a new direction.
	/// </summary>
	public void ResetTargetDir()
	{
		targetDirection = Vector3.zero;
	}
	
	public void setTargetReached()
	{
		OnTargetReached();
	}
	
	/// <summary>
	/// Turns using a Slerp factor of turnspeed * deltaTime * 2, clamped to 1, and keeps only yaw so
	/// the character stays upright.
	/// </summary>
	public virtual void RotateTowards2 (Vector3 dir, float turnspeed) 
	{
		Quaternion from = transform.rotation;
		Quaternion to = Quaternion.LookRotation(dir);
		
		from = Quaternion.Slerp (from, to, turnspeed * Time.deltaTime*2);
		
		Vector3 euler = from.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		from = Quaternion.Euler(euler);
		
		transform.rotation = from;
	}
	
	/// <summary>
	/// Eases toward dir by 10 * deltaTime of the remaining angle each frame (about 0.17 at 60 fps)
	/// and keeps only yaw. Nothing happens for a zero direction or while noTurn is set.
	/// </summary>
	public virtual void RotateTowards (Vector3 dir) 
	{
		if (dir == Vector3.zero) return;
		if(noTurn) return;

		Quaternion from = transform.rotation;
		Quaternion to = Quaternion.LookRotation(dir);
		
		from = Quaternion.Slerp (from, to, turningSpeed * Time.deltaTime);

		Vector3 euler = from.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		from = Quaternion.Euler(euler);
			   
		transform.rotation = from;

	}
	
	/// <summary>
	/// A non-negative val is stored as given, and any negative val adds one instead. type must be
	/// 0..7, otherwise the array index throws.
	/// </summary>
	public void setMiscData(int type, int val)
	{
		
		if(val >= 0)
		{
			miscData[type] = val;
		}
		else
		{
			miscData[type]++;
		}
		
	}
	
	/// <summary>
	/// The layout is the model data from saveCG, then one speed character, then two characters per
	/// counter, then zero characters; the whole 1024-character buffer becomes the string.
	/// </summary>
	public void saveCharacter()
	{
		
		if(cg == null)
		{
			return;
		}

		char[] ch = new char[1024];
		int charCount=0;

		charCount = cg.saveCG(ch,charCount);

		// Speed is stored in hundredths plus 1, so 1.0 is stored as 101.
		ch[charCount] = (char)(characterSpeed*100 + 1);
		charCount++;
		
		// A counter is stored as its low byte plus 1, then its high part plus 1. For example, 300
		// is stored as 45 and 2. A value up to 255 is stored as value plus 1, followed by 1.
		for (int i = 0; i < miscData.Length; i++)
		{
			if(miscData[i] > 255)
			{
				ch[charCount] = (char)((miscData[i] & 255) + 1);
				if(ch[charCount] == 0)
				{
					ch[charCount] = (char)1;
				}
				ch[charCount+1] = (char)((miscData[i] >> 8) + 1);
			}
			else
			{
				ch[charCount] = (char)(miscData[i] + 1);
				ch[charCount+1] = (char)1;
			}
			charCount+=2;
		}
		ch[charCount+1] = (char)0;
		ch[charCount+2] = (char)0;
		string saveString = new string(ch);
		PreviewLabs.PlayerPrefs.SetString ("Player", saveString);
	}
	
	/// <summary>
	/// Loads into the cg parameter, which hides the field of the same name, so this.cg is not
	/// changed. Returns false only when cg is null.
	/// </summary>
	public bool restoreCharacter(CharacterGeneration cg)
	{
		
		
		
		int charCount = 0;
		
		if(cg == null)
		{
			return false;
		}
		
		char[] buffer=new char[1024];
		string loadString = PreviewLabs.PlayerPrefs.GetString("Player");
		// With no saved string, default body features are applied and characterSpeed keeps its
		// current value.
		if(loadString.Length != 0)
		{
			buffer = loadString.ToCharArray();
	
			charCount = cg.loadCG(buffer,charCount);
			
			// Reverses the save step: 101 gives (101 - 1) / 100 = 1.0.
			characterSpeed = ((int)buffer[charCount] - 1F) / 100F;
			charCount++;
			
			for (int i = 0; i < miscData.Length; i++)
			{

				// Example: 45 and 2 give 44 + (1 << 8) = 300. A second character of 1 adds
				// nothing, which matches how values up to 255 are saved.
				miscData[i] = (int)buffer[charCount] - 1;
				if(buffer[charCount+1] > 1)
				{
					miscData[i] += (((int)buffer[charCount+1] - 1) << 8);
				}
				charCount+=2;
				
			}
		}
		else
		{
			cg.setNPCBodyFeatures(false);
		}
		
		// Walk and run speeds set here last only until the next Update, which applies the age
		// factor again.
		pbs.characterSpeed = characterSpeed;
		
		AnimationState theanimation = cg.GetComponent<Animation>()["walk"];
		theanimation.speed = 1.5f * characterSpeed;
			theanimation = cg.GetComponent<Animation>()["run"];
			theanimation.speed = 2f * characterSpeed;
		theanimation = cg.GetComponent<Animation>()["sneakupwithnet"];
		theanimation.speed = 2f * characterSpeed;
		
		return true;
	}
	
	/// <summary>
	/// Marks the nodes inside a box centred on pos with size s. A set call writes 0, otherwise the
	/// height argument (default 1), which hides the field of the same name.
	/// </summary>
	public void updateAllGraphs(Vector3 pos, Vector3 s, bool set, int height = 1)
	{
		
		int nodeValue = height;
		if(set)
		{
			nodeValue = 0;
		}
		Bounds b = new Bounds(pos,s);
		pbs.pfc.updateNodes(b, nodeValue);
	}
	
	/// <summary>
	/// Same as updateAllGraphs but always uses 1 when set is false, and returns the array produced
	/// by updateNodesSave.
	/// </summary>
	public int[] updateAllGraphsSave(Vector3 pos, Vector3 s, bool set)
	{
		int nodeValue = 1;
		if(set)
		{
			nodeValue = 0;
		}
		Bounds b = new Bounds(pos,s);
		int[] theData = pbs.pfc.updateNodesSave(b, nodeValue);
		return theData;
	}
	
	/// <summary>
	/// Forwards to the path finder on pbs.
	/// </summary>
	public bool getWalkable(Vector3 pos)
	{
		return pbs.pfc.getWalkable(pos);
	}
	
	public bool getFreeArea(Bounds b)
	{
		return pbs.pfc.getFreeArea(b);
	}
	
	/// <summary>
	/// Returns null; the path is held only in pathBank.
	/// </summary>
	public Vector3[] getPathPoints()
	{
		return null;
	}
	
}
