/*
 * Drives how one NPC shows itself on screen and switches into actions: floating markers above its
 * head, name and activity labels, the idle state, animation clips, and the end-of-path flag.
 * Markers live under cg.urgentContainer. showExclaimation pulses an exclamation mark, while
 * showThought shows favour and task icons and hides the exclamation. OnGUI draws the labels and,
 * while chatting, a thought bubble, all from fields shared with setActionIdle and
 * setCurrentAnimation (activityText2, currentBehaviour, currentAnimation, chatNPC). setActionIdle
 * ends the current path through OnTargetReached before switching to IDLE. setCurrentAnimation can
 * call back into setActionIdle, which then calls it again with IDLE, so the recursion stops there.
 */
using UnityEngine;
using System;

public partial class NPCControl : MonoBehaviour {
	

	/// <summary>
	/// Shows the marker container and, when flash is set, pulses the exclamation by stepping
	/// through the urgentScale table and multiplying the entry by 3. urgentScalePnt advances 30
	/// entries per second of smoothed frame time. At 60 fps that is about 0.5 per frame, so the
	/// truncated index holds each entry for roughly two frames.
	/// </summary>
	private void showExclaimation (bool flash)	{
		cg.urgentContainer.SetActive (true);
		
		// Copies the NPC's rotation but zeroes its yaw, so the marker keeps the NPC's pitch and
		// roll and always has the same heading.
		Quaternion namerot = this.transform.rotation;
		Vector3 namerot2 = namerot.eulerAngles;
		namerot2.y = 0f;
		namerot.eulerAngles = namerot2;
		cg.urgentContainer.transform.rotation = namerot;
		
		if (flash)	{
			float newSize = urgentScale [(int)urgentScalePnt] * 3f;
			cg.urgent.SetActive (true);
			cg.urgent.transform.localScale = new Vector3 (newSize, newSize, newSize);
			urgentScalePnt += Time.smoothDeltaTime * 30f;
			// The wrap runs after the increment, so the next frame's truncated index is always
			// below urgentScale.Length.
			if (urgentScalePnt >=  urgentScale.Length)	{
				urgentScalePnt = 0;
			}
		}
	}
	
	/// <summary>
	/// While a speech dialog is open, the whole marker container is hidden and nothing else
	/// changes. The icons below are only ever switched on here; urgentid2 is switched off again by
	/// resetTask.
	/// </summary>
	private void showThought ()	{
		
		if (pbs.speechDialogOn) {
			cg.urgentContainer.SetActive (false);			
			return;
		}		
		
		cg.urgentContainer.SetActive (true);
		
		Quaternion urgentrot = this.transform.rotation;
		Vector3 urgentrot2 = urgentrot.eulerAngles;
		
		urgentrot2.y = 0f;
		
		urgentrot.eulerAngles = urgentrot2;
		cg.urgentContainer.transform.rotation = urgentrot;
		
		cg.urgent.SetActive (false);
		
		// The favour icon shows only while a favour was asked today and is not yet complete. Its
		// texture is looked up through pbs for this NPC.
		if (favourAskedToday && favourAskedTodayComplete==false)	{
			cg.urgentid.SetActive (true);
			cg.urgentid.GetComponent<Renderer>().material.SetTexture ("_MainTex", pbs.getNPCFavourObject(this));     
		}
		
		// A taskObject of -1 means no task, matching the value resetTask writes.
		if (taskObject >= 0)	{
			cg.urgentid2.SetActive (true);
			cg.urgentid2.GetComponent<Renderer>().material.SetTexture ("_MainTex", pbs.getNPCTaskObject(this));     
		}
	}
	
	/// <summary>
	/// Clears the task and hides its icon, so the next showThought call does not show urgentid2
	/// again.
	/// </summary>
	public void resetTask()	{
		taskObject = -1;
		cg.urgentid2.SetActive (false);
	}
	
	

