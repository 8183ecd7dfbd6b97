using UnityEngine;

/// <summary>
/// Plays every sound effect and the music. Each fx value is used directly as an index into soundfx,
/// so the array needs a slot for every value up to SFX_GARBAGE (105).
/// </summary>
public class SoundFXController : MonoBehaviour {

	public PlayerBehaviourScript pbs;

	/// <summary>
	/// These values are array indices, not just labels. Inserting or renumbering an entry moves
	/// every later sound. setInteriorSound and setExteriorSound also mute the raw range 25 to 40,
	/// which is SFX_CREEK_SOUTH through SFX_THUNDER.
	/// </summary>
	public enum fx
	{
	SFX_FOOTSTEP_HARD1=0, //Walking, running
	SFX_FOOTSTEP_HARD2=1, //Walking, running
	SFX_FOOTSTEP_HARD3=2, //Walking, running
	SFX_FOOTSTEP_HARD4=3, //Walking, running
	SFX_FOOTSTEP_HARD5=4, //Walking, running
	SFX_FOOTSTEP_SOFT1=5, //Walking, running
	SFX_FOOTSTEP_SOFT2=6, //Walking, running
	SFX_FOOTSTEP_SOFT3=7, //Walking, running
	SFX_FOOTSTEP_SOFT4=8, //Walking, running
	SFX_FOOTSTEP_SOFT5=9, //Walking, running
	SFX_MACHETE_CUT=10,
	SFX_MACHETE_MISS=11, //Machete break if possible
	SFX_MACHETE_EQUIP=12, //Equip sound
	SFX_MENU_SLIDE_IN=13, //Open menu, open inventory, open furniture list, open note
	SFX_MENU_SLIDE_OUT=14, //Close menu, close inventory, close furniture list, close note
	SFX_NET_EQUIP=15, //Equip sound
	SFX_NET_SWING=16, //One swing of net
	SFX_PICK_FLOWER=17, //Flower picking
	SFX_PLACE_FURNITURE=18, //Furniture placement
	SFX_SHOVEL_DIG=19, //Shovel digning sound
	SFX_SHOVEL_EQUIP=20, //Shovel equip
	SFX_CHAT_BUBBLE_APPEAR=21, //When a chat bubble appears in the top left of the screen
	SFX_CHAT_BUBBLE_DISAPPEAR=22, //When a chat bubble disappears
	SFX_UI_OBTAIN_ITEM=23, //Receive an item from a character of prize
	SFX_BUG_CAPTURE=24, //Catching any bug, but extra good for rock hopper
	SFX_CREEK_SOUTH=25, //Insects loop south River Downs
	SFX_BEE=26, //Bee sounds, applies anywhere there's a bee. Not loopable
	SFX_CREEK3=27, //Insects loop South Town / Mayor house
	SFX_CREEK_NORTH=28,
	SFX_GARDEN1=29, //Night loop,Insects loop North River Downs / NPC River house
	SFX_GARDEN2=30, //Insects loop, North Town / Mayor house
	SFX_GARDEN3=31, //Insects loop, East Town
	SFX_GARDEN4=32,
	SFX_WATERFALL1=33,
	SFX_WATERFALL2=34,
	SFX_WATERFALL3=35,
	SFX_WATERFALL4=36,
	SFX_WATERFALL5=37,
	SFX_WATERFALL6=38,
	SFX_RAINFALL=39, //Rain loop
	SFX_THUNDER=40,
	SFX_UI_SELECT=41, //Button select sound
	SFX_UI_DESELECT=42, //Old text bubble selection confirm
	SFX_PICKAXE_IMPACT=43,
	SFX_PICAXE_BREAK=44,
	SFX_UI_SWAP=45, //Any time an item is swapped in the inventory
	SFX_SHOVEL_FILL_EARTH=46, //Back spin scoop shovel
	SFX_SHOVEL_PAT_EARTH=47, //The tap at the end of digging
	SFX_CHIMES=48, //Clock tower chiming you into the house
	SFX_DOOR_CLOSING=49, //Door shutting after you
	SFX_DOOR_OPENING=50, //Door sound
	SFX_PICKUP=51, //Pick up down
	SFX_WATERDRIP1=52, //Bathroom drip
	SFX_WATERDRIP2=53, //Bathroom drip
	SFX_WATERDRIP3=54, //Bathroom drip
	SFX_MENU_TICK=55, //Menu tick routes to the double beeper, can be used for any selections, change etc.
	SFX_CASH=56, //Sale of bugs or sale of car
	SFX_CROWD_CELEBRATION=57, //Loop when reading a newspaper
	SFX_HARP=58, //End of game walk into garden, also if the player makes good music
	SFX_NIGHTTIME=59, //Loop night time ambience in garden
	SFX_CONSTRUCTION=60, //House being built
	SFX_FIREWORK=61,
	SFX_RIVER=62, //Mayor House, North River Downs - no stream south river downs
	SFX_HIGH_CLOUDS=63, //Plane Sky loop loops up high
	SFX_MALE1_HMMM=64, //Audio when selecting NPCs, a singular 'hmmm'. 3 to 5 choices of a few seconds each.
	SFX_MALE2_HMMM=65,
	SFX_MALE3_HMMM=66,
	SFX_MALE4_HMMM=67,
	SFX_MALE5_HMMM=68,
	SFX_FEMALE1_HMMM=69,
	SFX_FEMALE2_HMMM=70,
	SFX_FEMALE3_HMMM=71,
	SFX_FEMALE4_HMMM=72,
	SFX_FEMALE5_HMMM=73,
	SFX_LAKE=74,
	SFX_BOTANICAL_GARDEN=75,
	SFX_GARDEN_5=76,
	SFX_AXE_HIT=77,
	SFX_TREE_FALL=78,
	SFX_COIN_COLLECT=79,
	SFX_HOUSE_COMPLETE=80,
	SFX_WEED_PULL=81,
	SFX_FLY=82,
	SFX_BUTTERFLY=83,
	SFX_SPIDER=84,
	SFX_SWAP_CLOTHES=85, //Swish Swish, juice for the switches between gender swap tabs.
	SFX_TUTORIAL_NEW_ITEM=86, //When the new item appears it plays the spinning gift pop.
	SFX_TOOL_BREAK=87, //Used for mainly machete, net breaks, etc.
	SFX_BREAK_ROCK=88,
	SFX_CAPITAL_PROJECT_WORK=89,
	SFX_POPPER=90,
	SFX_CAMERA_SHUTTER=91,
	SFX_MALE_VOICE = 92,
	SFX_FEMALE_VOICE = 93,
	SFX_MALE_CHILD_VOICE = 94,
	SFX_FEMALE_CHILD_VOICE = 95,
	SFX_INSECT_SWARM = 96,
	SFX_QUARTER_CHIME = 97,
	SFX_HOUR_CHIME = 98,
	SFX_RUN_WHOOSH = 99,
    SFX_HANDOVER = 100,
    SFX_EATING = 101,
    SFX_BEAUTY_UP = 102,
    SFX_BEAUTY_DOWN = 103, //negative beauty up
    SFX_BEACH = 104, //sea at the beach near mayor house
    SFX_GARBAGE = 105,	
	}


