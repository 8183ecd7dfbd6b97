/*
 * Runs every in-game menu and the modal confirm popup as a small state machine. menuOpen names the
 * menu that is sliding in or resting on screen, menuClose names the one sliding out, and
 * menuOpenPending holds the next menu until the closing one has left the screen. updateMenuUI is
 * public and is not called by this class's own Update; on each call it moves vertical offsets with
 * Lerp, tests taps and passes actions to the game's controllers through pbs. OnGUI draws the
 * immediate-mode menus and the popup, while the other menus are placed through GUITexture and
 * GUIText insets. The popup's answer is stored in buttonResponse and read once through
 * getButtonResponse, and ordinance and settings flags are saved as short character strings in the
 * prefs store.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuControl : MonoBehaviour {
	/// <summary>
	/// Most values are used only as state tags, but several are also used as array indices:
	/// POPUP_MENU (4) picks the popup's slot in menuYPos and the background used by the popup and
	/// the clock screens, and SCREENSHOT_MENU (5) picks its own slot through (int)menuOpen.
	/// MENU_TOT matches the 24 entries of menuYPos.
	/// </summary>
	public enum Menus {
		NO_MENU = 0,
		PAUSE_MENU = 1,
		SETTINGS_MENU = 2,
		COINS_MENU = 3,
		POPUP_MENU = 4,
		SCREENSHOT_MENU = 5,
		TOWNHALL_MENU = 6,
		ORDINANCE_MENU = 7,
		CAPITAL_PROJECTS_MENU = 8,
		BANK_BALANCE_MENU = 9,
		ADOPTION_WOMAN_MENU = 10,
		SUCCESSOR_MENU = 11,
		PREVIOUS_MAYORS_MENU = 12,
		HELP_MENU = 13,
		TOWN_STATS_MENU = 14,
		TUTORIAL_MENU = 15,
		REVIEW_MENU = 16,
		SUPPORT_MENU = 17,
		FACEBOOK_MENU = 18,
		FOOD_MENU = 19,
		FIVE_OCLOCK_TEST_MENU = 20,
		TOWN_BEAUTY_MENU = 21,
		FACEBOOK_LINKED_MENU = 22,
		TIME_CHEAT_MENU = 23,
		MENU_TOT=24
	}
	
	/// <summary>
	/// showPopup uses each value directly as an index into the buttons texture array, so the array
	/// order must follow this enum. NONE as the second button hides the cancel button and disables
	/// its hit test.
	/// </summary>
	public enum ButtonTypes {
		NONE = 0,
		CONFIRM = 1,
		CANCEL = 2,
		OK = 3,
		ENACT = 4
	}
	/// <summary>
	/// Central game object through which every other controller (sound, HUD, in-app purchases,
	/// Facebook, tutorial and so on) is reached. Update does nothing until pbs.ready is set.
	/// </summary>
	public PlayerBehaviourScript pbs;
	public Texture[] buttons;
	/// <summary>
	/// Menu background textures. Index 0 is shared by almost every menu, index 4 is used by the
	/// popup and the connection and clock screens, and the screenshot menu uses the slot that
	/// matches its enum value.
	/// </summary>
	public GUITexture[] menuTextures;
	public GUIText popupDescription;
	public GUIText capitalProjectsDescription;
	public GUITexture capitalProjectsConfirmButton;
	public GUITexture capitalProjectsCancelButton;
	public GUIText popupCost;
	public GUIText popupQuestion;
	public Texture popupCoin;
	public Texture busy;
	public GUITexture confirmButton;
	public GUITexture cancelButton;
	public GUITexture backgroundGreyout;
	
	public GUITexture facebookButton;
	public GUIText postingToFacebook;
	public GUITexture twitterButton;
	
	public GUITexture menuTitle;
	public GUITexture screenShot;
	public GUITexture screenShotFrame;
	public Texture pictureFrame;
	public Texture infoBackTexture;
	public Texture infoBackTexture2;
	public Texture tutorialTitleTexture;
	public GUITexture townHallStatsButton;
	public GUITexture townHallStatsTitle;
	public GUITexture townHallStatsIcon;
	public GUITexture townHallTownButton;
	public GUITexture townHallTownTitle;
	public GUITexture townHallTownIcon;
	public GUITexture townHallAdoptionButton;
	public GUITexture townHallAdoptionTitle;
	public GUITexture townHallAdoptionIcon;
	public GUITexture townHallOrdinancesButton;
	public GUITexture townHallOrdinancesTitle;
	public GUITexture townHallOrdinancesIcon;
	public GUITexture townHallMenuTitle;
	public GUITexture pauseMenuSocialButton;
	public GUITexture pauseMenuSocialTitle;
	public GUITexture pauseMenuSocialIcon;
	public GUITexture pauseMenuSettingsButton;
	public GUITexture pauseMenuSettingsTitle;
	public GUITexture pauseMenuSettingsIcon;
	public GUITexture pauseMenuCoinsButton;
	public GUITexture pauseMenuCoinsTitle;
	public GUITexture pauseMenuCoinsIcon;
	public GUITexture pauseMenuHelpButton;
	public GUITexture pauseMenuHelpTitle;
	public GUITexture pauseMenuHelpIcon;
	public GUITexture pauseMenuMenuTitle;
	
	public GUITexture[] coinsMenuButtons;
	public GUIText[] coinsMenuCosts;
	/// <summary>
	/// Slot tapped in the coins menu, kept until the popup's confirm is read. It is set for any
	/// tapped slot, even one that shows no popup, and set to -1 once the purchase request has been
	/// sent.
	/// </summary>
	private int coinsBoughtIndex;
	public Texture[] coinsIcons;
	public GUITexture coinsMenuTitle;
	public GUITexture coinsMenu1Icon;
	public GUIText coinsMenu1Title;
	public GUIText coinsMenu1Title2;
	public GUITexture coinsMenu2Icon;
	public GUIText coinsMenu2Title;
	public GUIText coinsMenu2Title2;
	public GUITexture coinsMenu3Icon;
	public GUIText coinsMenu3Title;
	public GUIText coinsMenu3Title2;
	public GUITexture coinsMenu4Icon;
	public GUIText coinsMenu4Title;
	public GUIText coinsMenu4Title2;
	public GUITexture coinsMenu5Icon;
	public GUIText coinsMenu5Title;
	public GUIText coinsMenu5Title2;
	public GUITexture coinsMenu6Icon;
	public GUIText coinsMenu6Title;
	public GUIText coinsMenu6Title2;
	public GUIText coinsMenuWait;
	public GUITexture coinsMenuCancelButton;
	public GUIText bankBalance1;
	public GUIText bankBalance2;
	public GUIText bankBalance3;
	public GUIText bankBalance4;
	public GUIText bankBalance1a;
	public GUIText bankBalance2a;
	public GUIText bankBalance3a;
	public GUIText bankBalance4a;
	public GUIText bankBalance5;
	public GUITexture[] bankBalanceBars;
	/// <summary>
	/// Seven shades of green, one for each column of the bank balance graph. The red and blue parts
	/// rise with the index, so later days are drawn lighter.
	/// </summary>
	private Color[] bbCols = {
			new Color(0.1f, 0.8f, 0.1f),
			new Color(0.15f, 0.8f, 0.15f),
			new Color(0.2f, 0.8f, 0.2f),
			new Color(0.25f, 0.8f, 0.25f),
			new Color(0.3f, 0.8f, 0.3f),
			new Color(0.35f, 0.8f, 0.35f),
			new Color(0.4f, 0.8f, 0.4f),
		};
	private string[] interestRatesText = {"3.9","4.0","4.1","4.2","4.3","4.4","4.5","4.6","4.7",
		"4.8","4.9","5.0","5.1","5.2","5.3","5.4","5.5","5.6","5.7","5.8",
		"5.9","6.0","6.1"
		};
	public GUITexture bankBalanceGraphBack;
	public GUITexture[] bankBalanceGraph;
	public GUITexture bankBalanceTitle;
	public GUIText bankBalanceLeft;
	public GUIText bankBalanceRight;
	
	public GUITexture adoptionTitle;
	public GUIText adoptionText;
	public GUITexture adoptionConfirmButton;
	public GUITexture adoptionCancelButton;
	
	public GUITexture[] helpPanels;
	public GUIText[] helpTexts;
	public GUITexture arrow;
	public GUITexture helpTitle;
	
	public GUIText successorText;
	
	public GUITexture settingsMenuTitle;
	public GUITexture[] settingsBars;
	public GUITexture[] settingsBarsKnobs;
	public GUIText[] volumeText;
	public GUIText[] debugText;
	public GUITexture[] debugKnobs;
	public Texture[] settingsOnOff;
	
	public Texture mayorHistoryTitle;
	public Texture taskReviewTitle;
	public Texture supportTitle;
	public Texture foodStatusTitle;
	public Texture townBeautyTitle;
	public Texture fbLogin;
	public Texture restorePurchases;
	
	public GUITexture ordinanceMenuTitle;
	public GUITexture[] ordinanceBars;
	public GUITexture[] ordinanceCoins;
	public GUITexture[] ordinanceTicks;
	public GUIText ordinanceSelect;
	public GUIText[] ordinances;
	public GUIText[] ordinanceCost;
	
	public GUITexture townStatsTitle;
	
	/// <summary>
	/// Slide state: menuOpen is the menu being shown, menuClose the menu animating off screen,
	/// menuOpenPending the menu that becomes menuOpen once the close animation ends. lastMenuOpen
	/// keeps the most recent non-empty menuOpen seen while no popup was showing.
	/// </summary>
	private Menus menuOpen;
	private Menus menuOpenPending;
	private Menus menuClose;
	private Menus lastMenuOpen;
	/// <summary>
	/// Title size at the 1024 pixel reference width. Start multiplies it by xoff and yoff.
	/// </summary>
	private float uiTitleWidth = 250.9f;
	private float uiTitleHeight = 54.6f;
	
	/// <summary>
	/// Vertical slide offset for each menu, added to the resting position. -Screen.height means
	/// fully hidden and 0 means resting. Most menus share slot 0, the popup uses slot 4 and the
	/// screenshot menu uses slot 5.
	/// </summary>
	private float[] menuYPos = new float[24];
	/// <summary>
	/// Menu and popup sizes at the reference resolution. Start rescales them in place, so Start
	/// must run before any layout code.
	/// </summary>
	private float menuWidth = 716.8f;
	private float menuHeight = 512.4f;
	private float popupWidth = 552f;
	private float popupHeight = 350f;
	/// <summary>
	/// menuXPos centres the menu horizontally. menuYPosStop is the menu's resting bottom edge in
	/// bottom-up screen pixels, and menuYPosStop2 is the same for the popup.
	/// </summary>
	private float menuXPos;
	private float menuYPosStop;
	private float menuYPosStop2;
	private float popupXPos;
	private float popupTextXOffset;
	/// <summary>
	/// Position and size of the close hot spot, measured from the menu's bottom-left corner. Every
	/// menu tests this same rectangle to close.
	/// </summary>
	private float menuExitOffsetX = 640f;
	private float menuExitOffsetY = 420f;
	private float menuExitSizeX = 120f;
	private float menuExitSizeY = 120f;
	/// <summary>
	/// Scale factors from the reference layout to the real screen. Every pixel constant in this
	/// class is multiplied by one of them.
	/// </summary>
	private float xoff;
	private float yoff;
	private float buttonWidth;
	private float buttonHeight;
	/// <summary>
	/// Popup answer waiting to be read: -1 none, 1 confirm, 0 cancel or a confirm refused because
	/// the player can't afford it. getButtonResponse clears it when read.
	/// </summary>
	private int buttonResponse = -1;
	private ButtonTypes popupButton1;
	private ButtonTypes popupButton2;
	private float confirmButtonX;
	private float cancelButtonX;
	private float facebookButtonX;
	private float facebookButtonY;
	private float facebookButtonWidth = 210f;
	private float facebookButtonHeight = 50f;
	private float busySymbolRot;
	/// <summary>
	/// Counts taps on the strip under the settings menu. The tenth tap calls pbs.enableTapToDebug.
	/// </summary>
	private int tapToDebugCount;
	public bool postToFacebook;
	public bool postToTwitter;
	private bool busyOn;
	/// <summary>
	/// Time.time before which the Facebook and tutorial menus ignore taps. It is public and is set
	/// by other code.
	/// </summary>
	public float delayBeforeInput;
	
	public string message = string.Empty;
	/// <summary>
	/// Deadlines in Time.time for the two reconnect phases of the once-a-day online check. The
	/// second field is the login phase and, while it is still running, it is checked before the
	/// first.
	/// </summary>
	private float tryReconnectToInternet;
	private float tryReconnectToVeltalia;
	public bool timeProblem;
	
	private bool startRestoringGame;
	/// <summary>
	/// Deadline for the purchase-restore request. While Time.time is below it, the coins menu waits
	/// for restored products to arrive.
	/// </summary>
	private float restoringPurchases = 0f;
	private bool enterMessage;
	private float enterMessageY;
	
	private bool menuMusicPlaying;
	private int currentMusicPlaying;
	
	/// <summary>
	/// updateMenuUI returns at once until Time.time passes this value. This freezes menu input and
	/// animation, and also the popup.
	/// </summary>
	public float menuDelay;
	private bool restoreMessageOn;
	/// <summary>
	/// Time.time until which restoreMessage replaces the coins grid and blocks input in the coins
	/// menu.
	/// </summary>
	private float restoreMessageTimeout;
	
	public int reviewListTot;
	
	/// <summary>
	/// Bottom-up screen Y positions of tappable text rows. The OnGUI draw methods record them so
	/// updateMenuUI can hit-test bands of 80 times yoff around them.
	/// </summary>
	private float facebookLinkYPos;
	private float supportLinkYPos;
	private float loadGameFromCloudYPos;
	private float facebookLoginYPos;
	private float UUIDYPos;
	
	public bool restoreGame;
	public bool restoreGameAfterFB;
	
	/// <summary>
	/// Eight on/off debug toggles stored as 0 or 1. The value indexes settingsOnOff to choose the
	/// knob texture and is saved by saveSettings.
	/// </summary>
	public int[] debugSet = new int[8];
	/// <summary>
	/// Marks which volume slider is being dragged, so the drag continues after the finger leaves
	/// the knob, until the mouse button is released.
	/// </summary>
	private int[] settingsDown = new int[2];
	
	/// <summary>
	/// Coin price of each of the six ordinances. The draw code shows these and deducts them when an
	/// ordinance is enacted.
	/// </summary>
	private int[] ordinancesCost = new int[] { 750,750,750,750,750,750};
	/// <summary>
	/// Enabled flag for each ordinance. saveOrdinances and loadOrdinances keep it in the prefs
	/// store, and setOrdinances applies it to the game.
	/// </summary>
	private bool[] ordinancesEnabled = new bool[6];
	/// <summary>
	/// Ordinance whose popup was last shown. Its confirm is read back in drawOrdinanceMenu.
	/// </summary>
	private int ordinanceChosen = -1;
	
	private string restoreMessage = string.Empty;
	
	/// <summary>
	/// Hit boxes for the eight coin-menu slots, four floats each (x, bottom-up y, width, height),
	/// so only the first 32 entries are used. drawCoinsMenu fills them during OnGUI and
	/// updateMenuUI reads them.
	/// </summary>
	private float[] purchaseCoords = new float[128];
	
	/// <summary>
	/// Checklist lines built by createReviewList. reviewListTot counts the entries that are valid.
	/// </summary>
	private string[] reviewList = new string[32];
	
	/// <summary>
	/// Town statistics for display. The first six entries are current town counts, and entries from
	/// 6 onward are per-stat totals summed over all mayors.
	/// </summary>
	private int[] townStatsValues = new int[60];
	
	/// <summary>
	/// Dialog IDs for help pages 5 to 14. Page i reads entry i-5, so only the first ten entries are
	/// used.
	/// </summary>
	private int[] tutorialDialogs = {40,41,42,43,44,45,49,50,51,52,53};
	
	/// <summary>
	/// Vertical drag-scroll state shared by the coins, review, previous mayors and town stats
	/// menus. scrollY is clamped to the range from -scrollLimit to 0.
	/// </summary>
	private float scrollY;
	private float scrollYMomentum;
	private float scrollYPMouse;
	private float scrollYP;
	private float scrollStartY;
	private float scrollLimit;
	private bool scrollDown;
	private bool scrolling;
	
	/// <summary>
	/// Horizontal swipe state for the help pages. helpScreenPos is the page index, from 0 to 15,
	/// stored as a float.
	/// </summary>
	private bool scrollLeft;
	private float scrollX;
	private float scrollXMomentum;
	private float scrollXPMouse;
	private float scrollXP;
	private float scrollStartX;
	private float scrollLimitX;
	private float helpScreenPos;
	/// <summary>
	/// popupMenuOn keeps the popup active. closePopup makes it slide out, and popupCantAfford turns
	/// its confirm into a refusal.
	/// </summary>
	private bool popupMenuOn;
	private bool closePopup;
	private bool popupCantAfford;
	
	void Start () {
		// The iPad reference height is 700 and the other reference height is 600, with width
		// always 1024. For example, a 1280x720 screen gives xoff 1.25 and yoff 1.2, so menuWidth
		// becomes 896 and menuXPos (1280-896)/2 = 192.
		if (pbs.getIsIpad()) {
			xoff = Screen.width / 1024f;
			yoff = Screen.height / 700f;
		} else {
			xoff = Screen.width / 1024f;
			yoff = Screen.height / 600f;
		}
		
		menuWidth *= xoff;
		menuHeight *= yoff;
		popupWidth *= xoff;
		popupHeight *= yoff;
		menuExitOffsetX *= xoff;
		menuExitOffsetY *= yoff;
		menuExitSizeX *= xoff;
		menuExitSizeY *= yoff;
		facebookButtonWidth *= xoff;
		facebookButtonHeight *= yoff;
		
		menuXPos = (Screen.width - menuWidth) / 2;
		menuYPosStop = (Screen.height - menuHeight) / 2;
		
		// Every slot starts a full screen below its resting place, so the first open slides up
		// from off screen.
		for (int i=0; i<24; i++) {
			menuYPos[i] = -Screen.height;
		}
		// Font sizes scale only with xoff, so text keeps its width ratio to the layout on any
		// aspect ratio.
		popupDescription.fontSize = (int)(28f * xoff);
		popupCost.fontSize = (int)(28f * xoff);
		popupQuestion.fontSize = (int)(28f * xoff);
		postingToFacebook.fontSize = (int)(28f * xoff);
		buttonWidth = 128f * xoff;
		buttonHeight = 52.5f * yoff;
		
		uiTitleWidth *= xoff;
		uiTitleHeight *= yoff;
	}
	
	// Update is called once per frame
	void Update () {
		if (!pbs.ready) {
			return;
		}

		// While the last shown menu was the tutorial, capital projects or Facebook menu, music is
		// left exactly as it is.
		if (lastMenuOpen == MenuControl.Menus.TUTORIAL_MENU 
			|| lastMenuOpen == MenuControl.Menus.CAPITAL_PROJECTS_MENU 
			|| lastMenuOpen == MenuControl.Menus.FACEBOOK_MENU) {
		} else if (menuOpen == MenuControl.Menus.SETTINGS_MENU) {
			// While settings is open, menu music is stopped and the flag cleared, so the next
			// branch starts it again when another menu becomes active.
			pbs.sfx.stopMenuMusicPlaying();
			menuMusicPlaying = false;
		} else {
			// Switches to menu music once when the HUD reports a menu active, and records the game
			// track that was playing at that moment.
			if (pbs.hudcontrol.isMenuActive() && !menuMusicPlaying) {
				currentMusicPlaying = pbs.sfx.currentMusic;
				pbs.sfx.startMenuMusicPlaying();
				menuMusicPlaying = true;
			}
			if (!pbs.hudcontrol.isMenuActive() && menuMusicPlaying) { //toggled off
				menuMusicPlaying = false;
				pbs.sfx.stopMenuMusicPlaying();
			}
		}
	}

	public void updateMenuUI() {
		// The delay gate comes before the popup check, so a pending menuDelay also freezes the
		// popup.
		if (menuDelay>Time.time) {
			return;
		}
		
		// While the popup is up, it alone is updated. The early return also stops the open and
		// close switches, so underlying menus neither take input nor animate.
		if (popupMenuOn) {
			updatePopupMenu();
			return;
		} else {
			if (menuOpen != MenuControl.Menus.NO_MENU) {
				lastMenuOpen = menuOpen;
			}
		}
			
		// First switch: keeps the open menu's resting Y current, eases its offset toward 0 by 20%
		// of the remaining distance per call (for example -720, -576, -460.8 and so on), lays it
		// out and tests its taps.
		switch (menuOpen) {
		case MenuControl.Menus.PAUSE_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawPauseMenu ();
			// Closing by the exit hot spot is done inline rather than through closeMenu, so
			// pbs.resetMouse is not called here.
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				menuOpen = MenuControl.Menus.NO_MENU;
				menuClose = MenuControl.Menus.PAUSE_MENU;
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
			}
			// Each sub-menu button starts closing the pause menu and queues its target. The queued
			// menu opens only after the pause menu has slid fully out in the second switch.
			if (pbs.hudcontrol.testIconTapped(pauseMenuCoinsButton)) {
				closeMenu(MenuControl.Menus.PAUSE_MENU);
				Debug.Log("VT: IAP List Called");
				// The in-app purchase list is requested while the pause menu is still closing,
				// before the coins menu opens.
				pbs.iapControl.getIAPList();
				menuOpenPending = MenuControl.Menus.COINS_MENU;
			}
			if (pbs.hudcontrol.testIconTapped(pauseMenuSettingsButton)) {
				closeMenu(MenuControl.Menus.PAUSE_MENU);
				menuOpenPending = MenuControl.Menus.SETTINGS_MENU;
				tapToDebugCount = 0;
			}
			if (pbs.hudcontrol.testIconTapped(pauseMenuSocialButton)) {
				closeMenu(MenuControl.Menus.PAUSE_MENU);
				menuOpenPending = MenuControl.Menus.SUPPORT_MENU;
				// When the in-memory first name is empty or null, both names are reloaded from the
				// prefs store.
				if (pbs.fb.fbFirstName == string.Empty || pbs.fb.fbFirstName == null) {
					pbs.fb.fbFirstName = PreviewLabs.PlayerPrefs.GetString("FBFirstName");
					pbs.fb.fbLastName = PreviewLabs.PlayerPrefs.GetString("FBLastName");
				}
			}
			if (pbs.hudcontrol.testIconTapped(pauseMenuHelpButton)) {
				closeMenu(MenuControl.Menus.PAUSE_MENU);
				menuOpenPending = MenuControl.Menus.HELP_MENU;
			}
			break;
			
		case MenuControl.Menus.TIME_CHEAT_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			// A tap anywhere rechecks the clock. Device and server times are both cut to whole
			// hours, and the menu closes only when they differ by 13 hours or less; for example a
			// device hour of 400000 and a server hour of 400010 differ by 10 and pass.
			if (testAreaTapped(0, 0, Screen.width, Screen.height)) {
				long veltaliaTime = DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond / 3600;
				long serverTime = pbs.serverTime / 3600;
				if (serverTime - veltaliaTime >= -13 && serverTime - veltaliaTime <= 13) {
					closeMenu(MenuControl.Menus.TIME_CHEAT_MENU);
					pbs.timeCheatEvidence = false;
					Debug.Log("Time cheat set to false");
				}	
				// Returning after any tap skips the close switch for this call, even when the
				// clock check failed and the menu stays.
				return;
			}
			break;
			
		case MenuControl.Menus.SETTINGS_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawSettingsMenu();
			
			// The tap-to-debug strip is 200 by 100 scaled pixels, centred horizontally at the
			// height of the exit hot spot.
			if (pbs.getTapToDebug() 
				&& testAreaTapped(Screen.width / 2 - 100f * xoff, menuYPosStop + menuYPos[0] + menuExitOffsetY, 200f * xoff, 100f * yoff)) {
				Debug.Log("Tap SETTINGS");
				tapToDebugCount++;
				if (tapToDebugCount >= 10) {
					pbs.enableTapToDebug();
				}
			}
			
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				menuOpen = MenuControl.Menus.NO_MENU;
				menuClose = MenuControl.Menus.SETTINGS_MENU;
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
			}
			
			// Left edge of the 512-wide slider bar centred in the menu. With xoff 1.25, menuXPos
			// 192 and menuWidth 896 this is 320, so a touch at x 640 sets volume (640-320)/640 =
			// 0.5.
			float settingsStart = (menuXPos + menuWidth * 0.5f - 512f * xoff * 0.5f);
			
			for (int i=0;i<2;i++) {
				// This reads as (knob pressed) or (already dragging), so once a drag starts the
				// slider follows the finger anywhere on screen until release.
				if (pbs.hudcontrol.testMouseOverIcon(settingsBarsKnobs[i], 32,32) && Input.GetMouseButton(0) || settingsDown[i]>0) {
					if (i==0) {
						pbs.sfx.maxMusicVolume = (pbs.mousePos.x - settingsStart) / (512 * xoff);
						if (pbs.sfx.maxMusicVolume < 0) {
							pbs.sfx.maxMusicVolume = 0;
						}
						if (pbs.sfx.maxMusicVolume > 1) {
							pbs.sfx.maxMusicVolume = 1;
						}
						pbs.sfx.setMusicVolume(pbs.sfx.maxMusicVolume);
					} else {
						pbs.sfx.maxSoundVolume = (pbs.mousePos.x - settingsStart) / (512 * xoff);
						if (pbs.sfx.maxSoundVolume < 0) {
							pbs.sfx.maxSoundVolume = 0;
						}
						if (pbs.sfx.maxSoundVolume > 1) {
							pbs.sfx.maxSoundVolume = 1;
						}
						pbs.sfx.setSoundVolume(pbs.sfx.maxSoundVolume);
					}
					
					settingsDown[i] = 1;
					
					// On release the slider stops tracking. Only the sound slider plays the select
					// effect, so the new sound level can be heard.
					if (!Input.GetMouseButton(0)) {//released
						settingsDown[i] = 0;
						if (i==1) {
							pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
						}
					}
				}
			}
			
			int debugTotal = 8;
			
			for (int i=0;i<debugTotal;i++) {
				// Row 5 can always be toggled, row 2 can be toggled when tap-to-debug is enabled,
				// and every other row needs debug mode.
				if (pbs.hudcontrol.testIconTapped(debugKnobs[i], 8)) {
					if (i == 5) {
						//do nothing here
					} else {
						if (pbs.getTapToDebugEnabled() && i == 2) {
						
						} else if (!pbs.getDebugEnabled()) {
							continue;
						}
					}
					// Flips between 0 and 1. The actions below run on the tap itself, and some of
					// them only when the toggle has just been turned on.
					debugSet[i] = 1 - debugSet[i];
					pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
					
					if (i == 1 && debugSet[i] == 1) {
						pbs.cpc.completeCapitalProject(CapitalProjectsControl.capitalProjects.REPAIR_BRIDGE);
					}
					if (i == 3 && debugSet[i] == 1) {
						pbs.testForNewTraveller(true);
					}
					// Row 4 starts the adoption woman on each tap while she is inactive, whatever
					// the toggle value.
					if (i == 4 && !pbs.adoptionWoman.activeSelf) {
						pbs.initAdoptionWoman(false);
					}
					if (i == 5) { //next day!
						pbs.pTimeOfDayMinutes = -1;
					}
					if (i == 6) {
						pbs.initNewNPC(true);
					}
					if (i == 7) {
						pbs.sfx.stopMenuMusicPlaying();
						pbs.sfx.music.Stop();
					}
				}
			}
			break;
			
		case MenuControl.Menus.TOWN_BEAUTY_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.TOWN_BEAUTY_MENU);
			}
			break;
			
		case MenuControl.Menus.FOOD_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.FOOD_MENU);
			}
			break;
			
		case MenuControl.Menus.SUPPORT_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.SUPPORT_MENU);
			}
			// The UUID row opens a mail composer. Its URL-encoded body holds the server UUID, the
			// device model with spaces removed and a build label.
			if (testAreaTapped(0, UUIDYPos-40f*yoff, Screen.width, 80f*yoff)) {
				String data = "Please%20describe%20the%20issue%20you're%20experiencing%20with%20Virtual%20Town:%0D%0A%0D%0A%0D%0A%0D%0A%0D%0A%0D%0A";
				data = data + pbs.socialAPIControl.getServerUUID() + "%0D%0ADevice%20=%20";
				string sysModel = SystemInfo.deviceModel;
				sysModel = sysModel.Replace(" ", String.Empty);
				data = data + sysModel;
				data = data + "%0D%0AVersion:0.4.7:21/12/15";
				Application.OpenURL("mailto:support@helpdesk.example?subject=Virtual%20Town&body="+data);
			}
			if (testAreaTapped(0, facebookLinkYPos-40f*yoff, Screen.width, 80f*yoff)) {
				Debug.Log("Tap FB Link");
				Application.OpenURL("https://www.facebook.com/examplepage");
			}
			// The login row is only live while the Facebook setup flag is unset. With no
			// connectivity the switch is left through break, so the close switch still runs.
			if (!PreviewLabs.PlayerPrefs.GetBool("FBDONE") && testAreaTapped(0, facebookLoginYPos-40f*yoff, Screen.width, 80f*yoff)) {
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					pbs.hudcontrol.showMessage("You have no internet connectivity!", 3f, false);
					break;
				}
				Debug.Log("Tap Log into FB");
				// Marks the game as linking to Facebook and not yet linked before starting the
				// login flow.
				pbs.socialAPIControl.gameLinkingFB = true;
				pbs.socialAPIControl.gameLinkedToFB = false;
				pbs.fb.initFB(true);
			}
			break;
			
		case MenuControl.Menus.FACEBOOK_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (delayBeforeInput>Time.time) {
				break;
			}
			// Once a restore has started, the menu ignores all further input. startRestoringGame
			// is only ever set in the code shown.
			if (startRestoringGame) {
				break;
			}
			// With restoreGame set, the cloud load starts on the first call after the input delay,
			// without waiting for a tap.
			if (restoreGame) {
				startRestoringGame = true;
				pbs.FBSynched = false;
				pbs.FBSyncPhase = 1;
				pbs.loadCloudGame = true;
				Debug.Log("Tap Load From Cloud");
			} else {
			
				// The exit hot spot asks for a login restore with a 10 second timeout and suspends
				// the external-play check until the next save.
				if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
					closeMenu(MenuControl.Menus.FACEBOOK_MENU);
					pbs.loadCloudGame = false;
					pbs.restoreLogin = true;
					pbs.restoreLoginTimeout = Time.time+10;
					pbs.FBSyncPhase = 0;
					pbs.testForExternalPlay = false;
					pbs.dontCheckForExternalPlayUntilSave = true;
				}
				if (!restoreGame) {
					// A tap on the OK row recorded by drawFacebookMenu closes the menu and resets
					// the sync phase without asking for a login restore.
					if (testAreaTapped(0, supportLinkYPos-40f*yoff, Screen.width, 80f*yoff)) {
						closeMenu(MenuControl.Menus.FACEBOOK_MENU);
						pbs.loadCloudGame = false;
						pbs.FBSyncPhase = 0;
						pbs.testForExternalPlay = false;
						pbs.dontCheckForExternalPlayUntilSave = true;
					}
				} else {
					if (testAreaTapped(Screen.width / 2, supportLinkYPos-60f*yoff, Screen.width / 2, 100f*yoff)) {
						closeMenu(MenuControl.Menus.FACEBOOK_MENU);
						restoreGame = false;
						pbs.FBSynched = true;
						pbs.loadCloudGame = false;
						pbs.restoreLogin = true;
						pbs.restoreLoginTimeout = Time.time+10;
						pbs.testForExternalPlay = false;
						pbs.dontCheckForExternalPlayUntilSave = true;
					}
				}
			}
			break;
			
		case MenuControl.Menus.FACEBOOK_LINKED_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (delayBeforeInput>Time.time) {
				break;
			}
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.FACEBOOK_LINKED_MENU);
			}
			// The OK button is tested over the right half of the screen, in a band recorded by
			// drawFacebookLinkedMenu.
			if (testAreaTapped(Screen.width / 2, supportLinkYPos-60f*yoff, Screen.width / 2, 100f*yoff)) {
				closeMenu(MenuControl.Menus.FACEBOOK_LINKED_MENU);
			}
			break;
			
		case MenuControl.Menus.FIVE_OCLOCK_TEST_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			// A tap anywhere starts a 10 second internet retry window, clears the login window and
			// the clock-problem flag, and shows the spinner.
			if (testAreaTapped(0, 0, Screen.width, Screen.height)) {
				tryReconnectToInternet = Time.time +10f;
				tryReconnectToVeltalia = 0f;
				timeProblem = false;
				busyOn = true;
				return;
			}
			
			// Login window: wait for the social login, then request server time once and wait for
			// it. The hour comparison then either flags a clock problem or loads the game and
			// records that the check has passed.
			if (tryReconnectToVeltalia > Time.time) {
				if (pbs.socialAPIControl.loggedIntoSocialAPI) {
					if (pbs.socialAPIControl.gettingServerTime && !pbs.socialAPIControl.serverTimeReceived) {
						break;
					}
					if (!pbs.socialAPIControl.gettingServerTime && !pbs.socialAPIControl.serverTimeReceived) {
						pbs.socialAPIControl.getServerTime();
						break;
					}
					long veltaliaTime = DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond / 3600;
					long serverTime = pbs.serverTime / 3600;
					Debug.Log("Veltalia Device UTC = "+veltaliaTime);
					Debug.Log("Veltalia Server UTC = "+serverTime);
					// Same 13-hour tolerance as the time-cheat menu. The spinner stops either way,
					// but the menu stays open when the clock is off.
					if (serverTime - veltaliaTime < -13 || serverTime - veltaliaTime > 13) {
						timeProblem = true;
						busyOn = false;
					} else {
						busyOn = false;
						pbs.socialAPIControl.loadGame(false);
						closeMenu(MenuControl.Menus.FIVE_OCLOCK_TEST_MENU);
						pbs.fiveOClockResetOnlineTest = false;
						pbs.fiveOClockResetOnlineTestDone = true;
					}
				}
			} else if (tryReconnectToInternet > Time.time) {
				if (Application.internetReachability != NetworkReachability.NotReachable) {
					pbs.socialAPIControl.serverTimeReceived = false;
					pbs.socialAPIControl.gettingServerTime = false;
					pbs.socialAPIControl.login();
					tryReconnectToVeltalia = Time.time+10f;
					
				}
			} else {
				// Both windows have run out, so the spinner stops and drawFiveOClockMenu falls
				// back to its default message.
				busyOn = false;
			}
			break;
			
		case MenuControl.Menus.COINS_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);

			// While a purchase is running, everything is frozen, including the close switch for
			// this call.
			if (pbs.iapControl.purchaseInProgress) {
				return;
			}
			// During the restore window, any restored product ends the wait early. If the window
			// expires with the restore still flagged, the menu reports that nothing was found.
			if (restoringPurchases > Time.time) {
				if (pbs.iapControl.restoredProducts > 0) {
					pbs.iapControl.restoringProducts = false;
					restoringPurchases = 0;
					setRestoreMessage("\n\nWe just restored your purchases!", 3f);
				}
			} else {
				if (pbs.iapControl.restoringProducts) {
					pbs.iapControl.restoringProducts = false;
					setRestoreMessage("\n\nNo previous purchases found!", 3f);

				}
				// While a restore message is showing, drawCoinsMenu shows only that message and no
				// input is handled.
				if (restoreMessageTimeout>Time.time) {
					return;
				}
				// Press-drag-release scrolling. While held, scrollY follows the finger from where
				// the drag began. On release, the last frame's movement becomes momentum, clamped
				// to ±10 and decayed by 0.9 per call; for example a final step of -18 becomes -10,
				// then -9, -8.1.
				if (pbs.hudcontrol.testMouseOverArea((int)(Screen.width / 2), (int)(Screen.height / 2), menuWidth, menuHeight) && Input.GetMouseButton(0) || scrollDown) {
					if (!scrollDown) {
						scrollStartY = pbs.mousePos.y;
						scrollYP = scrollY;
						scrollDown = true;
						scrolling = false;
					}
					if (!Input.GetMouseButton(0)) {
						scrollDown = false;
						scrollYMomentum = scrollYPMouse - pbs.mousePos.y;
						if (scrollYMomentum<-10f) {
							scrollYMomentum = -10f;
						}
						if (scrollYMomentum>10f) {
							scrollYMomentum = 10f;
						}
					}
					if (scrollDown) {
						scrollY = scrollYP + ((scrollStartY - pbs.mousePos.y));		
					   
						// A drag of more than 8 pixels marks the gesture as a scroll, so the
						// release is not taken as a purchase tap.
						if (scrollStartY - pbs.mousePos.y>8 || scrollStartY - pbs.mousePos.y<-8) {
							scrolling = true;
						}
						scrollYPMouse = pbs.mousePos.y;	
					}
				}
				
				if (!scrollDown) {
					scrollY += scrollYMomentum;
				}
				if (scrollY>0f) {
					scrollY = 0f;
				}
				if (scrollY<-scrollLimit) {
					scrollY = -scrollLimit;
				}
				scrollYMomentum*=0.9f;
				
				if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
					closeMenu(MenuControl.Menus.COINS_MENU);
					restoreMessageOn = false;
				}
				
				// The restore button sits just past the menu's right edge, matching where
				// drawCoinsMenu draws restorePurchases.
				if (testAreaTapped(menuXPos+menuWidth - 8f*xoff, menuYPosStop + menuHeight / 2 - 50f*yoff, 160f*xoff, 120f*yoff)) {
					if (PreviewLabs.PlayerPrefs.GetBool("LuckyCharm") && PreviewLabs.PlayerPrefs.GetBool("Broker")) {
						setRestoreMessage("\n\nAll your purchases are already\nactive!", 3f);
						break;
					}
					if (Application.internetReachability == NetworkReachability.NotReachable) {
						restoreMessageOn = false;
						closeMenu(MenuControl.Menus.COINS_MENU);
						pbs.hudcontrol.showMessage("Please connect to a network to perform this operation.", 4f, false);
						break;
					}
					Debug.Log("Hit Restore");
					pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
					pbs.iapControl.restoreTransactions();	
					
					setRestoreMessage("\n\nWe're checking your previous purchases.\n\nPlease wait.", 10f);
					restoringPurchases = Time.time+10;
					return;
					
				}
				
				// Purchase taps use the boxes recorded during the last OnGUI pass, offset by one
				// pixel. The break on no network leaves only this loop, not the switch.
				if (!scrolling) {
					for (int i=0;i<8;i++) {
						if (pbs.hudcontrol.testAreaTapped2(purchaseCoords[i*4]+1, purchaseCoords[i*4+1]+1, purchaseCoords[i*4+2], purchaseCoords[i*4+3])) {
							if (Application.internetReachability == NetworkReachability.NotReachable) {
								closeMenu(MenuControl.Menus.COINS_MENU);
								pbs.hudcontrol.showMessage("Please connect to a network to perform this operation.", 4f, false);
								break;
							}
							pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
							
							// Slots 6 and 7 are one-time unlocks and show a popup only while not
							// owned. Slots 0 to 5 are coin packs priced from the purchase
							// controller's tables.
							if (i == 6 && !PreviewLabs.PlayerPrefs.GetBool("LuckyCharm")) {
								showPopup("The lucky rabbit's foot permanently\nenhances your luck in all things!", string.Empty, "Buy the Lucky Rabbit's Foot?\nThis will cost you "+pbs.iapControl.coinCosts[i],ButtonTypes.CONFIRM, ButtonTypes.CANCEL, false);
							} else if (i == 7 && !PreviewLabs.PlayerPrefs.GetBool("Broker")) {
								showPopup("A broker will get you 2 X interest\nrates on your banked money!", string.Empty, "Buy the Broker?\nThis will cost you "+pbs.iapControl.coinCosts[i],ButtonTypes.CONFIRM, ButtonTypes.CANCEL, false);
							} else if (i < 6) {
								showPopup("Buy Coins", "    "+pbs.iapControl.coinAmounts[i], "Buy "+pbs.iapControl.coinAmounts[i]+" coins?\nThis will cost you "+pbs.iapControl.coinCosts[i], ButtonTypes.CONFIRM, ButtonTypes.CANCEL, false);
							}
							
							coinsBoughtIndex = i;
							break;
						}
					}
				}
				// The popup's confirm is consumed here and the purchase is sent for the stored
				// slot.
				if (getButtonResponse(1) && coinsBoughtIndex >= 0) {
					pbs.resetMouse();
					Debug.Log("Coins bought "+pbs.iapControl.coinAmounts[coinsBoughtIndex]);
					pbs.iapControl.purchaseIAP(coinsBoughtIndex);
					coinsBoughtIndex = -1;
				}
			}
			break;
			
		case MenuControl.Menus.HELP_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.HELP_MENU);
			} else {
				// The left and right 200-wide edge strips step one page when no swipe is in
				// progress, within pages 0 to 15.
				if (!scrollLeft) {
					if (testAreaTapped(menuXPos, menuYPosStop, 200f*xoff, menuHeight)) {
						if (helpScreenPos>0) {
							helpScreenPos--;
						}
					}
					if (testAreaTapped(menuXPos+menuWidth-200f*xoff, menuYPosStop, 200f*xoff, menuHeight)) {
						if (helpScreenPos<15f) {
							helpScreenPos++;
						}
					}
				}
				// A release within 32 pixels of where the swipe began counts as a tap. On the last
				// page that tap opens a web link.
				float diff = (scrollStartX - pbs.mousePos.x);
				if (diff<32 && diff>-32 && testAreaTapped(menuXPos, menuYPosStop, menuWidth, menuHeight)) {
					if (helpScreenPos == 15) {
						Application.OpenURL("http://www.studio.example");
					}
				}
				// The swipe area is 320x320 unscaled pixels around the screen centre. On release,
				// a drag of more than 32 pixels moves one page in its direction and the page index
				// is clamped to the range 0 to 15.
				if (pbs.hudcontrol.testMouseOverArea((int)(Screen.width / 2), (int)(Screen.height / 2), 320f, 320f) && Input.GetMouseButton(0) || scrollLeft) {
					if (!scrollLeft) {
						scrollStartX = pbs.mousePos.x;
						scrollXP = scrollX;
						scrollLeft = true;
					}
					if (!Input.GetMouseButton(0)) {
						scrollLeft = false;
						scrollXMomentum = pbs.mousePos.x - scrollXPMouse;
						if (scrollXMomentum<-10f) {
							scrollXMomentum = -10f;
						}
						if (scrollXMomentum>10f) {
							scrollXMomentum = 10f;
						}
						
						diff = (scrollStartX - pbs.mousePos.x);
						
						if (diff<-32 || diff>32) {
							if (diff>0) {
								helpScreenPos++;
							} else {
								helpScreenPos--;
							}
						}
						if (helpScreenPos>15) {
							helpScreenPos = 15;
						}
						if (helpScreenPos<0) {
							helpScreenPos = 0;
						}
					}
					if (scrollLeft) {
						scrollX = scrollXP - ((scrollStartX - pbs.mousePos.x));		
					   
						scrollXPMouse = pbs.mousePos.x;	
					}
				}
				
				// When not dragging, scrollX eases toward the page's resting position, -menuWidth
				// times the page; page 3 with menuWidth 896 aims at -2688.
				if (!scrollLeft) {
					scrollX = Mathf.Lerp(scrollX,-menuWidth*helpScreenPos, 0.1f);
				}
				if (scrollX > 0) {
					scrollX = 0;
				}
				scrollXMomentum*=0.9f;
			}
			break;
		case MenuControl.Menus.TOWNHALL_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawTownHallMenu();
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.TOWNHALL_MENU);
			}
			// The town button closes the menu, opens the town features UI and marks tutorial point
			// 34.
			if (pbs.hudcontrol.testIconTapped(townHallTownButton)) {
				closeMenu(MenuControl.Menus.TOWNHALL_MENU);
				pbs.townFeatureUI.initTownFeaturesUI();
				pbs.tutorialControl.setTutorialPoint(34);
			}
			if (pbs.hudcontrol.testIconTapped(townHallOrdinancesButton)) {
				closeMenu(MenuControl.Menus.TOWNHALL_MENU);
				menuOpenPending = MenuControl.Menus.ORDINANCE_MENU;
			}
			// The adoption button only responds after the adoption woman has appeared once,
			// matching the layout in drawTownHallMenu.
			if (PreviewLabs.PlayerPrefs.GetBool("AdoptionWomanBeen") && pbs.hudcontrol.testIconTapped(townHallAdoptionButton)) {
				closeMenu(MenuControl.Menus.TOWNHALL_MENU);
				menuOpenPending = MenuControl.Menus.ADOPTION_WOMAN_MENU;
			}
			if (pbs.hudcontrol.testIconTapped(townHallStatsIcon)) {
				closeMenu(MenuControl.Menus.TOWNHALL_MENU);
				menuOpenPending = MenuControl.Menus.TOWN_STATS_MENU;
			}
			break;
		case MenuControl.Menus.PREVIOUS_MAYORS_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.PREVIOUS_MAYORS_MENU);
			}
			
			// Same drag and momentum scrolling as the coins menu, without the 8 pixel scroll flag,
			// clamped by the scrollLimit that drawPreviousMayorsMenu computes.
			if (pbs.hudcontrol.testMouseOverArea((int)(Screen.width / 2), (int)(Screen.height / 2), menuWidth, menuHeight) && Input.GetMouseButton(0) || scrollDown) {
				if (!scrollDown) {
					scrollStartY = pbs.mousePos.y;
					scrollYP = scrollY;
					scrollDown = true;
				}
				if (!Input.GetMouseButton(0)) {
					scrollDown = false;
					scrollYMomentum = scrollYPMouse - pbs.mousePos.y;
					if (scrollYMomentum<-10f) {
						scrollYMomentum = -10f;
					}
					if (scrollYMomentum>10f) {
						scrollYMomentum = 10f;
					}
				}
				if (scrollDown) {
					scrollY = scrollYP + ((scrollStartY - pbs.mousePos.y));		
				   
					scrollYPMouse = pbs.mousePos.y;	
				}
			}
			
			if (!scrollDown) {
				scrollY += scrollYMomentum;
			}
			if (scrollY>0f) {
				scrollY = 0f;
			}
			if (scrollY<-scrollLimit) {
				scrollY = -scrollLimit;
			}
			scrollYMomentum*=0.9f;
			break;
		case MenuControl.Menus.TOWN_STATS_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			// Leaving town stats queues the town hall menu, so it reopens once this menu has slid
			// out.
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.TOWN_STATS_MENU);
				menuOpenPending = MenuControl.Menus.TOWNHALL_MENU;
			}
			
			if (pbs.hudcontrol.testMouseOverArea((int)(Screen.width / 2), (int)(Screen.height / 2), menuWidth, menuHeight) && Input.GetMouseButton(0) || scrollDown) {
				if (!scrollDown) {
					scrollStartY = pbs.mousePos.y;
					scrollYP = scrollY;
					scrollDown = true;
				}
				if (!Input.GetMouseButton(0)) {
					scrollDown = false;
					scrollYMomentum = scrollYPMouse - pbs.mousePos.y;
					if (scrollYMomentum<-10f) {
						scrollYMomentum = -10f;
					}
					if (scrollYMomentum>10f) {
						scrollYMomentum = 10f;
					}
				}
				if (scrollDown) {
					scrollY = scrollYP + ((scrollStartY - pbs.mousePos.y));		
				   
					scrollYPMouse = pbs.mousePos.y;	
				}
			}
			
			if (!scrollDown) {
				scrollY += scrollYMomentum;
			}
			if (scrollY>0f) {
				scrollY = 0f;
			}
			if (scrollY<-scrollLimit) {
				scrollY = -scrollLimit;
			}
			scrollYMomentum*=0.9f;
			break;
		case MenuControl.Menus.CAPITAL_PROJECTS_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.CAPITAL_PROJECTS_MENU);
			}
			
			// The hit boxes are in bottom-up pixels and cover the buttons drawCapitalProjectsMenu
			// places from 20 to 80 scaled pixels above the menu's bottom.
			float yy = menuYPosStop + menuYPos[0] + 20f*yoff;
			float xx = (menuXPos + menuWidth * 0.5f - 230f * xoff);
			
			// With a project available, the left box starts the potential project and the right
			// one cancels.
			if (pbs.cpc.projectAvailable) {
				xx = (menuXPos + menuWidth * 0.5f - 230f * xoff);
				if (testAreaTapped(xx, yy, 160f*xoff, 80f*yoff)) {
					closeMenu(MenuControl.Menus.CAPITAL_PROJECTS_MENU);
					pbs.cpc.startCapitalProject(pbs.cpc.potentialProject);
					Debug.Log("Start cap proj");
				}
				xx = (menuXPos + menuWidth * 0.5f + 70f * xoff);
				if (testAreaTapped(xx, yy, 160f*xoff, 80f*yoff)) {
					closeMenu(MenuControl.Menus.CAPITAL_PROJECTS_MENU);
				}
			} else {
				// With no project available there is one centred button. If the project is
				// unaffordable it also opens the coins menu.
				xx = (menuXPos + menuWidth * 0.5f - 80f * xoff);
				if (testAreaTapped(xx, yy, 160f*xoff, 80f*yoff)) {
					closeMenu(MenuControl.Menus.CAPITAL_PROJECTS_MENU);
					if (!pbs.cpc.projectAffordable) {
						pbs.hudcontrol.activateCoinsMenu();
					}
				}
			}
			break;
			
		case MenuControl.Menus.BANK_BALANCE_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawBankBalanceMenu();
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.BANK_BALANCE_MENU);
			}
			// The bank menu also closes on a tap on capitalProjectsCancelButton's inset.
			if (pbs.hudcontrol.testIconTapped(capitalProjectsCancelButton)) {
				closeMenu(MenuControl.Menus.BANK_BALANCE_MENU);
			}
			break;
		case MenuControl.Menus.TUTORIAL_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			if (delayBeforeInput<Time.time) {
				if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
					closeMenu(MenuControl.Menus.TUTORIAL_MENU);
					pbs.tutorialControl.setDelayBeforeNextTutorial(2);
				}
				xx = menuXPos + menuWidth * 0.5f - 80f * xoff;
				yy = menuYPosStop + menuYPos[0] + 20f*yoff;
				if (testAreaTapped(xx, yy, 160f*xoff, 80f*yoff)) {
					// On the Facebook tutorial page the button starts a login and leaves the menu
					// open. Any tap on it delays the next tutorial by 2.
					if (pbs.tutorialControl.tutorialTitle == "Facebook") {
						Debug.Log("Tap Log into FB");
						pbs.fb.initFB(true);
					} else {
						closeMenu(MenuControl.Menus.TUTORIAL_MENU);
					}
					pbs.tutorialControl.setDelayBeforeNextTutorial(2);
				}
			}
			break;
			
		case MenuControl.Menus.REVIEW_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.REVIEW_MENU);
			}
			
			if (pbs.hudcontrol.testMouseOverArea((int)(Screen.width / 2), (int)(Screen.height / 2), menuWidth, menuHeight) && Input.GetMouseButton(0) || scrollDown) {
				if (!scrollDown) {
					scrollStartY = pbs.mousePos.y;
					scrollYP = scrollY;
					scrollDown = true;
				}
				if (!Input.GetMouseButton(0)) {
					scrollDown = false;
					scrollYMomentum = scrollYPMouse - pbs.mousePos.y;
					if (scrollYMomentum<-10f) {
						scrollYMomentum = -10f;
					}
					if (scrollYMomentum>10f) {
						scrollYMomentum = 10f;
					}
				}
				if (scrollDown) {
					scrollY = scrollYP + ((scrollStartY - pbs.mousePos.y));		
				   
					scrollYPMouse = pbs.mousePos.y;	
				}
			}
			
			if (!scrollDown) {
				scrollY += scrollYMomentum;
			}
			if (scrollY>0f) {
				scrollY = 0f;
			}
			if (scrollY<-scrollLimit) {
				scrollY = -scrollLimit;
			}
			scrollYMomentum*=0.9f;
			break;
		
		case MenuControl.Menus.ADOPTION_WOMAN_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawAdoptionWomanMenu();
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.ADOPTION_WOMAN_MENU);
				menuOpenPending = MenuControl.Menus.TOWNHALL_MENU;
			}
			if (pbs.hudcontrol.testIconTapped(adoptionCancelButton)) {
				closeMenu(MenuControl.Menus.ADOPTION_WOMAN_MENU);
				menuOpenPending = MenuControl.Menus.TOWNHALL_MENU;
			}
			if (pbs.hudcontrol.testIconTapped(adoptionConfirmButton)) {
				// The adoption only goes ahead if spendCoins accepts 200 coins. Otherwise the menu
				// stays open.
				if (pbs.hudcontrol.spendCoins(200)) {
					pbs.initAdoptionWoman(true);
					closeMenu(MenuControl.Menus.ADOPTION_WOMAN_MENU);
					menuOpenPending = MenuControl.Menus.TOWNHALL_MENU;
				}
			
			}
			break;
		case MenuControl.Menus.SUCCESSOR_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawSuccessorMenu();
			// The exit hot spot and the confirm button both close the menu and start the
			// succession.
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.SUCCESSOR_MENU);
				pbs.resetMouse();
				pbs.mayorAdoptionControl.initSuccession();
			}
			if (pbs.hudcontrol.testIconTapped(adoptionConfirmButton)) {
				closeMenu(MenuControl.Menus.SUCCESSOR_MENU);
				pbs.resetMouse();
				pbs.mayorAdoptionControl.initSuccession();
			}
			break;

		case MenuControl.Menus.ORDINANCE_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			menuTextures[0].enabled = true;
				
			menuYPos[0] = Mathf.Lerp(menuYPos[0], 0f , 0.2f);
			
			drawOrdinanceMenu();
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[0] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				closeMenu(MenuControl.Menus.ORDINANCE_MENU);
				menuOpenPending = MenuControl.Menus.TOWNHALL_MENU;
			}
		
			break;
		
		case MenuControl.Menus.SCREENSHOT_MENU:
			menuYPosStop = (Screen.height - menuHeight) / 2;
			// The screenshot menu uses its own offset slot and background and is 10% taller than
			// the others.
			menuTextures[(int)menuOpen].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[(int)menuOpen], menuWidth, (menuHeight*1.1f));
			
			menuTitle.pixelInset = new Rect(menuXPos + (menuWidth - uiTitleWidth) * 0.5f, menuYPosStop + menuYPos[(int)menuOpen] + menuHeight - 54f * yoff, uiTitleWidth, uiTitleHeight);
			// The preview is 45% of the captured backdrop's size, with the height cut to 40% on
			// iPad.
			float pw = pbs.captureScreenShot.screenBackdropCapture.width * 0.45f;
			float ph = pbs.captureScreenShot.screenBackdropCapture.height * 0.45f;
			if (pbs.getIsIpad()) {
				ph = pbs.captureScreenShot.screenBackdropCapture.height * 0.4f;
			}
			screenShot.pixelInset = new Rect(menuXPos + (menuWidth - pw) / 2f, menuYPosStop + menuYPos[(int)menuOpen] + 190f*yoff, pw, ph);
			screenShotFrame.pixelInset = new Rect(menuXPos + (menuWidth - pw) / 2f - 8f*xoff, menuYPosStop + menuYPos[(int)menuOpen] + 190f*yoff- 8f*yoff, pw+16f*xoff, ph+16f*yoff);
			facebookButton.pixelInset = new Rect(menuXPos + (menuWidth - facebookButtonWidth) * 0.25f, menuYPosStop + menuYPos[(int)menuOpen] + 20f*yoff, facebookButtonWidth, facebookButtonHeight);
			twitterButton.pixelInset = new Rect(menuXPos + (menuWidth - facebookButtonWidth) * 0.75f, menuYPosStop + menuYPos[(int)menuOpen] + 20f*yoff, facebookButtonWidth, facebookButtonHeight);
			
			enterMessageY = menuYPosStop + menuYPos[(int)menuOpen] + 170f*yoff;
			
			// While a popup is up the layout above still follows the offset, but taps and posting
			// checks wait.
			if (popupMenuOn) {
				return;
			}
			
			if (testAreaTapped(menuXPos + menuExitOffsetX, menuYPosStop + menuYPos[(int)menuOpen] + menuExitOffsetY, menuExitSizeX, menuExitSizeY)) {
				menuOpen = MenuControl.Menus.NO_MENU;
				menuClose = MenuControl.Menus.SCREENSHOT_MENU;
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
				postToTwitter = false;
				postToFacebook = false;
				busyOn = false;
			} else {
				// While the on-screen keyboard is visible, posting state and the slide animation
				// are both paused.
				if (TouchScreenKeyboard.visible) {
					return;
				}
				if (!postToFacebook && !postToTwitter) {
					facebookButton.gameObject.SetActive(true);
					twitterButton.gameObject.SetActive(true);
				}
				// A result of 0 means the post is still running, so the spinner and status text
				// show and both buttons hide. A result of 2 keeps the success text, and any other
				// result hides the text and shows the buttons again.
				if (postToFacebook) {
					if (pbs.fb.getFBResult()==0) {
						busyOn = true;
						postingToFacebook.gameObject.SetActive(true);
						postingToFacebook.text = pbs.dialogControl.dt.postingToFacebook;
						postingToFacebook.pixelOffset = new Vector2(Screen.width / 2, menuYPosStop + menuYPos[(int)menuOpen] + 80f*yoff); 
						
						facebookButton.gameObject.SetActive(false);
						twitterButton.gameObject.SetActive(false);
						return;
					} else {
						busyOn = false;
						if (pbs.fb.getFBResult() ==2) {
							postingToFacebook.text = pbs.dialogControl.dt.screenShotPosted;
						}
						if (pbs.fb.getFBResult() != 2) {
							postingToFacebook.gameObject.SetActive(false);
							facebookButton.gameObject.SetActive(true);
							twitterButton.gameObject.SetActive(true);
						}
					}
				}
				
				if (postToTwitter) {
					if (pbs.twitter.getTwitterResult()==0) {
						busyOn = true;
						postingToFacebook.gameObject.SetActive(true);
						postingToFacebook.text = pbs.dialogControl.dt.postingToTwitter;
						postingToFacebook.pixelOffset = new Vector2(Screen.width / 2, menuYPosStop + menuYPos[(int)menuOpen] + 80f*yoff); 
						twitterButton.gameObject.SetActive(false);
						facebookButton.gameObject.SetActive(false);
						return;
					} else {
						busyOn = false;
						if (pbs.twitter.getTwitterResult() ==2) {
							postingToFacebook.text = pbs.dialogControl.dt.screenShotPosted;
						}
						if (pbs.twitter.getTwitterResult() != 2) {
							postingToFacebook.gameObject.SetActive(false);
							facebookButton.gameObject.SetActive(true);
							twitterButton.gameObject.SetActive(true);
						}
					}
				}
				// The slide toward 0 only moves on calls that get past the posting checks, so the
				// menu does not move while a post is running.
				screenShot.texture = pbs.captureScreenShot.screenBackdropCapture;
				menuTextures[(int)menuOpen].enabled = true;
					
				menuYPos[(int)menuOpen] = Mathf.Lerp(menuYPos[(int)menuOpen], 0f, 0.2f);
				
				// The posting message is taken from the text area that drawScreenShotMenu edits.
				if (facebookButton.gameObject.activeSelf && pbs.hudcontrol.testIconTapped(facebookButton,16)) {
					pbs.fb.initFBWithScreenshot(message);
					postToFacebook = true;
				}
				if (twitterButton.gameObject.activeSelf && pbs.hudcontrol.testIconTapped(twitterButton,16)) {
					pbs.twitter.initTwitterWithScreenshot(message);
					postToTwitter = true;
				}
			}
			break;
		}
		
		// Second switch: slides the closing menu toward -Screen.height. Once it is within 32
		// pixels of hidden, it clears menuClose and promotes any queued menu with the slide-out
		// sound.
		switch (menuClose) {
		case MenuControl.Menus.SCREENSHOT_MENU:
			// The screenshot panel is redrawn each call while closing, and the posting flags are
			// cleared so a reopened menu starts idle.
			menuYPos[(int)menuClose] = Mathf.Lerp(menuYPos[(int)menuClose], -Screen.height, 0.2f);
			menuTextures[(int)menuClose].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[(int)menuClose], menuWidth, (menuHeight));
			screenShot.pixelInset = new Rect(menuXPos + menuWidth / 4f, menuYPosStop + menuYPos[(int)menuClose] + 190f*yoff, menuWidth / 2f, menuHeight / 2f);
			menuTextures[(int)menuClose].enabled = true;
			menuTitle.pixelInset = new Rect(menuXPos + (menuWidth - uiTitleWidth) * 0.5f, menuYPosStop + menuYPos[(int)menuClose] + menuHeight - 54f * yoff, uiTitleWidth, uiTitleHeight);
			facebookButton.pixelInset = new Rect(menuXPos + (menuWidth - facebookButtonWidth) * 0.5f, menuYPosStop + menuYPos[(int)menuClose] + 40f*yoff, facebookButtonWidth, facebookButtonHeight);
			twitterButton.pixelInset = new Rect(menuXPos + (menuWidth - facebookButtonWidth) * 0.75f, menuYPosStop + menuYPos[(int)menuClose] + 40f*yoff, facebookButtonWidth, facebookButtonHeight);
			screenShotFrame.pixelInset = new Rect(menuXPos + menuWidth / 4f - 8f*xoff, menuYPosStop + menuYPos[(int)menuClose] + 190f*yoff - 8f*yoff, menuWidth / 2f + 16f*xoff, menuHeight / 2f + 16f*yoff);
			postingToFacebook.gameObject.SetActive(false);
			facebookButton.gameObject.SetActive(true);
			postToTwitter = false;
			postToFacebook = false;
			
			enterMessageY = menuYPosStop + menuYPos[(int)menuClose] + 170f*yoff; 
			
			// Once the menu is hidden, the preview and its frame are moved far off screen so no
			// leftover GUITexture shows.
			if (menuYPos[(int)menuClose] < -Screen.height+32) {
				screenShot.pixelInset = new Rect(menuXPos + menuWidth / 4f, -10000, menuWidth / 2f, menuHeight / 2f);
				screenShotFrame.pixelInset = new Rect(menuXPos + menuWidth / 4f - 8f*xoff, -10000f, menuWidth / 2f + 16f*xoff, menuHeight / 2f + 16f*yoff);
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.COINS_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		// These menus only share offset slot 0. OnGUI draws them while they close, so only the
		// offset needs updating here.
		case MenuControl.Menus.SUPPORT_MENU:
		case MenuControl.Menus.FACEBOOK_MENU:
		case MenuControl.Menus.FOOD_MENU:
		case MenuControl.Menus.FIVE_OCLOCK_TEST_MENU:
		case MenuControl.Menus.TOWN_BEAUTY_MENU:
		case MenuControl.Menus.FACEBOOK_LINKED_MENU:
		case MenuControl.Menus.TIME_CHEAT_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.SETTINGS_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			// Menus laid out through GUITexture insets must be laid out again on each close call,
			// or they would stop moving with the offset.
			drawSettingsMenu();
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		// Resets the shared resting Y to 100 scaled pixels while this case runs.
		case MenuControl.Menus.POPUP_MENU:
			menuYPosStop = (100f*yoff);
			
			menuYPos[(int)menuClose] = Mathf.Lerp(menuYPos[(int)menuClose], -Screen.height, 0.2f);
			
			if (menuYPos[(int)menuClose] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.TOWNHALL_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawTownHallMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				// The town hall and the menus below turn the HUD back on when they finish closing.
				// Pause, coins, settings, popup, ordinance, screenshot and the online-status menus
				// do not.
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.PREVIOUS_MAYORS_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		
		case MenuControl.Menus.TOWN_STATS_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.HELP_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.CAPITAL_PROJECTS_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.BANK_BALANCE_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawBankBalanceMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.TUTORIAL_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.REVIEW_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.ADOPTION_WOMAN_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawAdoptionWomanMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.SUCCESSOR_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawSuccessorMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				pbs.hudcontrol.turnOnHUD();
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.PAUSE_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawPauseMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		case MenuControl.Menus.ORDINANCE_MENU:
			menuYPos[0] = Mathf.Lerp(menuYPos[0], -Screen.height, 0.2f);
			drawOrdinanceMenu();
			
			if (menuYPos[0] < -Screen.height+32) {
				menuClose = MenuControl.Menus.NO_MENU;
				
				if (menuOpenPending != MenuControl.Menus.NO_MENU) {
						menuOpen = menuOpenPending;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
						menuOpenPending = MenuControl.Menus.NO_MENU;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Starts the slide-out of the given menu and clears the HUD's active menu. It leaves
	/// menuOpenPending alone, so callers that want a follow-up menu set it after this call.
	/// </summary>
	private void closeMenu(Menus menu) {
		menuOpen = MenuControl.Menus.NO_MENU;
		menuClose = menu;
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
		pbs.hudcontrol.menuActivated = -1;
		pbs.resetMouse();
	}
	private void drawPauseMenu() {
		// Lays out a 2x2 grid of 220-wide cells, offset -230 and +10 from the centre so a 20-pixel
		// gap sits in the middle. Y values are bottom-up, so the row at +230 is the top row.
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
		float xx = menuXPos + menuWidth * 0.5f - 113f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		pauseMenuMenuTitle.pixelInset = new Rect(xx,yy,226f*xoff,48*yoff);
		pauseMenuMenuTitle.enabled = true;
	
		xx = menuXPos + menuWidth * 0.5f - 230f * xoff;
		yy = menuYPosStop + menuYPos[0 ] + 230f*yoff;
		pauseMenuSettingsButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		pauseMenuSettingsButton.enabled = true;
		pauseMenuSettingsIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		pauseMenuSettingsIcon.enabled = true;
		pauseMenuSettingsTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		pauseMenuSettingsTitle.enabled = true;
		
		xx = menuXPos + menuWidth * 0.5f + 10f * xoff;
		yy = menuYPosStop + menuYPos[0 ] + 230f*yoff;
		pauseMenuCoinsButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		pauseMenuCoinsButton.enabled = true;
		
		pauseMenuCoinsIcon.pixelInset = new Rect(xx-16f*xoff,yy+20f*yoff,256f*xoff,128*yoff);
		pauseMenuCoinsIcon.enabled = true;
		pauseMenuCoinsTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		pauseMenuCoinsTitle.enabled = true;
		
		xx = menuXPos + menuWidth * 0.5f - 230f * xoff;
		yy = menuYPosStop + menuYPos[0] + 20f*yoff;
		pauseMenuHelpButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		pauseMenuHelpButton.enabled = true;
		pauseMenuHelpIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		pauseMenuHelpIcon.enabled = true;
		pauseMenuHelpTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		pauseMenuHelpTitle.enabled = true;
		
		xx = menuXPos + menuWidth * 0.5f + 10f * xoff;
		yy = menuYPosStop + menuYPos[0] + 20f*yoff;
		pauseMenuSocialButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		pauseMenuSocialButton.enabled = true;
		pauseMenuSocialIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		pauseMenuSocialIcon.enabled = true;
		pauseMenuSocialTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		pauseMenuSocialTitle.enabled = true;
	}
	
	/// <summary>
	/// Shows mes in the coins menu for time seconds. drawCoinsMenu and updateMenuUI both read the
	/// timeout.
	/// </summary>
	private void setRestoreMessage(string mes, float time) {
		restoreMessage = mes;
		restoreMessageTimeout = Time.time + time;
		restoreMessageOn = true;
	}
	
	private void drawCoinsMenu() {
		menuYPosStop = (Screen.height - menuHeight) / 2;
		// OnGUI measures from the top, so the menu's top edge is Screen.height minus its bottom-up
		// top. On a 720-high screen with yoff 1.2, the height is 614.88 and the resting bottom
		// 52.56, giving 52.56.
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		float posY = 0f;
		float posX;
		int i;
		
		Rect r = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (r, menuTextures[0].texture);
		
		r = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 48*yoff);
		GUI.DrawTexture (r, coinsMenuTitle.texture);
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.fontSize = (int)(30f*xoff);
		
		// A restore message or a running purchase replaces the whole grid, so no purchaseCoords
		// are refreshed while either is showing.
		if (restoreMessageOn && restoreMessageTimeout > Time.time) {
			r = new Rect(Screen.width/2, yoffset+200f*yoff, 0, 0);
			guiStyle.fontSize = (int)(28f*xoff);
			guiStyle.normal.textColor = new Color(1f,1f,1f,1f);
			GUI.Label(r,restoreMessage,guiStyle);
			return;
		}
		if (pbs.iapControl.purchaseInProgress) {
			r = new Rect(Screen.width/2, yoffset+200f*yoff, 0, 0);
			guiStyle.fontSize = (int)(28f*xoff);
			guiStyle.normal.textColor = new Color(1f,1f,1f,1f);
			GUI.Label(r,"\nPurchase In Progress\n\nPlease Wait...",guiStyle);
			return;
		}
		
		r = new Rect(menuXPos+menuWidth - 8f*xoff, yoffset + menuHeight / 2 - 20f*yoff, 160f*xoff, 80f*yoff);
		
		GUI.DrawTexture (r, restorePurchases);
		
		
		// The slots are drawn in a clipped group, so rows scrolled outside the 410 scaled pixel
		// band are not visible.
		GUI.BeginGroup(new Rect(0, yoffset + 80f*yoff, Screen.width, 410f*yoff));
		
		float yy = 0 * yoff;
		float xx = -340f*xoff;
		int count = 0;
		
		for (i=0;i<8;i++) {
			// Slots run three to a row, 224 scaled pixels apart from -340 of centre; each new row
			// lowers by 200. Subtracting the negative yy from scrollY moves later rows down.
			posX = Screen.width / 2+ xx;
			posY = scrollY - yy;
			
			GUI.color = new Color (1f,1f,1f,1f);
			
			r = new Rect(posX, posY, 220f*xoff, 200f*yoff);
			// Each slot's box is saved in bottom-up coordinates for testAreaTapped2, including
			// slots 6 and 7 when they are owned and not drawn.
			purchaseCoords[i*4] = posX;
			purchaseCoords[i*4+1] = Screen.height -posY - 320*yoff;
			purchaseCoords[i*4+2] = r.width;
			purchaseCoords[i*4+3] = r.height;
			
			if (i == 6 && PreviewLabs.PlayerPrefs.GetBool("LuckyCharm")) {
				//don't add button
			} else if (i == 7 && PreviewLabs.PlayerPrefs.GetBool("Broker")) {
			
			} else {
				GUI.DrawTexture(r, coinsMenuButtons[0].texture);
				// Slot 0 and the two unlocks use a 100-wide icon. The other coin packs use a
				// 200-wide one.
				if (i == 0 || i >= 6) {
					r = new Rect(posX+62f*xoff, posY + 50f*yoff, 100f*xoff, 100f*yoff);
				} else {
					r = new Rect(posX+12f*xoff, posY + 50f*yoff, 200f*xoff, 100f*yoff);
				}
				
				GUI.DrawTexture(r, coinsIcons[i]);
				// Headings and prices are only drawn for slots the purchase controller has amounts
				// for. The heading is drawn black 2 pixels lower right, then white on top, for a
				// shadow.
				if (i < (int)(pbs.iapControl.coinAmounts.Length)) {
					GUI.color = new Color (0f,0f,0f,1f);
					r = new Rect(posX+110f*xoff, posY + 10f*yoff, 0, 60f);
					GUI.Label(r, "" + pbs.iapControl.coinHeadings[i], guiStyle);
					GUI.color = new Color (1f,1f,1f,1f);
					r = new Rect(posX+108f*xoff, posY + 8f*yoff, 0, 60f);
					GUI.Label(r, "" + pbs.iapControl.coinHeadings[i], guiStyle);
					GUI.color = new Color (0f,0f,0f,1f);
					r = new Rect(posX+110f*xoff, posY + 156f*yoff, 0, 60f);
					GUI.Label(r, "" + pbs.iapControl.coinCosts[i], guiStyle);
				}
			}
			
			
			xx += 224f*xoff;
			count++;
			if (count == 3) {
				count = 0;
				xx = -340f*xoff;
				yy -= 200f*yoff;
			}
		}
		GUI.EndGroup();
		// The scroll range is fixed at 300 scaled pixels rather than measured from the content.
		scrollLimit = 300f*yoff;
	}
	
	private void drawTownHallMenu() {
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		float xx = menuXPos + menuWidth * 0.5f - 200f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		townHallMenuTitle.pixelInset = new Rect(xx,yy,400f*xoff,48*yoff);
		townHallMenuTitle.enabled = true;
		
		
		xx = menuXPos + menuWidth * 0.5f - 230f * xoff;
		yy = menuYPosStop + menuYPos[0 ] + 230f*yoff;
		townHallStatsButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		townHallStatsButton.enabled = true;
		
		townHallStatsIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		townHallStatsIcon.enabled = true;
		townHallStatsTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		townHallStatsTitle.enabled = true;
		
		xx = menuXPos + menuWidth * 0.5f + 10f * xoff;
		yy = menuYPosStop + menuYPos[0 ] + 230f*yoff;
		townHallTownButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		townHallTownButton.enabled = true;
		
		townHallTownIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		townHallTownIcon.enabled = true;
		townHallTownTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		townHallTownTitle.enabled = true;
		
		// Until the adoption woman has appeared, the ordinances button is centred alone on the
		// lower row and the adoption cell is not laid out.
		if (PreviewLabs.PlayerPrefs.GetBool("AdoptionWomanBeen")) {
			xx = menuXPos + menuWidth * 0.5f - 230f * xoff;
		} else {
			xx = menuXPos + menuWidth * 0.5f - 110f * xoff;
		}
		yy = menuYPosStop + menuYPos[0] + 20f*yoff;
		townHallOrdinancesButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
		townHallOrdinancesButton.enabled = true;
		townHallOrdinancesIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
		townHallOrdinancesIcon.enabled = true;
		townHallOrdinancesTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
		townHallOrdinancesTitle.enabled = true;
		if (PreviewLabs.PlayerPrefs.GetBool("AdoptionWomanBeen")) {
			xx = menuXPos + menuWidth * 0.5f + 10f * xoff;
			yy = menuYPosStop + menuYPos[0] + 20f*yoff;
			townHallAdoptionButton.pixelInset = new Rect(xx,yy,220f*xoff,200*yoff);
			townHallAdoptionButton.enabled = true;
			townHallAdoptionIcon.pixelInset = new Rect(xx+46f*xoff,yy+20f*yoff,128f*xoff,128*yoff);
			townHallAdoptionIcon.enabled = true;
			townHallAdoptionTitle.pixelInset = new Rect(xx+8f*xoff,yy+170f*yoff,200f*xoff,25*yoff);
			townHallAdoptionTitle.enabled = true;
		}
	}
	
	private void drawTutorialMenu() {
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
	
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 150f * xoff, yoffset, 300f*xoff, 48*yoff);
		GUI.DrawTexture (titleRect, tutorialTitleTexture);
		
		menuRect = new Rect(menuXPos + 32f*xoff, yoffset+40f*yoff ,128*xoff, 224*yoff);
		// The portrait is drawn at a fixed size at the menu's left. The first help icon uses a
		// negative width, which mirrors it horizontally.
		GUI.DrawTexture (menuRect, pbs.mrsMottershead.headdir);
			
		if (pbs.tutorialControl.tutorialHelpIcon != null) {
			menuRect = new Rect(menuXPos + menuWidth - 50f*xoff, yoffset+140f*yoff ,-108*xoff, 108*yoff);
			GUI.DrawTexture (menuRect, pbs.tutorialControl.tutorialHelpIcon);
		}
		
		if (pbs.tutorialControl.tutorialHelpIcon2 != null) {
			menuRect = new Rect(menuXPos + menuWidth - 250f*xoff, yoffset+80f*yoff ,108*xoff, 108*yoff);
			GUI.DrawTexture (menuRect, pbs.tutorialControl.tutorialHelpIcon2);
		}
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		yoffset += 90f*yoff;
		
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(menuXPos + menuWidth / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(38f*xoff);
		GUI.Label(menuRect,pbs.tutorialControl.tutorialTitle,guiStyle);
		yoffset += 60f*yoff;
		
		menuRect = new Rect(menuXPos + menuWidth / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(34f*xoff);
		GUI.Label(menuRect,pbs.tutorialControl.tutorialSubTitle,guiStyle);
		yoffset += 60f*yoff;
		
		menuRect = new Rect(menuXPos + menuWidth / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(26f*xoff);
		GUI.Label(menuRect,pbs.tutorialControl.tutorialText,guiStyle);
		
		float yy;
		float xx;
		
		// On the Facebook page the button is a login image. On other pages it is the OK texture.
		// The rectangle is stored in capitalProjectsConfirmButton.pixelInset, changed from
		// bottom-up to top-down coordinates.
		if (pbs.tutorialControl.tutorialTitle == "Facebook") {
			xx = (menuXPos + menuWidth * 0.5f - 100f * xoff);
			yy = menuYPosStop + menuYPos[0] + 70f*yoff;
			capitalProjectsConfirmButton.pixelInset = new Rect(xx, Screen.height - yy, 200f*xoff, 50f*yoff);
			GUI.DrawTexture (capitalProjectsConfirmButton.pixelInset, fbLogin);
		} else {
			xx = (menuXPos + menuWidth * 0.5f - 80f * xoff);
			yy = menuYPosStop + menuYPos[0] + 70f*yoff;
			capitalProjectsConfirmButton.pixelInset = new Rect(xx, Screen.height - yy, 160f*xoff, 50f*yoff);
			GUI.DrawTexture (capitalProjectsConfirmButton.pixelInset, buttons[3]);
		}
	}
	
	/// <summary>
	/// Rebuilds the checklist from scratch. The count is reset first, so while the tutorial runs,
	/// or before it has started, the list stays empty.
	/// </summary>
	public void createReviewList() {
		reviewListTot = 0;
		if (pbs.mrsMottershead.tutorialOn || PreviewLabs.PlayerPrefs.GetInt("TutorialPhase") == 0) {
			return;
		}
		
		// The swarm type picks the verb: types up to 3 say Capture and higher ones say Find. The
		// reward is shown in coins.
		if (pbs.swarmTotal>0) {
			if (pbs.swarmType <=3) {
				reviewList[reviewListTot] = "Capture "+pbs.dialogControl.dt.getDailyEventName(pbs.swarmType)+" for "+pbs.swarmReward+" coin bonus.";
				reviewListTot++;
			} else {
				reviewList[reviewListTot] = "Find "+pbs.dialogControl.dt.getDailyEventName(pbs.swarmType)+" for "+pbs.swarmReward+" coin bonus.";
				reviewListTot++;
			}
		}
		// Each NPC can add two lines, one for a pending delivery and one for a favour asked today
		// that is not yet done.
		for (int i=0;i<pbs.totalNPCs;i++) {
			NPCControl npcc2 = pbs.otherCharacters[i].GetComponent<NPCControl>();
			if (npcc2.taskObject >=0) {
				reviewList[reviewListTot] = "Deliver "+pbs.hudcontrol.getObjectStringID((int)npcc2.taskType, npcc2.taskObject)+ " to "+npcc2.characterName+".";
				reviewListTot++;
			}
			if (npcc2.favourAskedToday && !npcc2.favourAskedTodayComplete) {
				reviewList[reviewListTot] = "Find "+pbs.hudcontrol.getObjectStringID((int)npcc2.favourType, npcc2.favourObject)+ " for "+npcc2.characterName+".";
				reviewListTot++;
			}
		}
		
		if (pbs.tutorialControl.getToolsRemaining()>0) {
			reviewList[reviewListTot] = "Find remaining tools.";
			reviewListTot++;
		}
		// Tutorial points 13, 18 and 19 mark house progress. With 13 done and 18 not, the line
		// depends on whether the collected lumber equals the amount needed.
		if (pbs.tutorialControl.getTutorialPointCompleted(13) && !pbs.tutorialControl.getTutorialPointCompleted(18)) {
			if (pbs.hudcontrol.getTotalLumber() == pbs.tutorialControl.getTotalLumberNeeded()) {
				reviewList[reviewListTot] = "Get house deed from Town Hall.";
				reviewListTot++;
			} else {
				reviewList[reviewListTot] = "Chop down trees to build house.";
				reviewListTot++;
			}
		}
		
		if (pbs.tutorialControl.getTutorialPointCompleted(13) && pbs.tutorialControl.getTutorialPointCompleted(18) && !pbs.tutorialControl.getTutorialPointCompleted(19)) {
			reviewList[reviewListTot] = "Get house deed from Town Hall.";
			reviewListTot++;
		}
		if (pbs.tutorialControl.getTutorialPointCompleted(13) && pbs.tutorialControl.getTutorialPointCompleted(18) && pbs.tutorialControl.getTutorialPointCompleted(19) && pbs.tfc.getPlayerBuildingPlot() == null) {
			reviewList[reviewListTot] = "Use house deed to build home.";
			reviewListTot++;
		}
	
		// A plot that is still building gives one wait line. The wording depends on whether the
		// FirstConstruction counter is above zero.
		if (pbs.tfc.getPlayerBuildingPlot() != null) {
			BuildingPlotControl bpc = pbs.tfc.getPlayerBuildingPlot().GetComponent<BuildingPlotControl>();
			if (!bpc.constructionComplete) {
				if (PreviewLabs.PlayerPrefs.GetInt("FirstConstruction") >0) {
					reviewList[reviewListTot] = "Wait for house construction.";
				}else {
					reviewList[reviewListTot] = "Wait for house expansion.";
				}
				reviewListTot++;
			}
		}
		if (PreviewLabs.PlayerPrefs.GetBool("Lottery")) {
			reviewList[reviewListTot] = "Lottery at 7:00 p.m. tonight.";
			reviewListTot++;
		}
		
	}
	
	private void drawSupportMenu() {
		float howBigX = menuHeight + 32*yoff;
		// When Facebook setup is done, the login block is left out, and hideBits adds 20 scaled
		// pixels before each of four rows to spread the rest.
		bool fbd = PreviewLabs.PlayerPrefs.GetBool("FBDONE");
		float hideBits = 0;
		
		if (fbd) {
			hideBits = 20f*yoff;
		}
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, supportTitle);
		yoffset += 66*yoff;
		yoffset += hideBits;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		
		guiStyle.fontSize = (int)(22f*xoff);
		menuRect = new Rect(Screen.width / 2,Screen.height - (menuYPosStop + menuYPos[0]) - 16*yoff,0,0);
		GUI.Label(menuRect,"Version:0.4.7:21/12/15",guiStyle);
		
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		yoffset += 30*yoff;
		
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(26f*xoff);
		GUI.Label(menuRect,""+pbs.socialAPIControl.getServerUUID(),guiStyle);
		// Each tappable row's top-down y is turned into a bottom-up y here, so updateMenuUI can
		// test a band around it.
		UUIDYPos = Screen.height - yoffset;
		yoffset += 30*yoff;
		
		yoffset += hideBits;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(22f*xoff);
		GUI.Label(menuRect,"If you need to contact support, please provide\nthe above number to them.",guiStyle);
		yoffset += 60*yoff;
		
		yoffset += hideBits;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(22f*xoff);
		GUI.Label(menuRect,"If you are stuck in the game, find help from\nother players on Facebook!",guiStyle);
		yoffset += 50*yoff;
		
		yoffset += hideBits;
		
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(26f*xoff);
		GUI.Label(menuRect,"https://www.facebook.com/examplepage",guiStyle);
		
		facebookLinkYPos = Screen.height - yoffset;
		
		yoffset += 50*yoff;
		
		yoffset += hideBits;
		
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		guiStyle.fontSize = (int)(26f*xoff);
		supportLinkYPos = Screen.height - yoffset;
		
		// With Facebook setup done, drawing stops here and facebookLoginYPos keeps its last value,
		// but updateMenuUI only tests it while that flag is unset.
		if (fbd) {
			return;
		}
		
		yoffset += 40f*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(22f*xoff);
		
		if (!Facebook.Unity.FB.IsLoggedIn) {
			GUI.Label(menuRect,"Log into Facebook to ensure secure backups of your game\nprogress or to restore the game from another device.",guiStyle);
		} else {
			GUI.Label(menuRect,"Logged Into Facebook", guiStyle);
		}
		yoffset += 60f*yoff;
		if (!Facebook.Unity.FB.IsLoggedIn) {
			titleRect = new Rect(Screen.width / 2 - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
			GUI.DrawTexture (titleRect, fbLogin);
			facebookLoginYPos = Screen.height - yoffset;
		} else {
			// When logged in, the login band is moved far below the screen so it can't be hit.
			facebookLoginYPos = -1000f;
		}
		if (!Facebook.Unity.FB.IsLoggedIn) {
			yoffset += 90f*yoff;
		} else {
			yoffset += 50f*yoff;
		}
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(28f*xoff);
		loadGameFromCloudYPos = Screen.height - yoffset;
	}
	
	private void drawFoodMenu() {
		int i;
		float howBigX = menuHeight;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		float xoffset = 0;
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 300f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, foodStatusTitle);
		
		yoffset+= 86*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(24f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperLeft;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		float yy = yoffset;
		// Six crops in two columns of three. Row spacing is 86 scaled pixels, and after the third
		// the y returns to the top and x moves 300 scaled pixels right. Only the first three crops
		// also show a harvestable count.
		for (i=0;i<6;i++) {
			guiStyle.fontSize = (int)(24f*xoff);
			guiStyle.normal.textColor = Color.white;
			titleRect = new Rect(menuXPos + 64*xoff+xoffset, yoffset, 64f*xoff, 64f*yoff);
			menuRect = new Rect(menuXPos + 140*xoff+xoffset, yoffset+20f*yoff, 0, 0);
		
			if (i >=3) {
				GUI.DrawTexture (titleRect, pbs.farmingControl.uiVegTextures[i]);
				GUI.Label(menuRect,pbs.farmingControl.getFruitAndVegNameUI(i) +"  X  "+ pbs.farmingControl.getTotalAvailableVegType(i), guiStyle);
			} else {
				GUI.DrawTexture (titleRect, pbs.farmingControl.uiVegTextures[i]);
				GUI.Label(menuRect,pbs.farmingControl.getFruitAndVegNameUI(i) +"  X  "+ pbs.farmingControl.getTotalAvailableVegType(i), guiStyle);
				
				menuRect = new Rect(menuXPos + 140*xoff+xoffset, yoffset+50f*yoff, 0, 0);
				guiStyle.fontSize = (int)(22f*xoff);
				guiStyle.normal.textColor = Color.yellow;
				GUI.Label(menuRect,"("+pbs.farmingControl.getTotalHarvestableVegType(i) + " harvestable)", guiStyle);
			}
			yoffset += 86*yoff;
			if (i == 2) {
				yoffset = yy;
				xoffset += 300*xoff;
			}
		}
		
		// One food source is needed for the player plus one for each NPC. With 4 NPCs that is 5;
		// with 9 available, 3 sold and 2 NPCs fed today, 14/5 gives 2 days in whole days.
		int totalFood = 1+1*pbs.totalNPCs;
		guiStyle.alignment = TextAnchor.UpperCenter;
		menuRect = new Rect(Screen.width / 2, yoffset+30f*yoff, 0, 0);
		int totalEaten = 0;
		for (i=0;i<pbs.totalNPCs;i++) {
			if (pbs.otherCharacters[i].GetComponent<NPCControl>().eatenToday>0) {
				totalEaten++;
			}
		}
		int totFood = pbs.farmingControl.getTotalAvailableVeg() + pbs.storeInteractionControl.getTotalSoldFood()+totalEaten;
		int daysOfFood = (pbs.farmingControl.getTotalAvailableVeg() + pbs.storeInteractionControl.getTotalSoldFood()+totalEaten)/totalFood;
		// Too little food gets a red warning. Otherwise the day count is worded in singular for 1
		// and with praise from 3 upward.
		if(totFood < totalFood) {
			guiStyle.fontSize = (int)(24f*xoff);
			guiStyle.normal.textColor = new Color(1f,0.5f,0.5f,1f);
			GUI.Label(menuRect, "There is insufficient food available for the town.\nWith this population, you should be have\nat least "+totalFood+" sources of food (including harvestable, or sold\nto the general store!)", guiStyle);
		} else {
			guiStyle.fontSize = (int)(26f*xoff);
			guiStyle.normal.textColor = Color.yellow;
			if (daysOfFood == 1) {
				GUI.Label(menuRect, "You have enough food to sustain\nthe town for "+daysOfFood+" day.", guiStyle);
			} else if (daysOfFood >= 3) {
				GUI.Label(menuRect, "You have enough food to sustain\nthe town for "+daysOfFood+" days.\nFood is abundant! Nice work!", guiStyle);
			} else {
				GUI.Label(menuRect, "You have enough food to sustain\nthe town for "+daysOfFood+" days.", guiStyle);
			}
		}
		
		
	}
	
	private void drawTownBeautyMenu() {
		int i;
		float howBigX = menuHeight;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		float xoffset = 0;
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 300f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, townBeautyTitle);
		
		yoffset+= 76*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(24f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperLeft;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		float yy = yoffset;
		
		// Four decorative plant textures fill the menu corners, using fixed indices into the plant
		// texture table.
		titleRect = new Rect(menuXPos + 30*xoff+xoffset, yoffset, 80f*xoff, 80f*yoff);
		GUI.DrawTexture (titleRect, pbs.plantControl.plantTextures[12]);
				
		titleRect = new Rect(menuXPos+menuWidth - 120*xoff+xoffset, yoffset, 80f*xoff, 80f*yoff);
		GUI.DrawTexture (titleRect, pbs.plantControl.plantTextures[13]);
		
		titleRect = new Rect(menuXPos + 30*xoff+xoffset, yoffset+menuHeight - 180*yoff, 80f*xoff, 80f*yoff);
		GUI.DrawTexture (titleRect, pbs.plantControl.plantTextures[15]);
		
		titleRect = new Rect(menuXPos+menuWidth -120*xoff+xoffset, yoffset+menuHeight - 180*yoff, 80f*xoff, 80f*yoff);
		GUI.DrawTexture (titleRect, pbs.plantControl.plantTextures[10]);
		
		int totalFood = 1+1*pbs.totalNPCs;
		
		yy += -20*yoff;
		
		guiStyle.alignment = TextAnchor.UpperCenter;
		menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0f, 0f);
		guiStyle.fontSize = (int)(28f*xoff);
		guiStyle.normal.textColor = new Color(1f,1f,1f,1f);
		GUI.Label(menuRect, "The town's beauty level is currently "+pbs.getTownBeauty()+"%", guiStyle);
		
		// A population of 10 or more is checked before full beauty, so a full town gets the
		// population message even at 100% beauty. Otherwise the next target comes from
		// pbs.getNextNPCTime.
		if( pbs.totalNPCs >=10) {
			yy+= 40*yoff;
			menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0f, 0f);
			GUI.Label(menuRect, "Congratulations on achieving the maximum\npopulation for your town!", guiStyle);
		} else if(pbs.getTownBeauty() >= 100) {
			yy+= 40*yoff;
			menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0f, 0f);
			GUI.Label(menuRect, "Congratulations on achieving the highest possible\nbeauty level for your town!", guiStyle);
		} else {
			yy+= 40*yoff;
			menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0f, 0f);
			GUI.Label(menuRect, "This needs to reach "+pbs.getNextNPCTime()+"% to encourage\nnew people to move in to the town.", guiStyle);
		}
		
		int totalEaten = 0;
		for (i=0;i<pbs.totalNPCs;i++) {
			if (pbs.otherCharacters[i].GetComponent<NPCControl>().eatenToday>0) {
				totalEaten++;
			}
		}
		int daysOfFood = (pbs.farmingControl.getTotalAvailableVeg() + pbs.storeInteractionControl.getTotalSoldFood()+totalEaten)/totalFood;
		
		yy += 80*yoff;
		menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0, 0);
		guiStyle.normal.textColor = new Color(1f,1f,0f,1f);
		if(pbs.getTownBeauty() >= 100 || pbs.totalNPCs >=10) {
			GUI.Label(menuRect, "You will need at least "+totalFood+" sources of food.\nto maintain the town's population levels.", guiStyle);
		} else {
			GUI.Label(menuRect, "You will also need at least "+totalFood+" sources of food.", guiStyle);
		}
		
		guiStyle.normal.textColor = new Color(0f,1f,0f,1f);
		
		yy += 60*yoff;
		menuRect = new Rect(Screen.width / 2, yy+50f*yoff, 0, 0);
		if(pbs.getTownBeauty() >= 100) {
			GUI.Label(menuRect, "You can maintain the town beauty by keeping\nthe town free from holes, garbage, weeds, dropped\nitems and grass. Adding new features and\nflowers and donating items to the museum\nwill all maintain the town beauty!", guiStyle);
		} else {
			GUI.Label(menuRect, "You can increase the town beauty by keeping\nthe town free from holes, garbage, weeds, dropped\nitems and grass. Adding new features and\nflowers and donating items to the museum\nwill all improve the town beauty!", guiStyle);
		}
	}
	
	private void drawFacebookMenu() {
		
		float howBigX = menuHeight+32f*yoff;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		// The screen is dimmed to 80% black while the mayor adoption screen is up.
		if (pbs.mayorAdoptionControl.mayorAdoptionScreenOn) {
			GUI.color = new Color(0f,0f,0f,0.8f);
	 		Rect fadeRect = new Rect(0f, 0f, Screen.width, Screen.height);
			GUI.DrawTexture(fadeRect, pbs.hudcontrol.fadeImage);
		}
		GUI.color = new Color(1f,1f,1f,1f);
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, supportTitle);
		yoffset += 86*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		
		yoffset += 30*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(28f*xoff);
		// While restoring, the same wait text is shown in every case. Only the vertical advance
		// differs, 80 or 40 scaled pixels, depending on whether a last server save time is known.
		if (restoreGame) {
			
			yoffset += 40f*yoff;
			menuRect = new Rect(Screen.width / 2,yoffset,0,0);
			guiStyle.fontSize = (int)(36f*xoff);
			
			if (pbs.socialAPIControl.lastServerSaveTime != null) {
				String deviceOn = "\n";
				if (pbs.socialAPIControl.lastServerSaveDevice != null) {
					deviceOn = "\nOn Device "+pbs.socialAPIControl.lastServerSaveDevice;
				}
				if (restoreGameAfterFB) {
					GUI.Label(menuRect,"\n\nWe are restoring your Virtual Town.\n\nPlease wait.",guiStyle);
				} else {
					GUI.Label(menuRect,"\n\nWe are restoring your Virtual Town.\n\nPlease wait.",guiStyle);
				}
				yoffset += 80*yoff;
			} else {
				if (restoreGameAfterFB) {
					GUI.Label(menuRect,"\n\nWe are restoring your Virtual Town.\n\nPlease wait.",guiStyle);
				} else {
					GUI.Label(menuRect,"\n\nWe are restoring your Virtual Town.\n\nPlease wait.",guiStyle);
				}
				yoffset += 40*yoff;
			}
		} else {
			GUI.Label(menuRect,"Your game saves are now associated with your\nFacebook account.\n\nIf you wish to transfer your game progress\nto another device, log into Facebook from the\ngame on that device.\n\nYour original game will\nthen be restored.",guiStyle);
		}
		
		loadGameFromCloudYPos = Screen.height - yoffset;
		
		// The OK button, and the supportLinkYPos band updateMenuUI tests for it, exist only when
		// no restore is running.
		if (!restoreGame) {
			yoffset += 330f*yoff;
			
			float xx = menuXPos + menuWidth * 0.5f - 80f * xoff;
			
			capitalProjectsConfirmButton.pixelInset = new Rect(xx, yoffset, 160f*xoff, 50f*yoff);
			GUI.DrawTexture (capitalProjectsConfirmButton.pixelInset, buttons[3]);
			
			supportLinkYPos = Screen.height - yoffset;
		}
	}
	
	private void drawFacebookLinkedMenu() {
		
		float howBigX = menuHeight+32f*yoff;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		
		GUI.color = new Color(1f,1f,1f,1f);
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, supportTitle);
		yoffset += 86*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		
		yoffset += 30*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(28f*xoff);
		// The body text runs about 330 scaled pixels, so the OK button is placed that far below it
		// and its bottom-up position is kept for the hit test.
		GUI.Label(menuRect,"Your game saves are now associated with your\nFacebook account.\n\nIf you wish to transfer your game progress\nto another device, log into Facebook from the\ngame on that device.\n\nYou will then be asked if you wish to\nrestore your original game.",guiStyle);
			
		yoffset += 330f*yoff;
			
		float xx = menuXPos + menuWidth * 0.5f - 80f * xoff;
		capitalProjectsConfirmButton.pixelInset = new Rect(xx, yoffset, 160f*xoff, 50f*yoff);
		GUI.DrawTexture (capitalProjectsConfirmButton.pixelInset, buttons[3]);
		
		supportLinkYPos = Screen.height - yoffset;
	}
	
	private void drawScreenShotMenu() {
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		GUIStyle guiStyle2 = new GUIStyle();
		guiStyle2.fontSize = (int)(26f*xoff);
		guiStyle2.fontStyle = FontStyle.Normal;
		guiStyle2.normal.textColor = Color.white;
		guiStyle2.alignment = TextAnchor.UpperLeft;
		guiStyle2.font=pbs.hudcontrol.sFont;
		guiStyle2.wordWrap = true;
		
		// enterMessageY is recorded by updateMenuUI in bottom-up pixels and changed to GUI
		// top-down here. Nothing is drawn while the popup is up, so the text box cannot cover it.
		Rect r2 = new Rect(200f*xoff, Screen.height - enterMessageY, Screen.width-400f*xoff,80f*yoff);
		if (popupMenuOn) {
			return;
		}
		GUI.BeginGroup(r2);
		r2 = new Rect(0f, 0f, Screen.width-400f*xoff,80f*yoff);
		GUI.SetNextControlName("TextInput");
		GUI.color = new Color(0,0,0,0.5f);
		GUI.DrawTexture(r2, pbs.hudcontrol.fadeImage);
		GUI.color = Color.white;
		// Input is capped at 250 characters. Focus is forced on every pass, so typing always goes
		// to this box, and a faint placeholder shows while it is empty.
		message = GUI.TextArea(r2, message, 250, guiStyle2);
		GUIContent content = new GUIContent(message);
		float newHeight = guiStyle2.CalcHeight(content, r2.width);
		r2.x = 0*xoff;
		r2.y = 30*yoff;
		GUI.color = new Color(1,1,1,0.25f);
		if (message == string.Empty) {
			GUI.Label(r2,"Enter Your Message Here", guiStyle);
		}
		GUI.FocusControl("TextInput");
		GUI.EndGroup();
	}
	
	private void drawTimeCheatMenu() {
		
		float howBigX = menuHeight+32f*yoff;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		// The whole screen is dimmed behind the panel, which uses the popup background.
		GUI.color = new Color(0f,0f,0f,0.8f);
 		Rect fadeRect = new Rect(0f, 0f, Screen.width, Screen.height);
		GUI.DrawTexture(fadeRect, pbs.hudcontrol.fadeImage);
		
		GUI.color = new Color(1f,1f,1f,1f);
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[4].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, supportTitle);
		
		menuRect = new Rect(menuXPos+50f*xoff, yoffset+40f*yoff, 128*xoff, 224*yoff);
		GUI.DrawTexture (menuRect, pbs.mrsMottershead.headdir);
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		
		yoffset += 106f*yoff;
		
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		GUI.Label(menuRect,"We found a problem!",guiStyle);
		
		yoffset += 140f*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(28f*xoff);
		GUI.Label(menuRect,"Please correct your device clock.\n\nTap anywhere to continue when\nyou have corrected this issue.",guiStyle);
	}
	
	private void drawFiveOClockMenu() {
		
		float howBigX = menuHeight+32f*yoff;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		GUI.color = new Color(0f,0f,0f,0.8f);
 		Rect fadeRect = new Rect(0f, 0f, Screen.width, Screen.height);
		GUI.DrawTexture(fadeRect, pbs.hudcontrol.fadeImage);
		
		GUI.color = new Color(1f,1f,1f,1f);
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, howBigX);
		
		GUI.DrawTexture (menuRect, menuTextures[4].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 128f * xoff, yoffset, 256f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, supportTitle);
		
		menuRect = new Rect(menuXPos+50f*xoff, yoffset+40f*yoff, 128*xoff, 224*yoff);
		GUI.DrawTexture (menuRect, pbs.mrsMottershead.headdir);
		
		yoffset += 106f*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		
		menuRect = new Rect(Screen.width / 2,yoffset,0,0);
		GUI.Label(menuRect,"Unable to connect!",guiStyle);
		
		yoffset += 140f*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		menuRect = new Rect(Screen.width / 2, yoffset,0,0);
		guiStyle.fontSize = (int)(28f*xoff);
		// Message priority: a clock problem first, then a running internet window, then a running
		// login window, and otherwise the offline explanation.
		if (timeProblem) {
			GUI.Label(menuRect,"Please correct your device clock.\n\nTap anywhere to try again.",guiStyle);
		} else if (tryReconnectToInternet > 0 && Time.time < tryReconnectToInternet) {
			GUI.Label(menuRect,"Attempting to Re-Connect",guiStyle);	
		} else if (tryReconnectToVeltalia > 0 && Time.time < tryReconnectToVeltalia) {
			GUI.Label(menuRect,"Logging In...",guiStyle);	
		} else {
			GUI.Label(menuRect,"Uh Oh! We can't reach Virtual Town!\n\nYou need to be online at least once a day\nto check in on things!\n\nPlease check your connection.\n\nTap anywhere to try reconnecting.",guiStyle);
		}
	}
	
	private void drawReviewMenu() {
		int i;
		bool blinkedOn = false;
		
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		float yPosBefore = yoffset;
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 160f * xoff, yoffset, 320f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, taskReviewTitle);
		
		yoffset+= 90*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		GUI.BeginGroup(new Rect(0, yoffset, Screen.width, 400f*yoff));
		
		float yy = scrollY;
		
		// Shows the newest mayor's portrait, using index 0 when there are none. The canvases are
		// set up on demand when the array is empty, and the draw is skipped if the index is still
		// out of range.
		int portNum = pbs.portraitGrabber.totalPortraits - 1;
		
		if (portNum<0) {
			portNum = 0;
		}
				
		if (pbs.portraitGrabber.previousMayors.Length==0) {
			pbs.portraitGrabber.initPictureCanvases();
		}
		
		titleRect = new Rect(menuXPos + menuWidth / 2f - 64f * xoff, yy, 128*xoff, 128f*yoff);
		 		
		if (portNum < pbs.portraitGrabber.previousMayors.Length) {
			GUI.DrawTexture (titleRect, pbs.portraitGrabber.previousMayors[portNum]);
		}
		GUI.DrawTexture (titleRect, pictureFrame);
		
		yy += 140*yoff;
		
		titleRect = new Rect(menuXPos + menuWidth / 2f, yy, 0f, 128*yoff);
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.normal.textColor = Color.white;
		GUI.Label(titleRect,"Mayor "+pbs.portraitGrabber.pNames[portNum]+" Checklist:",guiStyle);
		
		
		// Drawing also writes the current mayor's hours-played stat, in whole hours from total
		// minutes.
		pbs.portraitGrabber.pmStats[portNum,PortraitGrabber.TOTALHOURSPLAYED] = pbs.totalMinutesPlayed / 60;
		for (i=0;i<reviewListTot;i++) {
			yy += 50*yoff;
			
			GUI.color = new Color(0,0,0,0.25f);
			titleRect = new Rect(menuXPos + 40f*xoff, yy, menuWidth - 80f*xoff, 38f*yoff);
			GUI.DrawTexture(titleRect, infoBackTexture2);
			GUI.color = new Color(1f,1f,1f,1f);
			guiStyle.normal.textColor = Color.yellow;
		
			titleRect = new Rect(menuXPos + menuWidth / 2f, yy+4f*yoff, 0f, 128*yoff);
			GUI.Label(titleRect, reviewList[i], guiStyle);
			// The lottery line is found by substring. When the player holds a ticket, its icon is
			// drawn beside that line; without such a line it is drawn at a fixed spot near the top
			// below.
			if (reviewList[i].Contains("ottery")) {
				if (PreviewLabs.PlayerPrefs.GetBool("HASLOTTERYTICKET")) {
					Rect ticketRect = new Rect(menuXPos + 32f*xoff, yy-14f*yoff, 64f*xoff, 64f*yoff);
					GUI.DrawTexture(ticketRect, pbs.hudcontrol.lotteryTicketTexture);
					blinkedOn = true;
				}
			} 
			
		}
		
		yy+= 60*yoff;
		
		// The scroll range is the content height less half the menu height. Content shorter than
		// that gives a negative limit, and scrollY then ends clamped at 0.
		scrollLimit = yy - scrollY - menuHeight / 2f;
		
		GUI.EndGroup();
		
		if (PreviewLabs.PlayerPrefs.GetBool("HASLOTTERYTICKET") && !blinkedOn) {
			Rect ticketRect = new Rect(menuXPos + 32f*xoff, yPosBefore+128f*yoff, 64f*xoff, 64f*yoff);
			GUI.DrawTexture(ticketRect, pbs.hudcontrol.lotteryTicketTexture);
		}
	}
	
	private void drawCapitalProjectsMenu() {
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 200f * xoff, yoffset, 400f*xoff, 48*yoff);
		GUI.DrawTexture (titleRect, townHallMenuTitle.texture);
		
		yoffset+= 80*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(36f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		guiStyle.normal.textColor = Color.white;
		menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
		GUI.Label(menuRect,pbs.cpc.getCapitalProjectsTitle(),guiStyle);
		yoffset += 50*yoff;
		
		guiStyle.normal.textColor = Color.yellow;
		guiStyle.fontSize = (int)(30f*xoff);
		menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
		
		// A capText of "*" means the requirements are shown as separate lines. Population is red
		// when the bottom line mentions population, cost is red when unaffordable, and the bottom
		// line is always red.
		if (pbs.cpc.capText == "*") {
			menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
			if (pbs.cpc.minBottomLine.Contains("population")) {
				guiStyle.normal.textColor = new Color(1f,0.4f,0.4f);
			} else {
				guiStyle.normal.textColor = Color.yellow;
			}
			GUI.Label(menuRect,pbs.cpc.minPopMade,guiStyle);
			yoffset += 80*yoff;
			
			menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
			guiStyle.normal.textColor = Color.yellow;
			GUI.Label(menuRect,pbs.cpc.minDaysMade,guiStyle);
			yoffset += 40*yoff;
			
			menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
			if (!pbs.cpc.projectAffordable) {
				guiStyle.normal.textColor = new Color(1f,0.4f,0.4f);
			} else {
				guiStyle.normal.textColor = Color.yellow;
			}
			GUI.Label(menuRect,pbs.cpc.minCostMade,guiStyle);
			yoffset += 40*yoff;
			
			menuRect = new Rect(menuXPos + menuWidth / 2,yoffset+4f*yoff,0,0);
			guiStyle.normal.textColor = new Color(1f,0.4f,0.4f);
			GUI.Label(menuRect,pbs.cpc.minBottomLine,guiStyle);
			yoffset += 40*yoff;
		} else {
			GUI.Label(menuRect,pbs.cpc.capText,guiStyle);
		}
		
		float yy; 
		float xx;
		
		// The buttons are drawn through GUI. In the single-button case the GUITexture objects are
		// deactivated so only the GUI copy shows.
		if (pbs.cpc.projectAvailable) {
			xx = (menuXPos + menuWidth * 0.5f - 230f * xoff);
			yy = menuYPosStop + menuYPos[0] + 80f*yoff;
			capitalProjectsConfirmButton.pixelInset = new Rect(xx, Screen.height - yy, 160f*xoff, 60f*yoff);
			GUI.DrawTexture (capitalProjectsConfirmButton.pixelInset, capitalProjectsConfirmButton.texture);
			
			xx = (menuXPos + menuWidth * 0.5f + 70f * xoff);
			yy = menuYPosStop + menuYPos[0] + 80f*yoff;
			capitalProjectsCancelButton.pixelInset = new Rect(xx, Screen.height - yy, 160f*xoff, 60f*yoff);
			GUI.DrawTexture (capitalProjectsCancelButton.pixelInset, capitalProjectsCancelButton.texture);
		} else {
			capitalProjectsCancelButton.gameObject.SetActive(false);
			capitalProjectsConfirmButton.gameObject.SetActive(false);
			xx = (menuXPos + menuWidth * 0.5f - 80f * xoff);
			yy = menuYPosStop + menuYPos[0] + 80f*yoff;
			capitalProjectsCancelButton.pixelInset = new Rect(xx, Screen.height - yy, 160f*xoff, 60f*yoff);
			GUI.DrawTexture (capitalProjectsCancelButton.pixelInset, buttons[3]);
		}
	}
	
	private void drawBankBalanceMenu() {
		int i;
		float xx;
		float yy;
		int balance = pbs.hudcontrol.coins;
		// intRate is one seventh of a period's interest and projbal the balance after seven such
		// days. With 1000 coins at 0.05, intRate is 7.14, shown as 7, tomorrow shows 1007, and
		// projbal is 1050.
		float intRate = balance * pbs.interestValue / 7f;
	
		int projbal = (int)(balance + intRate*7f);
		
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		xx = menuXPos + menuWidth * 0.5f - 150f * xoff;
		yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		bankBalanceTitle.pixelInset = new Rect(xx,yy,300f*xoff,48*yoff);
		bankBalanceTitle.gameObject.SetActive(true);
		
		for (i=0;i<4;i++) {
			bankBalanceBars[i].pixelInset = new Rect(menuXPos + 60f*xoff,menuYPosStop + menuYPos[0 ] + 390*yoff - 50*yoff*i,570*xoff,38*yoff);
			bankBalanceBars[i].gameObject.SetActive(true);
		}
		
		xx = menuXPos + 80f*xoff;
		yy = menuYPosStop + menuYPos[0 ] + 420*yoff;
		bankBalance1.gameObject.SetActive(true);
		bankBalance1.text = pbs.dialogControl.dt.bankHeaders[0];
		bankBalance1.pixelOffset = new Vector2(xx,yy);
		bankBalance1.fontSize = (int)(30f*xoff);
		
		bankBalance1a.gameObject.SetActive(true);
		bankBalance1a.text = ""+balance;
		bankBalance1a.pixelOffset = new Vector2(xx+400f*xoff,yy);
		bankBalance1a.fontSize = (int)(30f*xoff);
		
		yy -= 50f*yoff;
		bankBalance2.gameObject.SetActive(true);
		bankBalance2.text = pbs.dialogControl.dt.bankHeaders[1];
		bankBalance2.pixelOffset = new Vector2(xx,yy);
		bankBalance2.fontSize = (int)(30f*xoff);
		
		bankBalance2a.gameObject.SetActive(true);
		// The rate is shown with one decimal from the value times 1000: 0.05 gives 50, printed as
		// 5.0%.
		int a = (int)(pbs.interestValue*1000);
		bankBalance2a.text = ""+(a/10)+"."+(a%10)+"%";
		bankBalance2a.pixelOffset = new Vector2(xx+400f*xoff,yy);
		bankBalance2a.fontSize = (int)(30f*xoff);
		
		yy -= 50f*yoff;
		bankBalance3.gameObject.SetActive(true);
		bankBalance3.text = pbs.dialogControl.dt.bankHeaders[2];
		bankBalance3.pixelOffset = new Vector2(xx,yy);
		bankBalance3.fontSize = (int)(30f*xoff);
		
		bankBalance3a.gameObject.SetActive(true);
		bankBalance3a.text = ""+(int)(intRate);
		bankBalance3a.pixelOffset = new Vector2(xx+400f*xoff,yy);
		bankBalance3a.fontSize = (int)(30f*xoff);
		
		yy -= 50f*yoff;
		bankBalance4.gameObject.SetActive(true);
		bankBalance4.text = pbs.dialogControl.dt.bankHeaders[3];
		bankBalance4.pixelOffset = new Vector2(xx,yy);
		bankBalance4.fontSize = (int)(30f*xoff);
		
		bankBalance4a.gameObject.SetActive(true);
		bankBalance4a.text = ""+(int)(balance+intRate);
		bankBalance4a.pixelOffset = new Vector2(xx+400f*xoff,yy);
		bankBalance4a.fontSize = (int)(30f*xoff);
		
		xx =  menuXPos + menuWidth * 0.5f;
		yy -= 80*yoff;
		bankBalance5.gameObject.SetActive(true);
		bankBalance5.text = pbs.dialogControl.dt.bankHeaders[4];
		bankBalance5.pixelOffset = new Vector2(xx,yy);
		bankBalance5.fontSize = (int)(30f*xoff);
		
		bankBalanceGraphBack.pixelInset = new Rect((xx-200f*xoff),(yy-160f*yoff),400*xoff,200*yoff);
		bankBalanceGraphBack.gameObject.SetActive(true);
		
		// The per-day growth is integer-divided before it becomes a float and is capped at 5. In
		// the example, 50/7 = 7 is capped to 5, so the bars rise 60, 65 up to 90 scaled pixels.
		float incValue = (projbal-balance) / 7;
		
		if (incValue > 5) {
			incValue = 5f;
		}
		for (i=0;i<7;i++) {
			bankBalanceGraph[i].pixelInset = new Rect((xx-170*xoff)+(50*xoff*i),(yy-140*yoff),40*xoff,(60+i*incValue)*yoff);
			bankBalanceGraph[i].color = bbCols[i];
			bankBalanceGraph[i].gameObject.SetActive(true);
			
			// The first bar is labelled with today's balance to its left and the last with the
			// projected balance to its right, each placed at its bar's top.
			if (i == 0) {
				bankBalanceLeft.gameObject.SetActive(true);
				bankBalanceLeft.text = ""+balance;
				bankBalanceLeft.pixelOffset = new Vector2(bankBalanceGraph[i].pixelInset.x-40*xoff,bankBalanceGraph[i].pixelInset.y+(60+i*incValue)*yoff);
				bankBalanceLeft.fontSize = (int)(30f*xoff);
			}
			if (i == 6) {
				bankBalanceRight.gameObject.SetActive(true);
				bankBalanceRight.text = ""+projbal;
				bankBalanceRight.pixelOffset = new Vector2(bankBalanceGraph[i].pixelInset.x+80*xoff,bankBalanceGraph[i].pixelInset.y+(60+i*incValue)*yoff);
				bankBalanceRight.fontSize = (int)(30f*xoff);
			}
		}
	}
	
	private void drawAdoptionWomanMenu() {
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		float xx = menuXPos + menuWidth * 0.5f - 125f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		adoptionTitle.pixelInset = new Rect(xx,yy,250f*xoff,48*yoff);
		adoptionTitle.gameObject.SetActive(true);
		
		adoptionText.gameObject.SetActive(true);
		adoptionText.pixelOffset = new Vector2(menuXPos + menuWidth * 0.5f,yy-50f*yoff);
		adoptionText.fontSize = (int)(34f*xoff);
		
		// Text priority: child already adopted, woman in town, woman already called, and otherwise
		// the offer. Only the offer shows the confirm button, so only it can lead to the 200-coin
		// spend.
		if (pbs.childAdopted) {
			adoptionText.text = pbs.dialogControl.dt.townHallChildAdoption[1];
			adoptionConfirmButton.gameObject.SetActive(false);
			adoptionCancelButton.gameObject.SetActive(true);
			adoptionCancelButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f - buttonWidth*1.25f / 2f, yy - 420*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
		} else if (pbs.adoptionWoman.activeSelf) {
			adoptionText.text = pbs.dialogControl.dt.townHallChildAdoption[2];
			adoptionConfirmButton.gameObject.SetActive(false);
			adoptionCancelButton.gameObject.SetActive(true);
			adoptionCancelButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f - buttonWidth*1.25f / 2f, yy - 420*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
		} else if (pbs.adoptionWomanCalled) {
			adoptionText.text = pbs.dialogControl.dt.townHallChildAdoption[3];
			adoptionConfirmButton.gameObject.SetActive(false);
			adoptionCancelButton.gameObject.SetActive(true);
			adoptionCancelButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f - buttonWidth*1.25f / 2f, yy - 420*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
		} else {
			adoptionText.text = pbs.dialogControl.dt.townHallChildAdoption[4];
			adoptionConfirmButton.gameObject.SetActive(true);
			adoptionConfirmButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f - buttonWidth*1.25f*1.5f, yy - 420*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
			adoptionCancelButton.gameObject.SetActive(true);
			adoptionCancelButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f + buttonWidth*1.25f / 2f, yy - 420*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
		}
	}
	
	private void drawSuccessorMenu() {
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		float xx = menuXPos + menuWidth * 0.5f - 125f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		adoptionTitle.pixelInset = new Rect(xx,yy,250f*xoff,48*yoff);
		adoptionTitle.gameObject.SetActive(true);
		
		// The *name token in the dialog text is replaced with the player's name.
		string mayorText = pbs.dialogControl.dt.mayorRetires;
		mayorText = mayorText.Replace("*name",pbs.hudcontrol.playerName.text);
		successorText.text = mayorText;
		
		yy -= 70*yoff;
		successorText.gameObject.SetActive(true);
		successorText.pixelOffset = new Vector2(menuXPos + menuWidth * 0.5f,yy);
		successorText.fontSize = (int)(38f*xoff);
		
		adoptionConfirmButton.gameObject.SetActive(true);
		
		adoptionConfirmButton.pixelInset = new Rect(menuXPos + menuWidth * 0.5f - buttonWidth*1.25f * 0.5f, yy - 350*yoff, buttonWidth*1.25f, buttonHeight*1.25f);
	}
	
	private void drawSettingsMenu() {
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		float xx = menuXPos + menuWidth * 0.5f - 125f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		settingsMenuTitle.pixelInset = new Rect(xx,yy,250f*xoff,48*yoff);
		settingsMenuTitle.gameObject.SetActive(true);
	
		yy-=30*yoff;
	
		for (int i=0;i<2;i++) {
			yy-=100f*yoff;
			xx = menuXPos + menuWidth * 0.5f - 256f * xoff;
			settingsBars[i].pixelInset = new Rect(xx,yy,512*xoff,32*yoff);
			settingsBars[i].gameObject.SetActive(true);
			settingsBarsKnobs[i].gameObject.SetActive(true);
			if (i == 0) {
				// The 48-wide knob is centred on the volume's spot along the 512-wide bar, hence
				// the 24 pixel shift.
				settingsBarsKnobs[i].pixelInset = new Rect(xx+pbs.sfx.maxMusicVolume*512*xoff-24*xoff,yy-8f*yoff,48*xoff,48*yoff);
			} else {
				settingsBarsKnobs[i].pixelInset = new Rect(xx+pbs.sfx.maxSoundVolume*512*xoff-24*xoff,yy-8f*yoff,48*xoff,48*yoff);
			}
			
			volumeText[i].gameObject.SetActive(true);
			volumeText[i].pixelOffset = new Vector2(menuXPos + menuWidth * 0.5f,yy+70*yoff);
			volumeText[i].fontSize = (int)(30f*xoff);
		}
		
		yy+=20*yoff;
		
		float barX = xx;
		xx = menuXPos - 120f*xoff;
		
		int debugTotal = 8;
		debugText[7].text = "Music Track "+pbs.sfx.currentMusic;
		for (int i=0;i<debugTotal;i++) {
			// Row 5 is always shown. If a tap-to-debug mode exists but is not enabled, every other
			// row is hidden. Once it is enabled, row 2 is shown, and the rest need debug mode.
			if (i == 5) {//skip this one
				
			} else {
			
				if (pbs.getTapToDebug() && !pbs.getTapToDebugEnabled()) {
					debugText[i].gameObject.SetActive(false);
					debugKnobs[i].gameObject.SetActive(false);
					continue;
				} else if (pbs.getTapToDebugEnabled() && i == 2) {
				
				} else if (!pbs.getDebugEnabled()) {
					debugText[i].gameObject.SetActive(false);
					debugKnobs[i].gameObject.SetActive(false);
					continue;
				}
			}
			// Shown rows step down 45 scaled pixels. After row 3 the layout moves to a second
			// column, and the 180-pixel rise undoes the four row steps.
			yy-=45f*yoff;
			
			debugText[i].gameObject.SetActive(true);
			debugText[i].pixelOffset = new Vector2(xx + 150f*xoff, yy);
			debugText[i].fontSize = (int)(30f*xoff);
			
			debugKnobs[i].gameObject.SetActive(true);
			if (pbs.getIsIpad()) {
				debugKnobs[i].pixelInset = new Rect(barX+xx+100f*xoff,yy-36f*yoff,48*xoff,48*yoff);
			} else {
				debugKnobs[i].pixelInset = new Rect(barX+xx+150f*xoff,yy-36f*yoff,48*xoff,48*yoff);
			}
			debugKnobs[i].texture = settingsOnOff[debugSet[i]];
			
			if (i == 3) { //restart another page
				xx+= 340f*xoff;
				yy+=180f*yoff;
			}
		}
	}
	
	private void drawOrdinanceMenu() {
		menuTextures[0].pixelInset = new Rect(menuXPos, menuYPosStop + menuYPos[0], menuWidth, menuHeight);
	
		float xx = menuXPos + menuWidth * 0.5f - 140f * xoff;
		float yy = menuYPosStop + menuYPos[0 ] + 460f*yoff;
		
		ordinanceMenuTitle.pixelInset = new Rect(xx,yy,250f*xoff,48*yoff);
		ordinanceMenuTitle.enabled = true;
		
		ordinanceSelect.pixelOffset = new Vector2(menuXPos + 32f*xoff,menuYPosStop + menuYPos[0 ] + 420f*yoff);
		ordinanceSelect.fontSize = (int)(34f*xoff);
		ordinanceSelect.enabled = true;
		for (int i=0;i<6;i++) {
			// Six bars stacked from the bottom upward, 60 scaled pixels apart, each with its name,
			// price, coin icon and tick.
			ordinanceBars[i].pixelInset = new Rect(menuXPos + 30f*xoff,menuYPosStop + menuYPos[0] +i*60*yoff + 40f*yoff, 470*xoff, 32*yoff);
			ordinanceBars[i].enabled = true;
			
			ordinances[i].pixelOffset = new Vector2(menuXPos + 36f*xoff,menuYPosStop + menuYPos[0 ] +i*60*yoff+66f*yoff);
			ordinances[i].text = pbs.dialogControl.dt.ordinanceText[i];
			ordinances[i].fontSize = (int)(28f*xoff);
			ordinances[i].enabled = true;
			
			ordinanceCost[i].pixelOffset = new Vector2(menuXPos + 566f*xoff,menuYPosStop + menuYPos[0 ] +i*60*yoff+66f*yoff);
			ordinanceCost[i].text = ""+ordinancesCost[i];
			ordinanceCost[i].fontSize = (int)(32f*xoff);
			ordinanceCost[i].enabled = true;
			
			ordinanceCoins[i].pixelInset = new Rect(menuXPos + 506f*xoff,menuYPosStop + menuYPos[0 ] +i*60*yoff+38f*yoff, 40*xoff, 40*yoff);
			ordinanceCoins[i].enabled = true;
			
			ordinanceTicks[i].pixelInset = new Rect(menuXPos + 462f*xoff,menuYPosStop + menuYPos[0 ] +i*60*yoff+44f*yoff, 40*xoff, 40*yoff);
			
			// The popup answer is read inside the loop. getButtonResponse clears it, so only the
			// first pass handles it. Enacting ordinance 0 disables 1 and the reverse, then deducts
			// the price, saves and applies.
			if ( getButtonResponse(1) && (ordinanceChosen >= 0)) {
				ordinancesEnabled[ordinanceChosen] = true;
				if (ordinanceChosen == 0) {
					ordinancesEnabled[1] = false;
				} else if (ordinanceChosen == 1) {
					ordinancesEnabled[0] = false;
				}
				pbs.hudcontrol.coins -= ordinancesCost[ordinanceChosen];
				pbs.resetMouse();
				saveOrdinances();
				setOrdinances();
			} else if (getButtonResponse(0)) {
				pbs.resetMouse();
			} else if (pbs.hudcontrol.testIconTapped(ordinanceBars[i],20f*yoff) && !ordinancesEnabled[i]) {
				if (!pbs.hudcontrol.hasCoinsNoPopup(ordinancesCost[0])) {
					showPopup(pbs.dialogControl.dt.ordinanceText[i], ""+ordinancesCost[i],pbs.dialogControl.dt.ordinanceDescription4[i],ButtonTypes.ENACT, ButtonTypes.CANCEL, true);
				} else {
					string warning = string.Empty;
					if (i == 0 && ordinancesEnabled[1]) {
						warning = "\nWARNING: Cancels 'Early Bird'!";
					} else if (i == 1 && ordinancesEnabled[0]) {
						warning = "\nWARNING: Cancels 'Night Owl'!";
					}
					showPopup(pbs.dialogControl.dt.ordinanceText[i], ""+ordinancesCost[i],pbs.dialogControl.dt.ordinanceDescription4[i]+warning,ButtonTypes.ENACT, ButtonTypes.CANCEL, false);
				}
				pbs.tutorialControl.setTutorialPoint(38);
				ordinanceChosen = i;
			} 
			
			ordinanceTicks[i].enabled = ordinancesEnabled[i];
		}
	}
	
	/// <summary>
	/// The popup's text, button textures and positions are replaced on every call. If a popup is
	/// already active it returns false but still shows the new content, and clearing closePopup
	/// makes a closing popup slide back in.
	/// </summary>
	public bool showPopup(string desc, string cost, string question, ButtonTypes button1, ButtonTypes button2, bool cantAfford) {
		popupDescription.gameObject.SetActive(true);
		popupCost.gameObject.SetActive(true);
		popupQuestion.gameObject.SetActive(true);
		confirmButton.gameObject.SetActive(true);
		cancelButton.gameObject.SetActive(true);
		confirmButton.texture = buttons[(int)button1];
		cancelButton.texture = buttons[(int)button2];
		
		popupDescription.text = desc;
		popupCost.text = cost;
		popupQuestion.text = question;
		popupCantAfford = cantAfford;
		
		popupXPos = 50f*xoff;
		popupTextXOffset = 300f*xoff;
		
		// With two buttons, confirm sits 160 scaled pixels left of centre and cancel 30 right. A
		// single confirm sits 60 left of centre.
		if (button2 != ButtonTypes.NONE) {
			confirmButtonX = Screen.width/2 - 160*xoff;
			cancelButtonX = Screen.width/2 + 30f*xoff;
		} else {
			confirmButtonX = Screen.width/2 - 60*xoff;
		}
		popupButton1 = button1;
		popupButton2 = button2;
		
		closePopup = false;
		busyOn = false;
		
		if (popupMenuOn) {
			return false;
		}		
		
		popupMenuOn = true;
				
		return true;
	}
	
	/// <summary>
	/// Opens a menu only when nothing is open or closing and returns true. Asking for the open or
	/// queued menu, or asking during a close animation, returns false and changes nothing.
	/// </summary>
	public bool openMenu(MenuControl.Menus menu) {
		if (menuOpen == menu) {
			return false;
		}
		if (menuOpenPending == menu) {
			return false;
		}
		if (menuClose != MenuControl.Menus.NO_MENU) {
			return false;
		}
		// With another menu open, the request is queued behind its close and false is returned,
		// even though the menu will open later.
		if (menuOpen != MenuControl.Menus.NO_MENU) { // close last menu first
			menuClose = menuOpen;
			pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
			menuOpenPending = menu;
			menuOpen = MenuControl.Menus.NO_MENU;
			return false;
		}
		menuOpen = menu;
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
		// Opening any real menu closes the town feature and store UI, but a popup leaves it open.
		if (menu != Menus.POPUP_MENU) {
			if (pbs.townFeatureUI.townFeatureUIOn || pbs.townFeatureUI.townStoreUIOn) {
				pbs.townFeatureUI.closeUI();
			}
		}
		return true;
	}
	
	/// <summary>
	/// Hits only on the frame the button is released, with inclusive edges, in bottom-up mouse
	/// pixels. Every hit plays the select sound, so two overlapping tests on one frame both sound.
	/// </summary>
	private bool testAreaTapped(float x, float y, float w, float h) {
		Vector3 touchPoint = Input.mousePosition;
		if (Input.GetMouseButtonUp(0)) {
			if (touchPoint.x >= x && touchPoint.x <= x+w && touchPoint.y >= y && touchPoint.y <=y+h) {
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A menu still sliding out counts as open, so callers wait for its animation to end.
	/// </summary>
	public bool isMenuOpen() {
		if (menuOpen > MenuControl.Menus.NO_MENU) {
			return true;
		}
		if (menuClose > MenuControl.Menus.NO_MENU) {
			return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// Clears both states at once, with no animation or sound. Any queued menu is kept.
	/// </summary>
	public void endAllMenus() {
		menuOpen = MenuControl.Menus.NO_MENU;
		menuClose = MenuControl.Menus.NO_MENU;
	}
	
	/// <summary>
	/// Starts closing the open menu and popup, then runs 32 updates to finish the slides at once.
	/// Each update keeps 80% of the distance, so a 720-pixel slide is within the 32 pixel threshold
	/// after 14. The popup slides out first, because its update blocks the menu's.
	/// </summary>
	public void closeAllMenus() {
		if (menuOpen != MenuControl.Menus.NO_MENU) {
			closeMenu(menuOpen);
		}
		if (popupMenuOn) {
			closePopup = true;
		}
		for (int i=0;i<32;i++) {
			updateMenuUI();
		}
	}
	
	/// <summary>
	/// One-shot read: returns true only when the stored answer matches, and then clears it so no
	/// other caller sees it.
	/// </summary>
	public bool getButtonResponse(int res) {
		if (buttonResponse != res) {
			return false;
		}
		
		buttonResponse = -1;
		return true;
	}
	
	void OnGUI() {
		// Immediate-mode menus are drawn both while open and while closing, so they follow their
		// offset off screen.
		if (menuOpen == Menus.PREVIOUS_MAYORS_MENU || menuClose == Menus.PREVIOUS_MAYORS_MENU) {
			drawPreviousMayorsMenu();
		}
		if (menuOpen == Menus.TOWN_STATS_MENU || menuClose == Menus.TOWN_STATS_MENU) {
			drawTownStatsMenu();
		}
		if (menuOpen == Menus.HELP_MENU || menuClose == Menus.HELP_MENU) {
			drawHelpMenu();
		}
		if (menuOpen == Menus.CAPITAL_PROJECTS_MENU || menuClose == Menus.CAPITAL_PROJECTS_MENU) {
			drawCapitalProjectsMenu();
		}
		if (menuOpen == Menus.TUTORIAL_MENU || menuClose == Menus.TUTORIAL_MENU) {
			drawTutorialMenu();
		}
		if (menuOpen == Menus.REVIEW_MENU || menuClose == Menus.REVIEW_MENU) {
			drawReviewMenu();
		}
		if (menuOpen == Menus.COINS_MENU || menuClose == Menus.COINS_MENU) {
			drawCoinsMenu();
		}
		if (menuOpen == Menus.SUPPORT_MENU || menuClose == Menus.SUPPORT_MENU) {
			drawSupportMenu();
		}
		if (menuOpen == Menus.FACEBOOK_MENU || menuClose == Menus.FACEBOOK_MENU) {
			drawFacebookMenu();
		}
		if (menuOpen == Menus.FACEBOOK_LINKED_MENU || menuClose == Menus.FACEBOOK_LINKED_MENU) {
			drawFacebookLinkedMenu();
		}
		if (menuOpen == Menus.FOOD_MENU || menuClose == Menus.FOOD_MENU) {
			drawFoodMenu();
		}
		if (menuOpen == Menus.TOWN_BEAUTY_MENU || menuClose == Menus.TOWN_BEAUTY_MENU) {
			drawTownBeautyMenu();
		}
		if (menuOpen == Menus.FIVE_OCLOCK_TEST_MENU || menuClose == Menus.FIVE_OCLOCK_TEST_MENU) {
			drawFiveOClockMenu();
		}
		if (menuOpen == Menus.TIME_CHEAT_MENU || menuClose == Menus.TIME_CHEAT_MENU) {
			drawTimeCheatMenu();
		}
		if (menuOpen == Menus.SCREENSHOT_MENU || menuClose == Menus.SCREENSHOT_MENU) {
			drawScreenShotMenu();
		}
		// The popup is drawn after every menu, so it sits on top.
		if (popupMenuOn) {
			Rect fadeRect = new Rect(0f, 0f, Screen.width, Screen.height);
			
			menuYPosStop2 = (Screen.height - popupHeight) / 2;
			// The dim alpha follows the slide: 0.5 at rest, 0 when fully hidden, and 0.25 halfway.
			float yy = 0.5f - ((menuYPos[4]/(-Screen.height))/2);
			GUI.color = new Color(0f,0f,0f,yy);
			GUI.DrawTexture(fadeRect, pbs.hudcontrol.fadeImage);
			GUI.color = new Color(1f,1f,1f,1f);
			Rect menuRect = new Rect((Screen.width - popupWidth)/2, Screen.height - (menuYPosStop2 + menuYPos[4]) - popupHeight, popupWidth, popupHeight);
		
			GUI.DrawTexture(menuRect, menuTextures[4].texture);
			
			Rect descRect = new Rect(Screen.width/2, Screen.height - (menuYPosStop2 + menuYPos[4]+310f*yoff), 0f, 100);
			// With no cost text the description moves down 30 scaled pixels, and the coin and cost
			// row is skipped.
			if (popupCost.text == string.Empty) {
				descRect = new Rect(Screen.width/2, Screen.height - (menuYPosStop2 + menuYPos[4]+280f*yoff), 0f, 100);
			}
			GUIStyle style = new GUIStyle();
			style.fontSize= popupDescription.fontSize;
			style.fontStyle = popupDescription.fontStyle;
			style.normal.textColor = popupDescription.color;
			style.alignment = popupDescription.anchor;
			GUI.Label(descRect, popupDescription.text, style);
			
			style.normal.textColor = Color.white;
			if (popupCost.text != string.Empty) {
				descRect = new Rect(menuRect.x+170*xoff, menuRect.y+74f*yoff, 48*xoff, 48*xoff);
				GUI.DrawTexture(descRect, popupCoin);
				descRect = new Rect(Screen.width/2, Screen.height - (menuYPosStop2 + menuYPos[4]+264f*yoff), 0f, 100);
				GUI.Label(descRect, popupCost.text, style);
			}
			
			descRect = new Rect(Screen.width/2, Screen.height - (menuYPosStop2 + menuYPos[4] + 194f*yoff), 0f, 100);
			GUI.Label(descRect, popupQuestion.text, style);
			
			
			descRect = new Rect(confirmButtonX, Screen.height - (menuYPosStop2 + menuYPos[4]+94f*yoff), buttonWidth, buttonHeight);
			GUI.DrawTexture(descRect, confirmButton.texture);
			
			if (popupButton2 != ButtonTypes.NONE) {
				descRect = new Rect(cancelButtonX, Screen.height - (menuYPosStop2 + menuYPos[4] + 94f*yoff), buttonWidth, buttonHeight);
				GUI.DrawTexture(descRect, cancelButton.texture);
			}
				
			if (popupCantAfford) {
				style.normal.textColor = Color.red;
				style.fontSize= popupDescription.fontSize-6;
				descRect = new Rect(Screen.width/2, Screen.height - (menuYPosStop2 + menuYPos[4]+222f*yoff), 0f, 400f);
				GUI.Label(descRect, "You can't afford this presently!", style);
			}
		}
		// The busy spinner turns 100 degrees a second around the screen centre, or 100 scaled
		// pixels lower in the online-check menu. GUI.matrix is restored afterwards so later
		// drawing is not rotated.
		if (busyOn) {
			Matrix4x4 saveMatrix = GUI.matrix;
			if (menuOpen == MenuControl.Menus.FIVE_OCLOCK_TEST_MENU) {
				GUIUtility.RotateAroundPivot(busySymbolRot, new Vector2(Screen.width/2, Screen.height/2+100f*yoff));
			} else {
				GUIUtility.RotateAroundPivot (busySymbolRot, new Vector2(Screen.width/2, Screen.height/2));
			}
			
			Rect descRect = new Rect(Screen.width/2 - 50, Screen.height/2 - 50, 100, 100);
			if (menuOpen == MenuControl.Menus.FIVE_OCLOCK_TEST_MENU) {
				descRect.y += 100f*yoff;
			}
			GUI.color = new Color(1f,1f,1f,1f);
			GUI.DrawTexture(descRect, busy);
			GUI.matrix = saveMatrix;
			busySymbolRot+= Time.smoothDeltaTime*100;
		}
	}
	
	private void drawPreviousMayorsMenu() {
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 160f * xoff, yoffset, 320f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, mayorHistoryTitle);
		
		yoffset+= 90*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		GUI.BeginGroup(new Rect(0, yoffset, Screen.width, 400f*yoff));
		
		float yy = scrollY;
		int portNum;
		// Mayors are listed newest first, each with a portrait, a name and one row per stat name
		// in the dialog table.
		for (portNum = pbs.portraitGrabber.totalPortraits - 1; portNum>=0;portNum--) {
			titleRect = new Rect(menuXPos + menuWidth / 2f - 64f * xoff, yy, 128*xoff, 128f*yoff);
		
			GUI.DrawTexture (titleRect, pbs.portraitGrabber.previousMayors[portNum]);
			GUI.DrawTexture (titleRect, pictureFrame);
			
			yy += 140*yoff;
			
			titleRect = new Rect(menuXPos + menuWidth / 2f, yy, 0f, 128*yoff);
			guiStyle.alignment = TextAnchor.UpperCenter;
			guiStyle.normal.textColor = Color.white;
			GUI.Label(titleRect,"Mayor "+pbs.portraitGrabber.pNames[portNum],guiStyle);
			
			guiStyle.alignment = TextAnchor.UpperLeft;
			
			pbs.portraitGrabber.pmStats[portNum,PortraitGrabber.TOTALHOURSPLAYED] = pbs.totalMinutesPlayed / 60;
			int i;
			for (i=0;i<pbs.dialogControl.dt.mayorStatsList.Length;i++) {
				yy += 50*yoff;
				
				titleRect = new Rect(menuXPos + 80f*xoff, yy, menuWidth - 160f*xoff, 38f*yoff);
				GUI.DrawTexture(titleRect, infoBackTexture);
				guiStyle.normal.textColor = Color.white;
				titleRect = new Rect(menuXPos + 90f*xoff, yy+4f*yoff, 0, 128*yoff);
				GUI.Label(titleRect, pbs.dialogControl.dt.mayorStatsList[i],guiStyle);
				guiStyle.normal.textColor = Color.yellow;
				titleRect = new Rect(menuXPos + 500f*xoff, yy+4f*yoff, 0, 128*yoff);
				GUI.Label(titleRect, ""+pbs.portraitGrabber.pmStats[portNum,i],guiStyle);
			}
			
			yy+= 60*yoff;
		}
		
		scrollLimit = yy - scrollY - menuHeight / 2f;
		
		GUI.EndGroup();
	
	}
	
	private void drawTownStatsMenu() {
		int i;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 160f * xoff, yoffset, 320f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, townStatsTitle.texture);
		
		yoffset+= 90*yoff;
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		GUI.BeginGroup(new Rect(0, yoffset, Screen.width, 400f*yoff));
		
		float yy = scrollY;
		guiStyle.alignment = TextAnchor.UpperLeft;
		
		// The first six values are live counts. Each later entry sums one stat over every recorded
		// mayor, starting at index 6.
		townStatsValues[0] = pbs.totalNPCs;
		townStatsValues[1] = pbs.cpc.getCapitalProjectsFinished();
		townStatsValues[2] = pbs.tfc.getTotTownFeatures();
		townStatsValues[3] = pbs.treeControl.getTotalExistingTrees();
		townStatsValues[4] = pbs.plantControl.getTotalPlants();
		townStatsValues[5] = pbs.portraitGrabber.totalPortraits;
		
		for (i=0;i<pbs.dialogControl.dt.mayorStatsList.Length;i++) {
			townStatsValues[i+6] = 0;
		}
		for (int j=0;j<pbs.portraitGrabber.totalPortraits;j++) {
			for (i=0;i<pbs.dialogControl.dt.mayorStatsList.Length;i++) {
				townStatsValues[i+6] += pbs.portraitGrabber.pmStats[j,i];
			}
		}
		
		for (i=0;i<pbs.dialogControl.dt.townStats.Length;i++) {
			yy += 50*yoff;
			titleRect = new Rect(menuXPos + 80f*xoff, yy, menuWidth - 160f*xoff, 38f*yoff);
			GUI.DrawTexture(titleRect, infoBackTexture);
			guiStyle.normal.textColor = Color.white;
			titleRect = new Rect(menuXPos + 90f*xoff, yy+4f*yoff, 0, 128*yoff);
			GUI.Label(titleRect, pbs.dialogControl.dt.townStats[i],guiStyle);
			guiStyle.normal.textColor = Color.yellow;
			titleRect = new Rect(menuXPos + 500f*xoff, yy+4f*yoff, 0, 128*yoff);
			GUI.Label(titleRect, ""+townStatsValues[i],guiStyle);
		}
		
		for (i=0;i<pbs.dialogControl.dt.mayorStatsList.Length;i++) {
			yy += 50*yoff;
			titleRect = new Rect(menuXPos + 80f*xoff, yy, menuWidth - 160f*xoff, 38f*yoff);
			GUI.DrawTexture(titleRect, infoBackTexture);
			guiStyle.normal.textColor = Color.white;
			titleRect = new Rect(menuXPos + 90f*xoff, yy+4f*yoff, 0, 128*yoff);
			// Stat row 38 gets a fixed label in place of its dialog text.
			if (i == 38) {
				GUI.Label(titleRect, "Days of All Administrations",guiStyle);
			} else {
				GUI.Label(titleRect, pbs.dialogControl.dt.mayorStatsList[i],guiStyle);
			}
			guiStyle.normal.textColor = Color.yellow;
			titleRect = new Rect(menuXPos + 500f*xoff, yy+4f*yoff, 0, 128*yoff);
			GUI.Label(titleRect, ""+townStatsValues[i+6],guiStyle);
		}
		
		yy+= 60*yoff;
		
		scrollLimit = yy - scrollY - menuHeight / 2f;
		
		GUI.EndGroup();
	
	}
	
	private void drawHelpMenu() {
		int i;
		float yoffset = Screen.height - (menuYPosStop + menuYPos[0]) - menuHeight;
		
		// The sixteen pages sit side by side, one menu width apart, and are shifted left by
		// scrollX. The group clips them to the menu's inner width.
		float xoffset = menuXPos+scrollX;
		
		Rect menuRect = new Rect(menuXPos, yoffset, menuWidth, menuHeight);
		GUI.DrawTexture (menuRect, menuTextures[0].texture);
		
		Rect titleRect = new Rect(menuXPos + menuWidth / 2f - 120f * xoff, yoffset, 240f*xoff, 54*yoff);
		GUI.DrawTexture (titleRect, helpTitle.texture);
		
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.fontSize = (int)(32f*xoff);
		guiStyle.fontStyle = FontStyle.Normal;
		guiStyle.normal.textColor = Color.white;
		guiStyle.alignment = TextAnchor.UpperCenter;
		guiStyle.font=pbs.hudcontrol.sFont;
		
		GUI.BeginGroup(new Rect(menuXPos+16f*xoff, 0f, menuWidth-46f*xoff, Screen.height));
		
		for (i=0;i<16;i++) {
			// Pages 0 to 4 show a panel and text, pages 5 to 14 show tutorial dialogs, and page 15
			// reuses panel and text 5.
			if (i < 5) {
				menuRect = new Rect(xoffset + menuWidth / 2f - 266f * xoff - menuXPos, yoffset, 512f * xoff, 512f * yoff);
				GUI.DrawTexture(menuRect, helpPanels[i].texture);
		
				menuRect = new Rect(xoffset - menuXPos, yoffset + 400f * yoff, menuWidth, menuHeight);
				GUI.Label(menuRect, helpTexts[i].text, guiStyle);
			} else if (i < 15) {
				menuRect = new Rect(xoffset - menuXPos - 16*xoff, yoffset + 160f * yoff, menuWidth, menuHeight);
				GUI.Label(menuRect, pbs.dialogControl.dt.getNextTutorialDialog(tutorialDialogs[(i-5)]), guiStyle);
			} else {
				
				menuRect = new Rect(xoffset + menuWidth / 2f - 266f * xoff - menuXPos, yoffset, 512f * xoff, 512f * yoff);
				GUI.DrawTexture(menuRect, helpPanels[5].texture);
		
				menuRect = new Rect(xoffset - menuXPos, yoffset + 400f * yoff, menuWidth, menuHeight);
				GUI.Label(menuRect, helpTexts[5].text, guiStyle);
			}
			xoffset += menuWidth;
		}
		
		// The right arrow shows before the last page. The left arrow, drawn mirrored by a negative
		// width, shows after the first.
		if (helpScreenPos <15) {
			menuRect = new Rect(menuXPos + 442f*xoff, yoffset+350f*yoff , 64*xoff, 64*yoff);
			GUI.DrawTexture (menuRect, arrow.texture);
		}
		if (helpScreenPos >0) {
			menuRect = new Rect(menuXPos -82f*xoff, yoffset+350f*yoff , -64*xoff, 64*yoff);
			GUI.DrawTexture (menuRect, arrow.texture);
		}
		GUI.EndGroup();
	
	}
	
	/// <summary>
	/// No range check is done: i must be from 0 to 5.
	/// </summary>
	public bool isOrdinanceEnabled(int i) {
		return ordinancesEnabled[i];
	}
	
	/// <summary>
	/// Each ordinance is saved as char 1 for off or 2 for on, followed by NUL characters. With only
	/// ordinance 2 on, the chars are 1,1,2,1,1,1 and then zeros.
	/// </summary>
	public void saveOrdinances() {
		int i;
		string value;
		
		char[] values = new char[16];
		for (i=0;i<6;i++) {
			if (ordinancesEnabled[i]) {
				values[i] = (char)2;
			} else{
				values[i] = (char)1;
			}
		}
		values[i] = (char)0;
		values[i+1] = (char)0;
		value = new string(values);
		
		PreviewLabs.PlayerPrefs.SetString("Ordinances", value);
	}
	
	public void loadOrdinances() {
		int i;		
		char[] chars = new char[16];
		string pValue = PreviewLabs.PlayerPrefs.GetString("Ordinances");
		// Any stored character other than 1 counts as enabled. An empty or missing value saves the
		// current flags as the default.
		if (!string.IsNullOrEmpty(pValue)) {
			chars = pValue.ToCharArray();
			
			for (i=0;i<6;i++) {
				if (chars[i] == 1) {
					ordinancesEnabled[i] = false;
				} else {
					ordinancesEnabled[i] = true;
				}
			}
		} else {
			//not set yet so set it up and save it
			saveOrdinances();
		}
		setOrdinances();
	}
	
	/// <summary>
	/// Applies only the enabled ordinances. A disabled flag leaves the store hours and discounts as
	/// they are. Indices 0 and 1 set opening hours, 2 the feature discount and 4 the store and
	/// house discounts, and 3 and 5 change nothing here.
	/// </summary>
	private void setOrdinances() {
		if (ordinancesEnabled[0]) {
			pbs.storeOpenTime = 8;
			pbs.storeCloseTime = 1;
		}
		if (ordinancesEnabled[1]) {
			pbs.storeOpenTime = 5;
			pbs.storeCloseTime = 22;
		}
		if (ordinancesEnabled[2]) {
			pbs.townFeatureUI.featureDiscount = 85;
		}
		if (ordinancesEnabled[4]) {
			pbs.townFeatureUI.storeDiscount = 85;
			pbs.townFeatureUI.houseDiscount = 85;
		}
	}
	
	public void saveSettings() {
		int i;
		string value;
		
		char[] values = new char[16];
		for (i=0;i<8;i++) {
			if (debugSet[i] == 1) {
				values[i] = (char)(2);
			} else{
				values[i] = (char)(1);
			}
		}
		// Volumes are saved as volume times 100 plus 1, so silence stores 1 and not NUL. For
		// example 0.5 becomes char 51.
		values[i] = (char)(pbs.sfx.maxMusicVolume * 100 + 1);
		i++;
		values[i] = (char)(pbs.sfx.maxSoundVolume * 100 + 1);
		i++;
		values[i] = (char)0;
		values[i+1] = (char)0;
		value = new string(values);
		
		PreviewLabs.PlayerPrefs.SetString("Settings", value);
	}
	
	public void loadSettings() {
		int i;		
		char[] chars = new char[16];
		string pValue = PreviewLabs.PlayerPrefs.GetString("Settings");
		if (!string.IsNullOrEmpty(pValue)) {
			chars = pValue.ToCharArray();
			
			for (i=0;i<8;i++) {
				if (chars[i] == 1) {
					debugSet[i] = 0;
				} else {
					debugSet[i] = 1;
				}
			}
			// The stored value is turned back into a volume: char 51 becomes (51-1)/100 = 0.5. The
			// string must hold at least ten characters, eight toggles and two volumes.
			pbs.sfx.maxMusicVolume = (chars[i] - 1 ) / 100.0f;
			i++;
			pbs.sfx.maxSoundVolume = (chars[i] - 1 ) / 100.0f;
			i++;
			pbs.sfx.setMusicVolume(pbs.sfx.maxMusicVolume);
			pbs.sfx.setSoundVolume(pbs.sfx.maxSoundVolume);
		} else {
			//not set yet so set it up and save it
			saveSettings();
		}
		setOrdinances();
	}
	
	public MenuControl.Menus getOpenMenu() {
		return menuOpen;
	}
	
	public bool isPopupOn() {
		return popupMenuOn;
	}
	
	/// <summary>
	/// Hides the popup at once, with no slide, and leaves any stored answer as it is.
	/// </summary>
	public void forceClosePopup() {
		popupMenuOn = false;
	}
	
	private void updatePopupMenu() {
		menuYPosStop2 = (Screen.height - popupHeight) / 2;
		
		// The popup slides in until closePopup is set. It then slides out and, once hidden, turns
		// off and resets the mouse.
		if (!closePopup) {
			menuYPos[4] = Mathf.Lerp(menuYPos[4], 0f, 0.2f);
		} else {
			menuYPos[4] = Mathf.Lerp(menuYPos[4], -Screen.height, 0.2f);
		
			if (menuYPos[4] < -Screen.height+32) {
				popupMenuOn = false;
				pbs.resetMouse();
				return;
			}
		}
		// The confirm hit area is a 200x200 scaled box centred on the confirm button's middle. An
		// unaffordable popup refuses the confirm with a message and records 0 for cancel.
		if (pbs.hudcontrol.testCentralAreaTapped(confirmButtonX + confirmButton.pixelInset.width/2, menuYPosStop2 + 50f + menuYPos[4], 200f*xoff, 200f*yoff)) {
			if (popupCantAfford) {
				pbs.hudcontrol.showMessage("You can't afford this!", 2f, false);
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
				buttonResponse = 0;
				closePopup = true;
				return;
			} else {
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
				buttonResponse = 1;
				
				closePopup = true;
			}
		}
		if (popupButton2 != ButtonTypes.NONE) {
			if (pbs.hudcontrol.testCentralAreaTapped(cancelButtonX + cancelButton.pixelInset.width/2, menuYPosStop2+50f + menuYPos[4], 200f*xoff, 200f*yoff)) {
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
				pbs.hudcontrol.menuActivated = -1;
				buttonResponse = 0;
				closePopup = true;
			}
		}
	}
	
	/// <summary>
	/// Drops any popup answer not yet read, so a later getButtonResponse does not act on it.
	/// </summary>
	public void resetButtons() {
		buttonResponse = -1;
	}
}