	void OnGUI()
	{
		// No labels are drawn during the opening celebration or the game-start delay, or while the
		// tutorial is below action point 8. The tutorial character, the adoption woman's child and
		// any active HUD UI also suppress them.
		if (initCelebrate ||
			pbs.mayorAdoptionControl.gameStartDelay > Time.time ||
		    (pbs.mrsMottershead.tutorialOn && pbs.mrsMottershead.tutorialActionPoint<8) || 
		    characterID == characterType.MRSMOTTERSHEAD || isAdoptionWomanChild	||
		    pbs.hudcontrol.uiIsActive2()		    
		    
		    )	{
			return;
		}
		if (pbs.hudcontrol.fading != 0)	{
			return;
		}
			
		// The offsets are rebuilt on every GUI pass, so a bubble offset from an earlier frame
		// never carries over once chatting stops.
		npcLabelYAdj = 0f;
		npcLabelXAdj = 0f;
		
		
		// Labels appear only within 8 world units of the camera focus, and not while the NPC is
		// talking to the player or the mayor adoption screen is up.
		if (Vector3.Distance (cg.npcHead.transform.position, pbs.cameraFocus) < 8f
		    &&
		    currentBehaviour != behaviours.TALKTOPLAYER &&
		    pbs.mayorAdoptionControl.gameStartDelay < Time.time &&
		    !pbs.mayorAdoptionControl.mayorAdoptionScreenOn
		    
		    
		    )	{
			
			Vector3 namePos;
			// Screen points use a bottom-left origin while GUI rects use a top-left one, hence
			// every y below is Screen.height minus namePos.y.
			namePos = pbs.maincamera.WorldToScreenPoint (cg.npcHead.transform.position);		
			
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
			
			myStyle.alignment = TextAnchor.LowerLeft;
			
			Rect nameLabel = new Rect(namePos.x - 32f, Screen.height - namePos.y- 96*yoff - npcLabelYAdj, 300, 30);
			Rect nameLabelb = new Rect(namePos.x-34f, Screen.height - namePos.y-94*yoff  - npcLabelYAdj, 300, 30);
			
			
			// The bubble is drawn only while a chat or argument behaviour is actually playing its
			// talk or argument animation.
			if (currentBehaviour == behaviours.CHAT || currentBehaviour == behaviours.ARGUMENT)				{
				if (currentAnimation== npcAnimations.TALK
				    || currentAnimation== npcAnimations.ARGUMENT
				    )
				{
					
					// When this NPC stands left of its partner, the bubble and icon rects get
					// negative widths and extend leftward from namePos.x. The labels are then
					// shifted 32*xoff to the right.
					if (this.transform.position.x < chatNPC.transform.position.x)	{
						nameLabel = new Rect(namePos.x + 0f*xoff, Screen.height - namePos.y- 120*yoff - npcLabelYAdj, -128*xoff, 128*yoff);
						GUI.DrawTexture(nameLabel, thoughtBubble);
						
						nameLabel = new Rect(namePos.x-32f*xoff, Screen.height - namePos.y-88*yoff  - npcLabelYAdj, -64*xoff, 64*yoff);
						// chatAboutSubject is used directly as an index into chatIcons, so every
						// subject value needs an icon.
						GUI.DrawTexture(nameLabel, chatIcons[(int)chatAboutSubject]);
						
						myStyle.alignment = TextAnchor.LowerRight;				
						
						GUIContent labelContent = new GUIContent(activityText2);
						
						
						float size = myStyle.CalcSize(labelContent).x; 
						
						npcLabelXAdj = 32f*xoff;
					}
					else	{
						nameLabel = new Rect(namePos.x + 0f*xoff, Screen.height - namePos.y- 120*yoff - npcLabelYAdj, 128*xoff, 128*yoff);
						GUI.DrawTexture(nameLabel, thoughtBubble);
						
						nameLabel = new Rect(namePos.x+32f*xoff, Screen.height - namePos.y-88*yoff  - npcLabelYAdj, 64*xoff, 64*yoff);
						GUI.DrawTexture(nameLabel, chatIcons[(int)chatAboutSubject]);					
					}
					// Subtracting 80*yoff from every later y lifts the name and activity labels
					// above the bubble.
					npcLabelYAdj = 80*yoff;
				}
			}
			
			
			string nameOfPerson = characterName;
			// Adopted NPCs show their age in the label, capped at 16. The cap is written back into
			// cg.age itself: for example, 17.3 becomes 16.
			if (isAdopted)	{
				if (cg.age > 16)	{
					cg.age = 16.0f;
				}
				nameOfPerson = nameOfPerson + "  (Age " + cg.age+")";
			}
			
			// Each text is drawn twice. First comes a black copy 2 pixels left and 2 pixels lower,
			// then the coloured copy on top, giving a drop shadow.
			nameLabel = new Rect(namePos.x - 32f*xoff+npcLabelXAdj, Screen.height - namePos.y- 96*yoff - npcLabelYAdj, -1, 30);
			nameLabelb = new Rect(namePos.x-34f*xoff+npcLabelXAdj, Screen.height - namePos.y-94*yoff  - npcLabelYAdj, -1, 30);			
			myStyle.normal.textColor = new Color (0f,0f,0f,1f);
			GUI.Label(nameLabelb, nameOfPerson, myStyle);		
			myStyle.normal.textColor = new Color (1f,1f,1f,1f);
			GUI.Label(nameLabel, nameOfPerson, myStyle);
			
			// activities
			nameLabel = new Rect(namePos.x - 32f*xoff+npcLabelXAdj, Screen.height - namePos.y- 64f*yoff - npcLabelYAdj, -1, 30);
			// The activity line sits 32*yoff below the name and uses the same shadow offsets, with
			// pale yellow text.
			nameLabelb = new Rect((namePos.x-34f*xoff)+npcLabelXAdj, Screen.height - namePos.y-62f*yoff  - npcLabelYAdj, -1, 30);			
			myStyle.normal.textColor = new Color (0f,0f,0f,1f);
			GUI.Label(nameLabelb, activityText2, myStyle);		
			myStyle.normal.textColor = new Color (1f,1f,0.8f,1f);
			GUI.Label(nameLabel, activityText2, myStyle);
			
			
			GUI.EndGroup ();	
		}
	}