	public AudioSource[] soundfx;
	public AudioSource music;
	public AudioSource menumusic;
	private float fadeVal;
	private bool fadeMusicOff=false;
	private bool fadeMusicOn=false;
	/// <summary>
	/// Track numbers: 0 is menu, 1 to 4 are day gameplay, 5 to 7 are night gameplay, and 10 is the
	/// looping menu fade tune. A negative value fades the music out and leaves it silent.
	/// </summary>
	private int nextMusic;
	private int pnextMusic = -1;
	public int currentMusic = -1;
	private bool menuMusicOn = false;
	public float maxMusicVolume=0.5f;
	public float maxSoundVolume=0.5f;
	public bool waitForMusicToStart=false;
	private AudioClip musicClip;


	// Use this for initialization
	void Start () {
	}
	

	void Update()
	{

		// Runs every frame, and each call moves the volume by one 0.01 step, so fading from 0.5 to
		// silence takes 50 frames.
		playMusic(nextMusic);

		// Only tune 10 loops, so every other track eventually stops and lands here. Tune 10 is
		// excluded so it is never advanced.
		if(!music.isPlaying && !waitForMusicToStart && nextMusic != 10) //start next tune Mayor office fades it to 10
		{
			if(nextMusic == 0)
			{
				music.Play();
			}
			else
			{
				// Advances within the current phase: 4 wraps to 1 and 7 wraps to 5, so day and
				// night tunes never mix.
				nextMusic++;
				if(nextMusic == 5)
				{
					nextMusic = 1;
				}
				if(nextMusic == 8)
				{
					nextMusic = 5;
				}
				Debug.Log ("Play next tune "+nextMusic);
				// Blocks further advancing while playMusic fades out and loads the new clip. The
				// source is not playing during that time, so without this it would be stepped
				// again every frame.
				waitForMusicToStart = true;
			}
		}

		// If the tune range does not match day or night, pick a random tune for the right phase
		// and reset the ambient loops. After the switch the range matches, so this fires once per
		// change.
		if(nextMusic != 0 && nextMusic != 10)
		{
			if(nextMusic < 5 && !pbs.isDay()) //if it's night but daytime music is playing, start night music
			{
				setMusicToPlay(1);
				playSunnySounds();
			}
			if(nextMusic >= 5 && pbs.isDay())
			{
				setMusicToPlay(1);
				playSunnySounds();
			}
		}

		if(music.isPlaying)
		{
			waitForMusicToStart=false;
		}


		if(pbs.ready)
		{
			updateEnvironmentalSounds();
		}

		updateMenuMusic();

	}

