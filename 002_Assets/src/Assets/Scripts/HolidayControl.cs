/*
 * Detects whether today matches a row in a holiday table and applies that holiday's scene changes:
 * Christmas lights on houses, or Halloween masks on the player, HUD body and NPCs plus pumpkins.
 * getCurrentHoliday must run first to set currentHoliday and queue a reminder tutorial.
 * updateHolidayEvents then acts on it and records in holidaysActive what it has applied, so repeat
 * calls do nothing; Halloween is torn down once the day changes.
 */
using UnityEngine;
using System;

public class HolidayControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public Texture[] HalloweenMasks;
	public Texture[] holidayIcons;
	public GameObject halloweenPumpkins;
	public GameObject christmasLights;

	/// <summary>
	/// Rows of four: day, month, year (0 matches any year) and a holiday code from the constants
	/// below; a row with a nonzero year matches only in that year.
	/// </summary>
	private static int[] holidayDates = { 
		31, 10, 0, 0,
		19, 12, 0, 1,
		20, 12, 0, 1,
		21, 12, 0, 1,
		22, 12, 0, 1,
		23, 12, 0, 1,
		24, 12, 0, 1,
		25, 12, 0, 2,
		26, 12, 0, 1,
		27, 12, 0, 1,
		28, 12, 0, 1,
		29, 12, 0, 1,
		30, 12, 0, 1,
		31, 12, 0, 1, 
		1, 1, 0, 3,
		26, 11, 2015, 4,
		24, 11, 2016, 4,
		14,  2,    0, 5
		};

	/// <summary>
	/// Indexed by holiday code; a value above zero marks that holiday's events as already applied.
	/// </summary>
	private int[] holidaysActive = new int[32];
	private const int HALLOWEEN = 0;
	private const int CHRISTMAS_GENERAL = 1;
	private const int CHRISTMAS_DAY = 2;
	private const int NEW_YEARS_DAY = 3;
	private const int THANKSGIVING = 4;
	private const int VALENTINES_DAY = 5;

	/// <summary>
	/// -1 means no holiday, which makes updateHolidayEvents return at once.
	/// </summary>
	private int currentHoliday = -1;
// Initialization
	void Start()
	{
	}

// Update is called once per frame
	void Update ()
	{
	    
	}

	public void getCurrentHoliday()
	{
		int i;
		int day=DateTime.Now.Date.Day;
		int mon=DateTime.Now.Date.Month;
		int year=DateTime.Now.Date.Year;

	// Loop through holiday dates table to determine if there is a holiday
		for(i=0;i<holidayDates.Length;i=i+4)
			if(holidayDates[i]==day && holidayDates[i+1]==mon)
				if(holidayDates[i+2]==0 || holidayDates[i+2]==year)
				{
					currentHoliday=holidayDates[i+3];
					switch (currentHoliday)
					{
						case HALLOWEEN:
							pbs.tutorialControl.setReminderTutorial(25,10);
							break;
						case CHRISTMAS_DAY:
							pbs.tutorialControl.setReminderTutorial(26,10);
							break;
						case THANKSGIVING:
							pbs.tutorialControl.setReminderTutorial(27,10);
							break;
					}
					break;
				}
	}

	public void updateHolidayEvents()
	{
		if(currentHoliday<0)
			return;

		switch (currentHoliday)
		{
			case CHRISTMAS_GENERAL:
			case CHRISTMAS_DAY:
				// Christmas work runs once; both Christmas flags are set together, so moving from
				// a general Christmas day to Christmas Day does not reapply it.
				if(holidaysActive[currentHoliday]>0)
					return;

				christmasLights.SetActive(true);
				int i;
				for(i=0;i<pbs.houses.Length;i++)
					if(pbs.houses[i] != null)
						if(pbs.houses[i].GetComponent<HouseControl>() != null)
						{
							pbs.houses[i].GetComponent<HouseControl>().christmasLights.SetActive(true);
						}
				// Set Christmas Holiday flags to activated.
				holidaysActive[CHRISTMAS_GENERAL]=1;
				holidaysActive[CHRISTMAS_DAY]=1;

				pbs.saveHouseShaders();

				break;
			case HALLOWEEN:
				// Take care of Halloween holiday special events.
				if(holidaysActive[currentHoliday]>0)
				{
					// After activation, any call on a day of month other than 31 removes the masks
					// and pumpkins and clears currentHoliday, so later calls return early.
					if(DateTime.Now.Date.Day!=31)
					{
						pbs.playerOPC.cg.faceMask.SetActive(false);
						halloweenPumpkins.SetActive(false);
						pbs.hudcontrol.playerBodyHUD.faceMask.SetActive(false);
						holidaysActive[HALLOWEEN]=0;
						for(i=0;i<pbs.totalNPCs;i++)
						{
							CharacterGeneration cg=pbs.otherCharacters[i].GetComponent<NPCControl>().cg;
							cg.faceMask.SetActive(false);
						}
						currentHoliday=-1;
					}
					return;
				}
				// Masks go on only from hour 19 onward; earlier calls change nothing and the check
				// repeats on the next call.
				if(DateTime.Now.Hour<19)
					return;

				for(i=0;i<pbs.houses.Length;i++)
					if(pbs.houses[i] != null)
						if(pbs.houses[i].GetComponent<HouseControl>() != null)
						{
							pbs.houses[i].GetComponent<HouseControl>().halloween.SetActive(true);
						}

				// The player and HUD body share one randomly picked mask, while each NPC gets mask
				// i%5, so NPC 7 uses mask 2.
				int maskNum=(int)(UnityEngine.Random.value*5);
				pbs.playerOPC.cg.faceMask.SetActive(true);
				MeshRenderer[] meshes =  pbs.playerOPC.cg.faceMask.GetComponentsInChildren<MeshRenderer>();
				meshes[0].material.mainTexture=HalloweenMasks[maskNum];
				pbs.hudcontrol.playerBodyHUD.faceMask.SetActive(true);
				meshes =  pbs.hudcontrol.playerBodyHUD.faceMask.GetComponentsInChildren<MeshRenderer>();
				meshes[0].material.mainTexture=HalloweenMasks[maskNum];
				meshes[0].gameObject.layer=13; // Force mask mesh render layer because the PlayerBodyHUD is layer 10 and we don't want to the mask to blend into the body 

				holidaysActive[HALLOWEEN]=1;

				for(i=0;i<pbs.totalNPCs;i++)
				{
					CharacterGeneration cg=pbs.otherCharacters[i].GetComponent<NPCControl>().cg;
					cg.faceMask.SetActive(true);
					meshes =  cg.faceMask.GetComponentsInChildren<MeshRenderer>();
					meshes[0].material.mainTexture=HalloweenMasks[(i%5)];
				}
				halloweenPumpkins.SetActive(true);
				break;
		}

	}
}