	void LateUpdate()	{
		
	}
	
	/// <summary>
	/// The activity text is only rewritten when arriving from another behaviour. A hungry NPC
	/// (hitPoints under 5, nothing eaten or force-fed today) gets a hunger line with a
	/// (6-hitPoints)*20 percent chance. For example, hitPoints 4 gives 40 percent and hitPoints 0
	/// or less always passes. If that roll fails, the old text stays.
	/// </summary>
	public void setActionIdle(float forTime)	{
		
		if (currentBehaviour!=behaviours.IDLE)	{
			if (hitPoints < 5 && forceFedToday == 0 && eatenToday == 0)	{
				int hungryLevel = (6-hitPoints)*20;
				if ((int)(UnityEngine.Random.value*100f) < hungryLevel)	{
					
					activityText2 = pbs.dialogControl.dt.thinkingHungerText[(int)(UnityEngine.Random.value*pbs.dialogControl.dt.thinkingHungerText.Length)];			
				}			
			}	
			else if (isAdopted && cg.age<18f)	{
				activityText2 = "Deciding what to do.";
			}	
			else	{		
				activityText2 = "Deciding what to do.";
			}	
		}
		// Marks the path finished first, so targetReached reports true while the NPC idles.
		OnTargetReached();
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		currentBehaviour = behaviours.IDLE;
		
		setCurrentAnimation(npcAnimations.IDLE);
		// Idle never lasts more than 5 seconds: a request for 12 seconds schedules the next
		// behaviour 5 seconds from now.
		if (forTime > 5f)	{
			forTime = 5f;
		}		
		timeToNextBehaviour = Time.time + forTime;
		
		cg.sitDown = 0;
		// Any tool is put away. The hammer may be absent on a character and is null-checked; the
		// shovel is not.
		if (cg.hammer!=null)
			cg.hammer.SetActive(false);
		cg.shovel.SetActive(false);
		
		// Dropping the chat partner matters because OnGUI reads chatNPC to place the bubble during
		// chat behaviours.
		chatNPC = null;		
	}
	