	public void muteAllSoundFX(bool set)
	{
		for(int i=0;i<soundfx.Length;i++)
		{
			if(soundfx[i] != null) soundfx[i].mute = set;
		}
	}

	public void setInteriorSound()
	{
		// Muted rather than stopped, so the loops keep running and are heard again as soon as
		// setExteriorSound unmutes them.
		for(int i=25;i<41;i++)
		{
			soundfx[i].mute = true;
		}
		soundfx[(int)fx.SFX_CHIMES].mute = true;
		soundfx[(int)fx.SFX_NIGHTTIME].mute = true;
	}

	public void setExteriorSound()
	{
		for(int i=25;i<41;i++)
		{
			soundfx[i].mute = false;
		}
		soundfx[(int)fx.SFX_CHIMES].mute = false;
		soundfx[(int)fx.SFX_NIGHTTIME].mute = false;
	}

	public void playRainSounds()
	{
		soundfx[(int)fx.SFX_NIGHTTIME].Stop();
		soundfx[(int)fx.SFX_GARDEN1].Stop();
		soundfx[(int)fx.SFX_GARDEN2].Stop();
		soundfx[(int)fx.SFX_GARDEN3].Stop();
		soundfx[(int)fx.SFX_GARDEN4].Stop();
		soundfx[(int)fx.SFX_RAINFALL].Play();
	}

	/// <summary>
	/// Caps at maxSoundVolume but does not scale by it, unlike playSoundFX(fx, vol). With max 0.5,
	/// v 0.8 gives 0.5 and v 0.2 stays 0.2.
	/// </summary>
	public void setRainfallVolume(float v)
	{
		if(v > maxSoundVolume)
		{
			v = maxSoundVolume;
		}
		soundfx[(int)fx.SFX_RAINFALL].volume = v;
	}

	public void playSunnySounds()
	{
		soundfx[(int)fx.SFX_RAINFALL].Stop();
		if(pbs.isNight())
		{
			soundfx[(int)fx.SFX_GARDEN1].Stop();
			soundfx[(int)fx.SFX_GARDEN2].Stop();
			soundfx[(int)fx.SFX_GARDEN3].Stop();
			soundfx[(int)fx.SFX_NIGHTTIME].Play();
		}
		else
		{
			soundfx[(int)fx.SFX_NIGHTTIME].Stop();
			soundfx[(int)fx.SFX_GARDEN1].Play();
			soundfx[(int)fx.SFX_GARDEN2].Play();
			soundfx[(int)fx.SFX_GARDEN3].Play();
		}
	}

	public void playSoundFX(fx fxToPlay)
	{
		soundfx[(int)fxToPlay].Play();
	}

	/// <summary>
	/// vol is relative to maxSoundVolume: 0.5 with max 0.5 plays at 0.25. The volume stays on the
	/// source for later plain playSoundFX calls.
	/// </summary>
	public void playSoundFX(fx fxToPlay, float vol)
	{
		soundfx[(int)fxToPlay].volume = vol * maxSoundVolume;
		soundfx[(int)fxToPlay].Play();
	}

