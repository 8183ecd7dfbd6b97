/*
 * Runs the store interior: each frame it turns the two shopkeepers toward the player, slides a
 * sell panel in or out, scrolls a horizontal strip of buy-back boxes with momentum and snapping,
 * and reacts to taps on the panel and on the shopkeepers. attemptToSellItem stages an inventory
 * item, and Update then completes or cancels the sale on a tap. drawSellPanel uses GUI calls, so
 * it has to run inside an OnGUI pass. It computes the panel rectangle that Update tests taps
 * against, and it draws the buy-back boxes. Sold non-food items go into parallel buy-back arrays,
 * which saveSoldItems persists as a string and loadSoldItems restores; sold food is only counted
 * per type.
 */
using UnityEngine;

public class StoreInteractionControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public NPCControl storeSeller;
	public NPCControl storeBuyer;
	public int storeSellerTalkPhase;
	public int storeBuyerTalkPhase;
	
	/// <summary>
	/// Horizontal offset added to the panel's X. Start sets it to 500*xoff so the panel begins off
	/// to the right, and Update eases it toward 0 while sellOpen is true, which slides the panel
	/// in.
	/// </summary>
	public float sellPanelXScroll=50;
	/// <summary>
	/// The panel rectangle is recomputed in drawSellPanel, and Update reuses it for sellImage and
	/// for every tap-test area.
	/// </summary>
	private float sellPanelX;
	private float sellPanelY;
	private float sellPanelWidth;
	private float sellPanelHeight;
	
	/// <summary>
	/// A value of -1 means no item is staged for sale. attemptToSellItem sets it, and a confirm or
	/// cancel tap in Update resets it.
	/// </summary>
	public int sellItemID=-1;
	public int sellItemType=-1;
	/// <summary>
	/// Inventory slot of the staged item; it is handed to consumeTool when the sale completes.
	/// </summary>
	private int sellItemPos=-1;
	
	/// <summary>
	/// Index into the soldItems arrays of the entry picked for buy-back, or -1 when none is picked.
	/// </summary>
	private int buyBackItem=-1;
	
	public GUITexture sellImage;
	public GUITexture cancelButton;
	public GUIText sellText;
	public GUIText sellOnlyText;
	public GUIText buyBackText;
	public GUITexture sellItem;
	public int sellItemColor;
	public GameObject sellItem3D;
	float itemWidth=128f;
	float itemHeight=128f;
	public bool sellOpen=false;
	public bool sellActivated=false;
	/// <summary>
	/// Time.time until which the "can't sell" message shows; while it lies in the future the
	/// buy-back strip is also hidden.
	/// </summary>
	float sellOnlyTime;
	
	public GUITexture buyBackBox;
	float xgap=112f;
	int totalBuyBacks=0;
	/// <summary>
	/// Parallel arrays with one slot per buy-back entry; only the first totalBuyBacks slots are in
	/// use, so at most 64 sold items can be bought back.
	/// </summary>
	int[] soldItemsID=new int[64];
	int[] soldItemsType=new int[64];
	int[] soldItemsColor=new int[64];
	/// <summary>
	/// Sale counts per food type, indexed by sellItemType; food never enters the buy-back arrays.
	/// </summary>
	int[] soldFruitAndVeg=new int[16];
	
	float buyBackBoxStartXScroll=0;
	float buyBackBoxStartX=0;
	float buyBackBoxStartY=0;
	float buyBackBoxWidth=0;
	float buyBackBoxHeight=0;
	
	/// <summary>
	/// Scale factors from a 1024-wide reference layout to the real screen.
	/// </summary>
	float xoff,yoff;
	bool mousedown;
	Vector3 touchStart;
	Vector3 touchContinue;
	Vector3 ptouchContinue;
	Vector3 touchDiff;
	bool dragging;
	float dragAmountX;
	float momentumX;
	/// <summary>
	/// Strip offset in pixels: 0 shows the first box, and -xgap*n brings box n into that place.
	/// </summary>
	float totalXScroll;
	float ptotalXScroll;
	/// <summary>
	/// Snap target index for the strip; it is -1 while the finger is down and is picked again after
	/// release once momentum slows.
	/// </summary>
	int closestBox;
	/// <summary>
	/// Set by attemptToSellItem so that Update skips the tap logic for one frame and the input that
	/// dropped the item does not also count as a confirm tap.
	/// </summary>
	bool ignoreInput;

	// Use this for initialization
	void Start ()
	{	
		// The iPad uses a 700-high reference instead of 600; for example, 2048x1536 gives xoff 2
		// and yoff about 2.19.
		if (pbs.getIsIpad()) 
		{
			xoff=Screen.width/1024f;
			yoff=Screen.height/700f;
		}
		else {
			xoff=Screen.width/1024f;
			yoff=Screen.height/600f;
		}
		sellPanelXScroll=500f*xoff;
		buyBackBoxStartXScroll=0;
		
		xgap*=xoff;
		itemWidth*=xoff;
		itemHeight*=yoff;
		sellText.fontSize=(int)(32*xoff);
		sellOnlyText.fontSize=(int)(32*xoff);
		buyBackText.fontSize=(int)(32*xoff);
		
		// A phase of 0 makes Update start the seller's dialog without a tap, and that happens only
		// once because the phase is then incremented and saved.
		storeSellerTalkPhase=PreviewLabs.PlayerPrefs.GetInt("storeSellerTalk");
		storeBuyerTalkPhase=PreviewLabs.PlayerPrefs.GetInt("storeBuyerTalk");
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Tap tests, coin changes and inventory calls all go through hudcontrol, so nothing runs
		// until it exists.
		if (pbs.hudcontrol==null)
		{
			return;
		}
		
		storeSeller.RotateTowards(pbs.player.transform.position-storeSeller.transform.position,5);
		storeBuyer.RotateTowards(pbs.player.transform.position-storeBuyer.transform.position,5);
		
		if (sellOpen)
		{
			// Each frame moves 20% of the remaining distance, so the slide depends on frame rate:
			// for example, 500 becomes 400, then 320, and so on.
			sellPanelXScroll=Mathf.Lerp(sellPanelXScroll,0,0.2f);
		}
		else {
			
			sellPanelXScroll=Mathf.Lerp(sellPanelXScroll,500f*xoff,0.2f);
		}
		
		sellImage.pixelInset = new Rect(sellPanelX,sellPanelY,sellPanelWidth,sellPanelHeight);
		if (sellOpen)
		{
			cancelButton.enabled=true;
			// The close area is 128x80 scaled pixels at the panel's top-right corner.
			if (pbs.hudcontrol.testAreaTapped2(sellPanelX+sellPanelWidth-128*xoff, sellPanelY+sellPanelHeight-64f*yoff, 128*xoff, 80*yoff))
			{
				closeSellUI();
			}
		}
		
		// A new press resets all drag state so momentum from an earlier swipe does not carry over.
		if (Input.GetMouseButtonDown(0)&&!mousedown)
		{
			touchStart=Input.mousePosition;
			touchDiff=Input.mousePosition;
			touchContinue=Input.mousePosition;
			ptouchContinue=Input.mousePosition;
			mousedown=true;
			dragging=false;
			dragAmountX=0;
			momentumX=0;
		}
		
		if (Input.GetMouseButton(0)&&touchContinue.x>sellPanelX)
		{
			touchContinue=Input.mousePosition;
			// Movement beyond 16 pixels turns the press into a drag. Momentum then eases toward
			// half the per-frame finger delta: a 20-pixel move in one frame gives a target of 10,
			// so momentum goes from 0 to 2.
			if (Vector2.Distance(touchStart,touchContinue)>16f ||dragging)
			{
				dragging=true;
				momentumX=Mathf.Lerp(momentumX,(touchContinue.x-ptouchContinue.x)/2f,0.2f);
				ptouchContinue=touchContinue;
			}
		}
		totalXScroll+=momentumX*1.01f;
		
		// These two checks clamp the offset to the range from -xgap*(totalBuyBacks-1) to 0; with
		// xgap 112 and 5 boxes, that range is -448 to 0.
		if (totalXScroll>0)
		{
			totalXScroll=0;
		}
		if (totalXScroll<-xgap*(totalBuyBacks-1))
		{
			totalXScroll=-xgap*(totalBuyBacks-1);
		}
		
		// Once the finger is up and momentum is below 2 in magnitude, this picks the box whose
		// position -xgap*c is nearest. If leftover momentum points past that box, it steps one box
		// further. For example, with xgap 112, an offset of -130 and momentum -1, box 1 at -112 is
		// nearest but lies behind, so the target becomes box 2.
		if (momentumX>-2f&&momentumX<2f&&!mousedown&&closestBox==-1)
		{
			float dist=1000;
			for (int c=0;c<64;c++)
			{
				float d=Mathf.Abs(totalXScroll)-Mathf.Abs(xgap*c);
				if (d<0)
				{
					d=Mathf.Abs(xgap*c)-Mathf.Abs(totalXScroll);
				}
				if (d<dist)
				{
					dist=d;
					closestBox=c;
				}
			}
			if (momentumX<0&&-xgap*closestBox>totalXScroll)
			{
				closestBox++;
			}
			else
			if (momentumX>0&&-xgap*closestBox<totalXScroll)
			{
				closestBox--;
			}
		}
		
		// Snapping happens only while no finger is down, so dragging is never fought.
		if (!mousedown&&closestBox>=0)
		{
			totalXScroll=Mathf.Lerp(totalXScroll,-xgap*closestBox,0.2f);
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			mousedown=false;
			// Clearing the target lets the next slow frame choose a new one.
			closestBox=-1;
		}
		
		// Momentum decays by 10% every frame, which gives the strip its coast.
		momentumX=Mathf.Lerp(momentumX,0,0.1f);
		
		// UI LOGIC
		
		if (ignoreInput)
		{
			ignoreInput=false;
			return;
		}
		
		// In buy-back mode the top strip cancels and the middle area buys; a purchase is not
		// accepted during a drag.
		if (buyBackItem>=0)
		{
			if (pbs.hudcontrol.testCentralAreaTapped2(sellPanelX+sellPanelWidth/2f, sellPanelY+1f*50f*yoff, itemWidth,64))
			{
				buyBackItem=-1;
				pbs.hudcontrol.setHudActive();
			}
			else
			if (!dragging&&pbs.hudcontrol.testCentralAreaTapped2(sellPanelX+sellPanelWidth/2f, sellPanelY+1f*300f*yoff, itemWidth,200f*yoff))
			{
				// The price equals the sale value. The same amount is taken off the newest
				// generation's stats (totalPortraits-1), which reverses what a sale added below.
				pbs.hudcontrol.spendCoins(pbs.hudcontrol.getObjectSaleValue(-1, soldItemsID[buyBackItem], soldItemsType[buyBackItem]));
				
				// remove from total model craft
				pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALEARNEDFROMSALES]-=pbs.hudcontrol.getObjectSaleValue(-1, soldItemsID[buyBackItem], soldItemsType[buyBackItem]);
				pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALEARNED]-=pbs.hudcontrol.getObjectSaleValue(-1, soldItemsID[buyBackItem], soldItemsType[buyBackItem]);
				
				pbs.hudcontrol.addObjectToInventory((HUDControl.UIObjectID)soldItemsID[buyBackItem], soldItemsType[buyBackItem],false,soldItemsColor[buyBackItem]);
				
				// Shifts later entries down to close the gap: removing index 1 from A,B,C leaves
				// A,C with a total of 2.
				for (int c=buyBackItem;c<totalBuyBacks-1;c++) 
				{
					soldItemsID[c]=soldItemsID[c+1];					
					soldItemsType[c]=soldItemsType[c+1];
					soldItemsColor[c]=soldItemsColor[c+1];
				}
				totalBuyBacks--;
				
				buyBackItem=-1;
				// The list has shrunk, so the strip returns to the first box.
				totalXScroll=0;
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CASH);
				
				saveSoldItems();
			}
		}
		
		// ALSO Cancel item sales
		if (sellItemID>=0)
		{
			if (pbs.hudcontrol.testCentralAreaTapped2(sellPanelX+sellPanelWidth/2f, sellPanelY+1*50f*yoff, itemWidth,64))
			{
				sellItemID=-1;
				sellItem.gameObject.SetActive(false);
				sellItemID=-1;
				sellOnlyText.gameObject.SetActive(false);
				pbs.hudcontrol.setHudActive();
			}
			else if (pbs.hudcontrol.testCentralAreaTapped2(sellPanelX+sellPanelWidth/2f, sellPanelY+1*250f*yoff, itemWidth,200f*yoff))
			{
				// When all 64 buy-back slots are full, the sale still completes but is not
				// recorded for buy-back.
				if (totalBuyBacks<soldItemsID.Length)
				{
					if (sellItemID==20) // vege
					{
						Debug.Log("Sold Fruit & Veg Type "+sellItemType);
						soldFruitAndVeg[sellItemType]++;
						pbs.swrve.sendCustomEvent("VT.FOOD.SELL_FOOD",
							"itemId",""+sellItemType);
					}
					else
					{
						soldItemsID[totalBuyBacks]=sellItemID;
						soldItemsType[totalBuyBacks]=sellItemType;
						soldItemsColor[totalBuyBacks]=sellItemColor;
						totalBuyBacks++;
					}
					saveSoldItems();
				}
				pbs.tutorialControl.setTutorialPoint(37);
				
				// Completing the sale removes the item from its slot, pays the sale value, and
				// adds that value to the newest generation's earnings.
				pbs.hudcontrol.consumeTool(sellItemPos);
				pbs.hudcontrol.addToCoins(pbs.hudcontrol.getObjectSaleValue(-1, sellItemID, sellItemType));
				
				// calculate total money
				pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALEARNEDFROMSALES]+=pbs.hudcontrol.getObjectSaleValue(-1, sellItemID, sellItemType);
				pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALEARNED]+=pbs.hudcontrol.getObjectSaleValue(-1, sellItemID, sellItemType);
				sellItem.gameObject.SetActive(false);
				sellItemID=-1;
				sellOnlyText.gameObject.SetActive(false);
				pbs.hudcontrol.setHudActive();
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CASH);
				
				// Returning here keeps the same frame from also handling a shopkeeper tap.
				return;
			}
		}
		
		// Shopkeepers ignore taps while a dialog, another UI, or the house-entry sequence is
		// active.
		if (pbs.speechDialogOn||pbs.hudcontrol.uiIsActive2()||pbs.playerEntersHousePhase>0)
		{
			return;
		}
		
		// A tap counts on release within 6 units of the seller, or the dialog starts automatically
		// on the first visit when the phase is 0. The speech target is placed at +4 x and -2 z
		// from the seller, and the new phase is saved.
		if ((pbs.testTapOnObject(storeSeller.transform.position,6f)!=-1f&&Input.GetMouseButtonUp(0))||storeSellerTalkPhase==0)
		{
			storeSeller.initTalkToPlayer(storeSellerTalkPhase);
			Vector3 v=storeSeller.gameObject.transform.position;
			v.x+=4f;
			v.z-=2f;
			pbs.interiorSpeechTarget=v;
			pbs.npcTarget=storeSeller.gameObject;
			storeSeller.characterName="Felix Middlesome";
			storeSellerTalkPhase++;
			PreviewLabs.PlayerPrefs.SetInt("storeSellerTalk",storeSellerTalkPhase);
			pbs.playMaleOrFemaleHmmm(storeSeller.cg,1);
			// Talking to the seller closes the sell panel.
			closeSellUI();			
			pbs.dialogSpeechControl.testDialogNeeded(20);
		}
		
		// Same as the seller, but the speech target is mirrored to -4 x. There is no automatic
		// first talk and the sell panel stays as it is.
		if (pbs.testTapOnObject(storeBuyer.transform.position,6f)!=-1f&&Input.GetMouseButtonUp(0))
		{
			storeBuyer.initTalkToPlayer(storeBuyerTalkPhase);
			Vector3 v=storeBuyer.gameObject.transform.position;
			v.x-=4f;
			v.z-=2f;
			pbs.interiorSpeechTarget=v;
			pbs.npcTarget=storeBuyer.gameObject;
			storeBuyer.characterName="Oscar Comfortola";
			Debug.Log("Init Talk To Bank Teller");
			storeBuyerTalkPhase++;
			PreviewLabs.PlayerPrefs.SetInt("storeBuyerTalk",storeBuyerTalkPhase);
			pbs.playMaleOrFemaleHmmm(storeBuyer.cg,2);
			
			pbs.dialogSpeechControl.testDialogNeeded(20);
		}
		
	}
	
	/// <summary>
	/// Hides the panel and clears a staged sale; buyBackItem is left as it is.
	/// </summary>
	public void closeSellUI()
	{
		sellActivated=false;
		sellOpen=false;
		sellText.gameObject.SetActive(false);
		sellOnlyText.gameObject.SetActive(false);
		buyBackText.gameObject.SetActive(false);
		sellItem.gameObject.SetActive(false);
		sellItemID=-1;
	}
	
	public void initStoreHolders()
	{
		storeBuyer.cg.GetComponent<Animation>().CrossFade("idlemove");
		storeSeller.cg.GetComponent<Animation>().CrossFade("idlemove");
	}
	
	public bool testTapOnStoreHolders()
	{
		return false;
	}
	
	// ui
	public void drawSellPanel()
	{
		// The panel sits at 694*xoff plus the slide offset and is 65% of a 512x745 reference. At
		// scale 1 it is 332.8 by 484.25 pixels.
		sellPanelX=150f*xoff+544f*xoff+sellPanelXScroll;
		sellPanelY=0f*yoff+24f*yoff;
		sellPanelWidth=512f*xoff*0.65f;
		sellPanelHeight=745f*yoff*0.65f;
		
		cancelButton.pixelInset = new Rect(sellPanelX+(sellPanelWidth-128*xoff)/2f, sellPanelY+20f*yoff, 128*xoff, 50f*yoff);
		
		if (sellOpen)
		{
		
			// sell item
			sellOnlyText.pixelOffset=new Vector3(sellPanelX+sellPanelWidth/2f,sellPanelY+1*170f*yoff,0);
			// The drag prompt shows only when nothing is staged or picked, and the cancel button
			// is hidden then.
			if (sellItemID==-1&&buyBackItem==-1)
			{
				sellText.text="Drag Item\nTo Sell\nHERE";
				sellText.pixelOffset=new Vector3(sellPanelX+sellPanelWidth/2f,sellPanelY+1*380f*yoff,0);
				sellText.gameObject.SetActive(true);
				sellOnlyText.gameObject.SetActive(false);
				cancelButton.gameObject.SetActive(false);
			}
			else
			{
				sellText.gameObject.SetActive(false);
			}
			
			// A rejected attempt shows this message for the 2 seconds set in attemptToSellItem.
			if (sellOnlyTime>Time.time)
			{
				sellOnlyText.text="You can't sell\nthis item!";
				sellOnlyText.gameObject.SetActive(true);
			}
			
			// A staged item replaces the message with its sale price.
			if (sellItemID>=0)
			{
				sellOnlyText.text="Sell this item\nfor "+pbs.hudcontrol.getObjectSaleValue(-1, sellItemID, sellItemType)+" coins?";
				sellOnlyText.gameObject.SetActive(true);
				sellItem.pixelInset=new Rect(sellPanelX+sellPanelWidth/2f-itemWidth/2f,sellPanelY+1f*240f*yoff,itemWidth,itemHeight);
				sellItem.gameObject.SetActive(true);
				cancelButton.gameObject.SetActive(true);
			}
			else
			{
				sellItem.gameObject.SetActive(false);
			}
			
			// buy back item
			if (buyBackItem>=0)
			{
				sellOnlyText.text="Buy back this item\nfor "+pbs.hudcontrol.getObjectSaleValue(-1, soldItemsID[buyBackItem], soldItemsType[buyBackItem])+" coins?";
				sellItem.pixelInset=new Rect(sellPanelX+sellPanelWidth/2f-itemWidth/2f,sellPanelY+1f*240f*yoff,itemWidth,itemHeight);
				sellOnlyText.gameObject.SetActive(true);
				sellItem.gameObject.SetActive(true);
				sellItem.texture=pbs.hudcontrol.getToolTexture(soldItemsID[buyBackItem], soldItemsType[buyBackItem]);
				cancelButton.gameObject.SetActive(true);
			}
			
			// buy back items
			buyBackBoxStartX=100f*xoff+totalXScroll;
			if (pbs.getIsIpad())
			{
				buyBackBoxStartY=200f*yoff+300f*yoff;
			}
			else {
				buyBackBoxStartY=200f*yoff+200f*yoff;
			}
			buyBackBoxWidth=108f*xoff;
			buyBackBoxHeight=108f*yoff;
			float itemOnBoxWidth=80;
			float itemOnBoxHeight=80;
			Rect buyBackBoxPos=new Rect(buyBackBoxStartX,buyBackBoxStartY,buyBackBoxWidth,buyBackBoxHeight);
			// The icon is inset by (box width - 80)/2 on both axes; at xoff 1 that is 14 pixels.
			Rect buyBackItemPos=new Rect(buyBackBoxStartX+(buyBackBoxWidth-itemOnBoxWidth)/2f,buyBackBoxStartY+(buyBackBoxWidth-itemOnBoxWidth)/2f,itemOnBoxWidth,itemOnBoxHeight);
		
			// if not reselling and not in a dialog
			if (sellItemID==-1&&buyBackItem==-1&&sellOnlyTime<Time.time)
			{
				// The group shifts drawing by sellPanelX+14*xoff, so box rectangles are relative
				// to it. The tap test adds that offset back to get screen X.
				GUI.BeginGroup(new Rect(sellPanelX+14f*xoff,0,500,2000));
				for (int c=0;c<totalBuyBacks;c++)
				{
					GUI.DrawTexture(buyBackBoxPos,buyBackBox.texture);
	
					// The icon is tinted with the stored colour, and the colour is reset to white
					// so the next box frame is not tinted.
					GUI.color=pbs.townFeatureUI.getIconColor(soldItemsColor[c]);
					GUI.DrawTexture(buyBackItemPos,pbs.hudcontrol.getToolTexture(soldItemsID[c], soldItemsType[c]));
					GUI.color=Color.white;
					
					if (!dragging&&pbs.hudcontrol.testAreaTapped2(sellPanelX+14f*xoff+buyBackBoxPos.x, 1f*100f*yoff, buyBackBoxPos.width, buyBackBoxPos.height))
					{
						Debug.Log("Tap on buy back box "+c);
						buyBackItem=c;
					}
						
					buyBackBoxPos.x+=xgap;
					buyBackItemPos.x+=xgap;
				}	
				GUI.EndGroup();
				
			}
			
			// The buy-back header shows only when there is something to buy back and nothing is
			// selected.
			if (totalBuyBacks>0&&sellItemID==-1&&buyBackItem==-1)
			{
				buyBackText.pixelOffset=new Vector3(sellPanelX+sellPanelWidth/2f,sellPanelY+1*56f*yoff,0);
				buyBackText.gameObject.SetActive(true);	
			}
			else
			{
				buyBackText.gameObject.SetActive(false);
			}
		}
	}

	// sell functions	
	public void attemptToSellItem(int c, int id, int type, int col, int used)
	{
		sellItemID=id;
		sellItemType=type;
		sellItemPos=c;
		sellItemColor=col;
		sellItem.texture=pbs.hudcontrol.getToolTexture(id,sellItemType);
		sellItem.color=pbs.townFeatureUI.getIconColor(col);
		if (pbs.hudcontrol.getObjectSaleValue(c,sellItemID,sellItemType)==0||sellItemID==13||used>0||pbs.hudcontrol.uiIconIsFedex[c]>0) // story item - don't sell
		{
			sellItemID=-1;
			sellOnlyTime=Time.time+2;
		}
		ignoreInput=true;
	}
	
	// buybacks
	public void saveSoldItems()
	{
		int c,d=0;
		char[] chars=new char[1024];
		chars[d]=(char)(totalBuyBacks+1);
		d++;
		for (c=0;c<totalBuyBacks;c++)
		{
			chars[d]=(char)(soldItemsID[c]+1);	
			chars[d+1]=(char)(soldItemsType[c]+1);
			chars[d+2]=(char)(soldItemsColor[c]+1);
			d+=3;
		}
		chars[d]='\0';
		chars[d+1]='\0';
		
		string s=new string(chars);
			
		PreviewLabs.PlayerPrefs.SetString("SoldItems", s);
	}
	
	/// <summary>
	/// Reverses saveSoldItems by subtracting 1 from each char; a missing or empty value leaves the
	/// current list unchanged.
	/// </summary>
	public void loadSoldItems()
	{
		int c,d=0;
		char[] chars=new char[1024];
		
		string s=PreviewLabs.PlayerPrefs.GetString("SoldItems");
		if (!string.IsNullOrEmpty(s))
		{
			chars=s.ToCharArray();
			totalBuyBacks=chars[d]-1;
			d++;
			for (c=0;c<totalBuyBacks;c++)
			{
				soldItemsID[c]=chars[d]-1;	
				soldItemsType[c]=chars[d+1]-1;
				soldItemsColor[c]=chars[d+2]-1;
				d+=3;
			}
		}
    }
	
	public void closeStore() 
	{
		closeSellUI();
	}
	
	/// <summary>
	/// Sums only food types 0 to 5.
	/// </summary>
	public int getTotalSoldFood()
	{
		int total=0;
		for (int c=0;c<6;c++)
		{
			total+=soldFruitAndVeg[c];
		}
		return total;
	}
	
	public int getTotalSoldFoodType(int type)
	{
		return soldFruitAndVeg[type];
	}
	
	/// <summary>
	/// Takes one sale from the lowest-numbered food type that has any, and returns false when all
	/// six counts are 0.
	/// </summary>
	public bool consumeSoldFood()
	{
		for (int c=0;c<6;c++)
		{
			if (soldFruitAndVeg[c]>0)
			{
				soldFruitAndVeg[c]--;
				return true;
			}
		}
		return false;
	}
	
	private void removeSoldItem(int buyBackItem)
	{
		for (int c=buyBackItem;c<totalBuyBacks-1;c++) 
		{
			soldItemsID[c]=soldItemsID[c+1];					
			soldItemsType[c]=soldItemsType[c+1];
			soldItemsColor[c]=soldItemsColor[c+1];
		}
		totalBuyBacks--;
	}
	
	/// <summary>
	/// Empties the buy-back list and its saved key, reports the six-type food total as expired,
	/// then zeroes those counts. The array contents stay, but a count of 0 means they are never
	/// read.
	/// </summary>
	public void deleteSoldItems()
	{
		totalBuyBacks=0;
		
		PreviewLabs.PlayerPrefs.DeleteKey("SoldItems");
		int total=0;
		for (int c=0;c<6;c++)
		{
			total+=soldFruitAndVeg[c];
		}
		pbs.swrve.sendCustomEvent("VT.FOOD.EXPIRE",
			"amount",""+total,
			"inventory","0");
		for (int c=0;c<6;c++)
		{
			soldFruitAndVeg[c]=0;
		}
	}
}