	/// <summary>
	/// Maps an animation enum to a clip. Most cases cross-fade only when the animation actually
	/// changes, so calling this every frame does not restart the fade or re-roll the speed. Most
	/// clips play at a random speed between 0.3 and 0.6.
	/// </summary>
	public void setCurrentAnimation (npcAnimations newAnimation)
	{
		switch (newAnimation)	 {	
			case npcAnimations.TAICHI:
		
				// A hungry NPC refuses this exercise and goes idle for 1 second instead, leaving
				// currentAnimation to the IDLE case.
				if (hitPoints < 5 && eatenToday == 0 && forceFedToday == 0)	{
					setActionIdle(1f);
				}		
				else 	{
					
					if (currentAnimation != npcAnimations.TAICHI)
					{
						cg.GetComponent<Animation>().CrossFade ("taichi");
						cg.GetComponent<Animation>()["taichi"].speed = 0.3f+UnityEngine.Random.value*0.3f;
					}
					currentAnimation = npcAnimations.TAICHI;
				}
				break;
			case npcAnimations.WHISTLE:

				if (currentAnimation != npcAnimations.WHISTLE)
				{
					cg.GetComponent<Animation>().CrossFade ("whistle");
					cg.GetComponent<Animation>()["whistle"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.WHISTLE;				
				break;
			case npcAnimations.SNEAKUPWITHNET:
				
				if (currentAnimation != npcAnimations.SNEAKUPWITHNET)
				{
					cg.GetComponent<Animation>().CrossFade ("sneakupwithnet");
					cg.GetComponent<Animation>()["sneakupwithnet"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.SNEAKUPWITHNET;				
				break;
			case npcAnimations.IDLEWITHNET:
				
				if (currentAnimation != npcAnimations.IDLEWITHNET)
				{
					cg.GetComponent<Animation>().CrossFade ("idlewithnet");
					cg.GetComponent<Animation>()["idlewithnet"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.IDLEWITHNET;				
				break;
			case npcAnimations.SWINGNET:
				
				if (currentAnimation != npcAnimations.SWINGNET)
				{
					cg.GetComponent<Animation>().CrossFade ("swingnet");
					cg.GetComponent<Animation>()["swingnet"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.SWINGNET;				
				break;
			
			case npcAnimations.WORKONBRIDGE:
				
				// This case has no change check, so every call re-fades the swingnet clip and
				// re-rolls its speed.
				cg.GetComponent<Animation>().CrossFade ("swingnet");
				cg.GetComponent<Animation>()["swingnet"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				currentAnimation = npcAnimations.WORKONBRIDGE;				
				break;
			
			
			
			case npcAnimations.RUNONSPOT:
				
				if (hitPoints < 5 && eatenToday == 0 && forceFedToday == 0)	{
					setActionIdle(1f);
				}		
				else 	{
				
					if (currentAnimation != npcAnimations.RUNONSPOT)
					{
						cg.GetComponent<Animation>().CrossFade ("runonspot");		
						cg.GetComponent<Animation>()["runonspot"].speed = 1.5f+UnityEngine.Random.value*0.4f;
					}
					currentAnimation = npcAnimations.RUNONSPOT;
				}
				break;
			
			case npcAnimations.WAVE:
				if (currentAnimation != npcAnimations.WAVE)
				{
					cg.GetComponent<Animation>().CrossFade ("wave");		
					cg.GetComponent<Animation>()["wave"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.WAVE;
				break;	
			case npcAnimations.KICK:
				if (currentAnimation != npcAnimations.KICK)
				{
					cg.GetComponent<Animation>().CrossFade ("kick");		
					cg.GetComponent<Animation>()["kick"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.KICK;
				break;	
			case npcAnimations.HIPS:
				if (currentAnimation != npcAnimations.HIPS)
				{
					cg.GetComponent<Animation>().CrossFade ("hips");		
					cg.GetComponent<Animation>()["hips"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.HIPS;
				break;
			case npcAnimations.JUMP:
				if (currentAnimation != npcAnimations.JUMP)
				{
					cg.GetComponent<Animation>().CrossFade ("jump");		
					cg.GetComponent<Animation>()["jump"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				currentAnimation = npcAnimations.JUMP;
				break;	
					
					
					
			case npcAnimations.ARGUMENT:
				if (currentAnimation != npcAnimations.ARGUMENT)
				{
					cg.GetComponent<Animation>().CrossFade ("argument");		
					cg.GetComponent<Animation>()["argument"].speed = 0.3f+UnityEngine.Random.value*0.3f;
				}
				
				currentAnimation = npcAnimations.ARGUMENT;
				break;
			
			case npcAnimations.TALK:
				if (currentAnimation != npcAnimations.TALK)
				{
					cg.GetComponent<Animation>().CrossFade ("talking");
					// Talking plays faster than the other gestures, at a random speed between 1
					// and 2.
					cg.GetComponent<Animation>()["talking"].speed = 1f+UnityEngine.Random.value*1f;
				}
				currentAnimation = npcAnimations.TALK;
				break;
			
				
			case npcAnimations.IDLE:
					
				if ((int)currentAnimation != (int)npcAnimations.IDLE)
				{
					cg.GetComponent<Animation>().CrossFade ("idlemove");
				}
				currentAnimation = npcAnimations.IDLE;				
				break;
			
			case npcAnimations.IDLE2:
				
				if (currentAnimation != npcAnimations.IDLE2)
				{
					cg.GetComponent<Animation>().CrossFade ("idle2");
				}
				currentAnimation = npcAnimations.IDLE2;				
				break;
			case npcAnimations.IDLE3:
				
				if (currentAnimation != npcAnimations.IDLE3)
				{
					cg.GetComponent<Animation>().CrossFade ("idle3");
				}
				currentAnimation = npcAnimations.IDLE3;				
				break;

			case npcAnimations.WALK:
				
				if (currentAnimation != npcAnimations.WALK)
				{
					// Walking rolls a movement speed between 1.5 and 2.5 only on entering the
					// animation, so it stays fixed for the whole walk.
					currentSpeed = 1.5f + UnityEngine.Random.value;
					cg.GetComponent<Animation>().CrossFade ("walk");
				}
				currentAnimation = npcAnimations.WALK;				
				break;
			
			case npcAnimations.DIG:
				
				if (currentAnimation != npcAnimations.DIG)
				{
					currentSpeed = 1.5f + UnityEngine.Random.value;
					cg.GetComponent<Animation>().CrossFade ("dig");
				}
				currentAnimation = npcAnimations.DIG;				
				break;		
			
			case npcAnimations.FILL:
				
				if (currentAnimation != npcAnimations.FILL)
				{
					currentSpeed = 1.5f + UnityEngine.Random.value;
					cg.GetComponent<Animation>().CrossFade ("fillhole");
				}
				currentAnimation = npcAnimations.FILL;				
				break;			
			
			
			case npcAnimations.PULLWEED:	

				// The work cases from here on re-fade and re-roll currentSpeed on every call,
				// because they have no change check.
				currentSpeed = 1.5f + UnityEngine.Random.value;
				cg.GetComponent<Animation>().CrossFade ("pullweed");
				
				currentAnimation = npcAnimations.PULLWEED;				
				break;	
			
			case npcAnimations.USEPICKAXE:

				currentSpeed = 1.5f + UnityEngine.Random.value;
				cg.GetComponent<Animation>().CrossFade ("usepickaxe");
				
				currentAnimation = npcAnimations.PULLWEED;				
				break;			
			
			case npcAnimations.WORKONBEACH:
				currentSpeed = 1.5f + UnityEngine.Random.value;
				cg.GetComponent<Animation>().CrossFade ("fillhole");				
				currentAnimation = npcAnimations.WORKONBEACH;				
				break;		
			
			
			case npcAnimations.RUN:
				
				if (currentAnimation != npcAnimations.RUN)
				{
					cg.GetComponent<Animation>().CrossFade ("run");
				}
				currentAnimation = npcAnimations.RUN;
				// Run speed sits between 2.5 and 3.5 and, unlike walk, is re-rolled on every call.
				currentSpeed = 2.5f + UnityEngine.Random.value;

				break;
			
			case npcAnimations.CELEBRATE1:	
				if (currentAnimation != npcAnimations.CELEBRATE1)
				{
					cg.GetComponent<Animation>().CrossFade ("Celebrate1");
				}
				currentAnimation = npcAnimations.CELEBRATE1;
				// Celebrations set currentSpeed to 0 so the NPC stays in place while the clip
				// plays.
				currentSpeed = 0f;			
				break;
			case npcAnimations.CELEBRATE2:	
				if (currentAnimation != npcAnimations.CELEBRATE2)
				{
					cg.GetComponent<Animation>().CrossFade ("Celebrate2");
				}
				currentAnimation = npcAnimations.CELEBRATE2;
				currentSpeed = 0f;			
				break;
			case npcAnimations.CELEBRATE3:	
				if (currentAnimation != npcAnimations.CELEBRATE3)
				{
					cg.GetComponent<Animation>().CrossFade ("Celebrate4");
				}
				currentAnimation = npcAnimations.CELEBRATE3;
				currentSpeed = 0f;			
				break;
			case npcAnimations.CELEBRATE4:	
				if (currentAnimation != npcAnimations.CELEBRATE4)
				{
					cg.GetComponent<Animation>().CrossFade ("Celebrate4");
				}
				currentAnimation = npcAnimations.CELEBRATE4;
				currentSpeed = 0f;			
				break;			
		}
	}
	
	
	/// <summary>
	/// Only path slot 0 is ended: its location is moved one past its length.
	/// </summary>
	public void OnTargetReached()	{	
		pathLocation[0] = pathLength[0]+1; // end of path
	}
	/// <summary>
	/// Reports the end only once the location passes the length. With a length of 10, a location of
	/// 10 still returns false and 11 returns true.
	/// </summary>
	public bool targetReached ()	{
		if ((pathLocation[0] > pathLength[0]))
		{
			return true;
		}
		return false;
	}
}