	/// <summary>
	/// Unmutes first so the effect is heard even while setInteriorSound or muteAllSoundFX has
	/// silenced it.
	/// </summary>
	public void playSoundFX2(fx fxToPlay)
	{
		soundfx[(int)fxToPlay].volume = 1.0f * maxSoundVolume;
		soundfx[(int)fxToPlay].mute = false;
		soundfx[(int)fxToPlay].Play();
	}

	/// <summary>
	/// A sound already playing is not restarted; repeated calls only move it and update its volume,
	/// so this can be called every frame.
	/// </summary>
	public void play3DSoundFX(fx fxToPlay, Vector3 pos, float vol)
	{
		soundfx[(int)fxToPlay].transform.position = pos;
		soundfx[(int)fxToPlay].volume = vol * maxSoundVolume;
		if(!soundfx[(int)fxToPlay].isPlaying)
		{
			soundfx[(int)fxToPlay].Play();
		}

	}

	public void position3DSound(fx fxToPlay, Vector3 pos)
	{
			soundfx[(int)fxToPlay].transform.position = pos;
	}

	public void stopSoundFX(fx fxToPlay)
	{
		if(soundfx[(int)fxToPlay].isPlaying)
		{
			soundfx[(int)fxToPlay].Stop();
		}
	}

	public void playSoundFXDelayed(fx fxToPlay, float delay)
	{
		soundfx[(int)fxToPlay].PlayDelayed(delay);
	}

	/// <summary>
	/// Each call moves music volume 0.01 toward its target. The same track fades up to
	/// maxMusicVolume; a different track first fades to 0, then loads and starts at volume 0 so
	/// later calls fade it in. Does nothing while menu music is on, because updateMenuMusic drives
	/// the volume then.
	/// </summary>
	public void playMusic(int musicToPlay)
	{
		if(menuMusicOn) return;
		if(currentMusic == musicToPlay)
		{
			if(music.volume < maxMusicVolume) music.volume+=0.01f;
			//fade it in
		}
		else
		{
			//fading out or load new music?
			if(music.volume > 0)
			{
				//fade music out (then load)
				music.volume-=0.01f;
				if(music.volume < 0)
				{
					music.volume = 0;
				}

			}
			else
			{
				//start the next music playing
				if(musicToPlay < 0) return;  //stop
				// Frees the previous clip before loading the next, so only one track is held at a
				// time.
				if(musicClip != null) Resources.UnloadAsset(musicClip);
				if(musicToPlay == 0)  //Menu music
				{
					musicClip = (AudioClip)Resources.Load("Music/mus_vt_menu");
				}
				else if(musicToPlay == 10) // Mayor entry click tune
				{
					musicClip = (AudioClip)Resources.Load("Music/mus_vt_menu_fade");
					if(musicClip != null)
					{
						Debug.Log ("Music clip 10 loaded");
					}
				}
				else
				{
					// The number goes after a "0", so only single-digit tracks fit this name: 3
					// loads "Music/mus_vt_gameplay_03".
					musicClip = (AudioClip)Resources.Load("Music/mus_vt_gameplay_0"+musicToPlay);
					if(musicClip != null)
					{
						Debug.Log ("Music clip loaded "+musicToPlay);
					}
					else
					{
						Debug.Log ("Music clip loaded is null"+musicToPlay);
					}
				}

				music.clip = musicClip;
				music.volume = 0;
				if(musicToPlay == 10)
				{
					music.loop = true;
				}
				else
				{
					music.loop = false;
				}
				music.bypassEffects = true;

				music.bypassListenerEffects = true;

				music.pitch = 1.0f;
				music.Play();
				currentMusic = musicToPlay;

			}


		}




	}

	public void setMusicToPlay(int next)
	{
		// 1 means any tune for the current phase. By day 1+(int)(value*4), so 0.6 gives 3; by
		// night 5+(int)(value*3), so 0.6 gives 6. Other values are used as given.
		if(next == 1)
		{
			if(pbs.isDay())
			{
				next = 1+(int)(Random.value*4);
			}
			else
			{
				next = 5+(int)(Random.value*3);
			}
		}
		nextMusic = next;

		Debug.Log("Set music to play "+next);
	}

	public void setMusicVolume(float value)
	{
		maxMusicVolume = value;
		if(menuMusicOn)
		{
			menumusic.volume = maxMusicVolume;
		}
		else
		{
			music.volume = maxMusicVolume;
		}
	}
	
	public void setSoundVolume(float value)
	{
		maxSoundVolume = value;
		// Overwrites every per-effect volume set by playSoundFX(fx, vol) with this flat value.
		for(int i=0;i<soundfx.Length;i++)
		{
			soundfx[i].volume = value;
		}
	}

	void updateEnvironmentalSounds()
	{
		float distance;
		bool exteriorSoundsSet=false;

		// While the adoption screen or game start is showing, the positional loops are silenced
		// and nothing else here is updated.
		if(pbs.mayorAdoptionControl.mayorAdoptionScreenOn || pbs.gameStartActive)
		{
			soundfx[(int)fx.SFX_HIGH_CLOUDS].volume = 0;
			soundfx[(int)fx.SFX_CREEK_SOUTH].volume = 0;
			soundfx[(int)fx.SFX_CREEK_NORTH].volume = 0;
			soundfx[(int)fx.SFX_RIVER].volume = 0;
			return;
		}

		if(pbs.maincamera.transform.position.y > 100 && !pbs.gameStartActive)
		{
			// Fades the sky loop in over the 100 units above height 100: y 150 gives half of
			// maxSoundVolume, and 200 or more gives full.
			distance = (pbs.maincamera.transform.position.y - 100)/100;
			if(distance > 1) distance = 1;
			soundfx[(int)fx.SFX_HIGH_CLOUDS].volume = distance * maxSoundVolume;
			exteriorSoundsSet = true;
		}
		else
		{
			soundfx[(int)fx.SFX_HIGH_CLOUDS].volume = 0;
			exteriorSoundsSet = false;
		}

		// Inside or entering a house, this flag forces the creek and river loops to zero below,
		// the same as when high in the sky.
		if(pbs.isInside || pbs.playerEntersHousePhase > 0)
		{
			exteriorSoundsSet=true; 
		}

		// One lake source serves both lakes. It sits on lake 1 while the camera is within 100
		// units of it, otherwise on lake 2.
		distance = Vector3.Distance(pbs.maincamera.transform.position, pbs.generatedTown.lake1Pos);
		if(distance < 100)
		{
			soundfx[(int)fx.SFX_LAKE].transform.position = pbs.generatedTown.lake1Pos;
		}
		else
		{
			soundfx[(int)fx.SFX_LAKE].transform.position = pbs.generatedTown.lake2Pos;
		}
		soundfx[(int)fx.SFX_BOTANICAL_GARDEN].transform.position = pbs.generatedTown.botGardenPos;
		 
		// These distances are along z only. The south creek ramps from 0 at 20 units to full at
		// 30, so 25 gives half.
		distance = soundfx[(int)fx.SFX_CREEK_SOUTH].transform.position.z - pbs.maincamera.transform.position.z;
		if(distance > 20 && !exteriorSoundsSet)
		{
			distance = (distance - 20) / 10;
			if(distance > 1) distance = 1;
			soundfx[(int)fx.SFX_CREEK_SOUTH].volume = distance * maxSoundVolume;
		}
		else
		{
			soundfx[(int)fx.SFX_CREEK_SOUTH].volume = 0;
		}
		// The north creek is full within 80, fades to 0 at 90 (85 gives half), and is silent
		// whenever camera x is -100 or less.
		distance = soundfx[(int)fx.SFX_CREEK_NORTH].transform.position.z - pbs.maincamera.transform.position.z;
		if(distance < 90)
		{
			if(pbs.maincamera.transform.position.x > -100 && !exteriorSoundsSet)
			{
				distance = Mathf.Abs((distance-90)/10);
				if(distance > 1) distance = 1;
				soundfx[(int)fx.SFX_CREEK_NORTH].volume = distance * maxSoundVolume;
			}
			else
			{
				soundfx[(int)fx.SFX_CREEK_NORTH].volume = 0;
			}
		}
		else
		{
			soundfx[(int)fx.SFX_CREEK_NORTH].volume = 0;
		}

		// The river fades on both sides. Ahead it is full up to 60 and silent from 70, with 65
		// giving half. Behind it is full down to -20 and silent at -30, with -25 giving half.
		distance = soundfx[(int)fx.SFX_RIVER].transform.position.z - pbs.maincamera.transform.position.z;
		if(distance < 70 && distance > 0 && !exteriorSoundsSet)
		{
			distance = Mathf.Abs((distance-70) / 10);
			if(distance > 1) distance = 1;
			soundfx[(int)fx.SFX_RIVER].volume = distance * maxSoundVolume;
		}
		else if(distance > -30 && distance < 0 && !exteriorSoundsSet)
		{
			distance = Mathf.Abs((distance+30) / 10);
			if(distance > 1) distance = 1;
			soundfx[(int)fx.SFX_RIVER].volume = distance * maxSoundVolume;
		}
		else
		{
			soundfx[(int)fx.SFX_RIVER].volume = 0;
		}

		// The beach loop is held at full effect volume every frame, whatever the camera position.
		soundfx[(int)fx.SFX_BEACH].volume = maxSoundVolume;
	}


	public void startMenuMusicPlaying()
	{
		menuMusicOn = true;
		menumusic.Play();
	}

	public void stopMenuMusicPlaying()
	{
		menuMusicOn = false;
	}

	void updateMenuMusic()
	{
		// Crossfade: menu volume is 1 minus music volume, capped at maxMusicVolume. Music at 0.3
		// gives 0.7, capped to 0.5 at the default maximum.
		if(menuMusicOn)
		{
			menumusic.volume = 1.0f - music.volume;
			if(menumusic.volume > maxMusicVolume) menumusic.volume = maxMusicVolume;
			music.volume-=0.01f;
			if(music.volume < 0)
			{
				music.volume = 0;
			}
		}
		else
		{
			// Menu music keeps playing while game music fades back in, and stops once the music
			// reaches maxMusicVolume.
			if(menumusic.isPlaying)
			{
				menumusic.volume = 1.0f - music.volume;

				music.volume+=0.01f;
				if(music.volume > maxMusicVolume)
				{
					music.volume = maxMusicVolume;
					menumusic.Stop();
				}
			}
		}
	}

	/// <summary>
	/// NPCs under age 14 use the child voice. stopVoice repeats the same choice so it stops the
	/// source this call started.
	/// </summary>
	public void playVoice(NPCControl npc)
	{
		if(npc.npcGender == NPCControl.gender.MALE)
		{
			if(npc.cg.age < 14.0f)
			{
				soundfx[(int)fx.SFX_MALE_CHILD_VOICE].Play();
			}
			else
			{
				soundfx[(int)fx.SFX_MALE_VOICE].Play();
			}
		}
		else
		{
			if(npc.cg.age < 14.0f)
			{
				soundfx[(int)fx.SFX_FEMALE_CHILD_VOICE].Play();
			}
			else
			{
				soundfx[(int)fx.SFX_FEMALE_VOICE].Play();
			}
		}
	}

	public void stopVoice(NPCControl npc)
	{
		if(npc.npcGender == NPCControl.gender.MALE)
		{
			if(npc.cg.age < 14.0f)
			{
				soundfx[(int)fx.SFX_MALE_CHILD_VOICE].Stop();
			}
			else
			{
				soundfx[(int)fx.SFX_MALE_VOICE].Stop();
			}
		}
		else
		{
			if(npc.cg.age < 14.0f)
			{
				soundfx[(int)fx.SFX_FEMALE_CHILD_VOICE].Stop();
			}
			else
			{
				soundfx[(int)fx.SFX_FEMALE_VOICE].Stop();
			}
		}
	}

	/// <summary>
	/// The player always uses an adult voice, chosen by the gender on playerOPC.cg.
	/// </summary>
	public void playPlayerVoice()
	{
		if(pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
		{
			soundfx[(int)fx.SFX_MALE_VOICE].Play();
		}
		else
		{
			soundfx[(int)fx.SFX_FEMALE_VOICE].Play();
		}
	}

	public void stopPlayerVoice()
	{
		if(pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
		{
			soundfx[(int)fx.SFX_MALE_VOICE].Stop();
		}
		else
		{
			soundfx[(int)fx.SFX_FEMALE_VOICE].Stop();
		}
	}
}
