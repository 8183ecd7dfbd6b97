/*
 * Runs one frame of a sliding purchase panel that serves several shops: town feature upgrades, a
 * general store, a clothes store, a tent vendor and a bank selling house restyles and upgrades,
 * each chosen by flags. updateFeatureMenu first eases the panel in or out through the vertical
 * offset uiYPos and handles taps on the category tabs. It then turns mouse drags into momentum
 * that scrolls totalXScroll and snaps it to the nearest box, and lays out up to 16 preview boxes
 * with their models and name and price labels. The entry nearest the centre, kept in vizEntry, is
 * what the try-on button and the purchase flow act on. Buying takes two steps through
 * buyingProcess: a centre tap opens a confirm popup and sets it to 1, and a later frame reads the
 * popup's answer, applies the purchase (inventory, saved prefs, house rebuild, stats and
 * analytics) and spends the coins.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class TownFeatureUI : MonoBehaviour
{
    /// <summary>
    /// Handles one frame of the panel and must be called again on every frame. It returns early
    /// while pbs is not ready, while neither the feature panel nor the store panel is on, or while
    /// a menu popup is showing. Because of that last check, the popup answers read further down are
    /// only seen on frames after isPopupOn() has turned false.
    /// </summary>
    public void updateFeatureMenu()
    {
        // i, i2 and i3 are shared loop counters. i is reused by many separate loops below, so no
        // loop may rely on the value another one left in it.
        int i;
        int i2;
        int i3;
        // Extra size in pixels for the selected category tab. The tab is drawn f1 wider and taller
        // and moved left and down by f1/2, so it stays centred on its unselected slot.
        float f1 = 8f * (xoff);

        if (!pbs.ready)
        {
            return;
        }

        if (!townFeatureUIOn && !townStoreUIOn)
        {
            return;
        }
        // Hides the normal HUD but keeps the coin display. This runs on every frame the panel is
        // up, including frames that then return because a popup is open.
        pbs.hudcontrol.turnOffHUDKeepCoins();

        if (pbs.menuControl.isPopupOn())
        {
            return;
        }

        // uiYPos is a vertical offset added to every panel element. While closing, it moves 10% of
        // the remaining distance toward -Screen.height each frame. With a 768 px screen it goes 0,
        // -76.8, -145.9 and so on, and the panel counts as shut once it passes -752.
        if (uiClose)
        {
            uiYPos = Mathf.Lerp(uiYPos, -Screen.height, 0.1f);
            if (uiYPos < -Screen.height + 16)
            {
                // Closing the feature panel hands control back to the town hall menu unless the
                // coins menu is open. Closing the store panel turns the full HUD back on. uiClose
                // is then cleared so the next opening slides in again.
                if (townFeatureUIOn)
                {
                    townFeatureUIOn = false;

                    if (pbs.menuControl.getOpenMenu() != MenuControl.Menus.COINS_MENU)
                    {
                        pbs.hudcontrol.activateTownHallMenu();

                    }
                }
                else
                {
                    townStoreUIOn = false;
                    pbs.hudcontrol.turnOnHUD();
                }

                uiClose = false;
                return;
            }
        }
        else
        {
            // While open, the offset eases back toward 0 by the same 10% per frame, so the panel
            // slides up from wherever it last was.
            uiYPos = Mathf.Lerp(uiYPos, 0f, 0.1f);
        }

        // In the tent the panel is shorter and is re-centred vertically, 50*yoff below the middle.
        // Elsewhere uiPanelY keeps its current value and only the height changes.
        if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
        {
            uiHeight = 446.05002f * yoff;
            uiPanelY = (Screen.height - uiHeight) / 2 - 50 * yoff;
            uiPanel.pixelInset = new Rect(uiPanelX, uiPanelY + uiYPos, uiWidth, uiHeight);
        }
        else
        {
            uiHeight = 527.14996f * yoff;
            uiPanel.pixelInset = new Rect(uiPanelX, uiPanelY + uiYPos, uiWidth, uiHeight);
        }
        // The title is centred horizontally on the panel, sits 54*yoff below the panel's top edge
        // and moves with the slide offset.
        uiTitle.pixelInset = new Rect(uiPanelX + (uiWidth - uiTitleWidth) * 0.5f, uiPanelY + uiYPos + uiHeight - 54 * yoff, uiTitleWidth, uiTitleHeight);
        // With bigInform the description uses a larger font and is placed inside the panel area.
        // Otherwise it uses a smaller font below the panel, placed lower on iPad.
        if (bigInform)
        {
            featureDescription.fontSize = (int)(32f * fontSizeAdjust);
            featureDescription.pixelOffset = new Vector2(Screen.width / 2, uiPanelY + 200 * yoff + uiYPos);
        }
        else
        {
            featureDescription.fontSize = (int)(22f * fontSizeAdjust);
            if (pbs.getIsIpad())
            {
                featureDescription.pixelOffset = new Vector2(Screen.width / 2, uiPanelY - 80 * yoff + uiYPos);
            }
            else
            {
                featureDescription.pixelOffset = new Vector2(Screen.width / 2, uiPanelY - 50 * yoff + uiYPos);
            }
        }

        featureDescription.enabled = true;

        // num2 is reused. It first holds the index of the last entry, used as the scroll limit,
        // and later the entry count, used for layout.
        int num2;
        // The tent shows no category tabs and no title. Every other panel draws totalCategories
        // tabs and handles taps on them.
        if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
        {
            uiTitle.enabled = false;
        }
        else
        {

            for (i = 0; i < totalCategories; i++)
            {
                uiTitle.enabled = true;

                // Once both bankOn and houseInteriorComplete are set, every tab is skipped here,
                // so no tab is drawn or tappable.
                if (bankOn && houseInteriorComplete)
                {
                    continue;
                }
                // The tap test uses the rectangle the tab had before this frame's resize. A tab
                // that was selected last frame is therefore tested with its enlarged rectangle.
                float f1a = categoryBox[i].pixelInset.x;
                float f2a = categoryBox[i].pixelInset.y;
                float f3a = categoryBox[i].pixelInset.width;
                float f4a = categoryBox[i].pixelInset.height;
                categoryBox[i].enabled = true;

                if (currentCat == i)
                {
                    // The selected tab is drawn at half brightness and enlarged. Unselected tabs
                    // use quarter brightness in their normal slot, spaced uiCategoryXSpace apart
                    // starting from uiCategoryXStart.
                    categoryBox[i].color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    categoryBox[i].pixelInset = new Rect(uiPanelX + uiCategoryXStart + uiCategoryXSpace * i - f1 / 2, uiCategoryYStart - f1 / 2 + uiYPos, uiCategoryWidth + f1, uiCategoryHeight + f1);
                }
                else
                {
                    categoryBox[i].color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                    categoryBox[i].pixelInset = new Rect(uiPanelX + uiCategoryXStart + uiCategoryXSpace * i, uiCategoryYStart + uiYPos, uiCategoryWidth, uiCategoryHeight);
                }

                // A tab tap counts only when the touch was not a drag, so a swipe across a tab
                // does not switch categories. The dragging flag read here is the one left by the
                // previous frame's input handling.
                if (pbs.hudcontrol.testAreaTapped(f1a, f2a, f3a, f4a) && !dragging)
                {
                    pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
                    currentCat = i;

                    // In the bank the tabs only swap the description text: index 0 shows
                    // bankCat0Text and any other index shows bankCat1Text.
                    if (bankOn)
                    {
                        if (i == 0)
                        {
                            featureDescription.text = bankCat0Text;
                        }
                        else
                        {
                            featureDescription.text = bankCat1Text;
                        }
                    }

                    // Store tabs reload the carousel with initStoreCategory(i), and feature tabs
                    // load one of five category arrays. An index above 4 still becomes currentCat
                    // but loads nothing.
                    if (townStoreUIOn)
                    {

                        switch (i)
                        {
                            case 0:
                                initStoreCategory(0);
                                break;
                            case 1:
                                initStoreCategory(1);
                                break;
                            case 2:
                                initStoreCategory(2);
                                break;
                            case 3:
                                initStoreCategory(3);
                                break;
                            case 4:
                                initStoreCategory(4);
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:
                                initCategory(category_waterFeatures);
                                break;
                            case 1:
                                initCategory(category_statues);
                                break;
                            case 2:
                                initCategory(category_lightingClocks);
                                break;
                            case 3:
                                initCategory(category_seating);
                                break;
                            case 4:
                                initCategory(category_misc);
                                break;
                        }
                    }
                }
            }
        }

        // The camera that renders the preview models is switched on every frame the panel is laid
        // out.
        featuresCamera.gameObject.SetActive(true);

        Vector3 vector32 = Input.mousePosition;

        // A new press copies its position into all four touch trackers and clears the drag flag
        // and momentum. A tap therefore stops any scrolling still in progress.
        if ((Input.GetMouseButtonDown(0)) && (!mousedown))
        {
            touchStart = vector32;
            touchDiff = vector32;
            touchContinue = vector32;
            ptouchContinue = vector32;
            mousedown = true;
            dragging = false;
            dragAmountX = 0f;
            momentumX = 0f;
        }

        // Scales pixel movement into momentum by screen width: 0.16 at 1024 px wide, 0.08 at 2048
        // px. Swiping the same fraction of the screen gives the same momentum.
        float fracsize = (0.16f) * (1024f / Screen.width);
        if (Input.GetMouseButton(0))
        {
            touchContinue = vector32;

            // A press turns into a drag once it is more than 16 pixels from where it began, and
            // stays a drag until release. While dragging, momentum moves 20% per frame toward the
            // last frame's horizontal movement times fracsize.
            if (Vector2.Distance((Vector2)touchStart, (Vector2)touchContinue) > 16 || dragging)
            {
                dragging = true;

                momentumX = Mathf.Lerp(momentumX, (touchContinue.x - ptouchContinue.x) * fracsize, 0.2f);
                ptouchContinue = touchContinue;
            }
        }

        if (townStoreUIOn)
        {
            // In the store the last index is taken from the per-category count. In the feature
            // panel it is taken from the length of the category array.
            num2 = categorytots[currentCat] - 1;
        }
        else
        {
            num2 = category.Length - 1;
        }

        // Momentum is added to the scroll position at 1% per frame. The result is clamped between
        // -xgap*num2, which puts the last entry at x 0, and 0, which puts the first entry there.
        totalXScroll += momentumX * 0.01f;
        if (totalXScroll > 0)
        {
            totalXScroll = 0;
        }
        if (totalXScroll < -xgap * num2)
        {
            totalXScroll = -xgap * num2;
        }


        // Snapping starts once momentum is below 2 in either direction and the finger is up. The
        // nearest box is found once and kept in closestBox until the next release resets it to -1.
        if (momentumX > -2f && momentumX < 2f && !mousedown && closestBox == -1)
        {
            float closestDist = 1000f;
            // Searches box indices 0 to 299 for the one whose offset xgap*i is closest to the
            // scroll amount; on a tie the lower index wins. Example with xgap 0.5 and totalXScroll
            // -1.2: i 2 is 0.2 away and i 3 is 0.3 away, so closestBox becomes 2.
            for (i = 0; i < 300; i++)
            {
                float d = Mathf.Abs(totalXScroll) - Mathf.Abs(xgap * i);
                if (d < 0)
                {
                    d = Mathf.Abs(xgap * i) - Mathf.Abs(totalXScroll);
                }
                if (d < closestDist)
                {
                    closestDist = d;
                    closestBox = i;
                }
            }

            // Leftover momentum pushes the snap one box further in its own direction. In the
            // example, negative momentum with -1.0 > -1.2 moves the target to box 3. Positive
            // momentum with the scroll already past the box moves the target back by one.
            if (momentumX < 0f && -xgap * closestBox > totalXScroll)
            {
                closestBox++;
            }
            else if (momentumX > 0f && -xgap * closestBox < totalXScroll)
            {
                closestBox--;
            }
        }

        // While the finger is up, the scroll eases 20% per frame toward the snapped position
        // -xgap*closestBox.
        if (!mousedown && closestBox >= 0)
        {
            totalXScroll = Mathf.Lerp(totalXScroll, -xgap * closestBox, 0.2f);
        }

        // ptotalXScroll holds the last snapped box index, so the tick sound plays once each time
        // the snap target changes.
        if (ptotalXScroll != closestBox && closestBox != -1)
        {
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_TICK);
            ptotalXScroll = closestBox;
        }

        if (townStoreUIOn)
        {
            num2 = categorytots[currentCat];
        }
        else
        {
            num2 = category.Length;
        }

        // All 16 preview boxes and their labels are hidden every frame. Only entries that land on
        // screen are switched back on below.
        for (i = 0; i < 16; i++)
        {
            uiBox[i].SetActive(false);
            textTitle[i].enabled = false;
            textCost[i].enabled = false;
        }

        int topEntry;

        // vizEntry stays 0 when no label lands in the middle band.
        int vizEntry = 0;
        int entryNum = 0;
        // Entry i sits at x = totalXScroll + i*xgap and uses box i & 15, so at most 16 entries can
        // show at once. A box is shown when its x is in [-1, 1), and uiBoxID records which entry
        // it holds. A box whose entry is off screen keeps its old uiBoxID.
        for (i = 0; i < num2; i++)
        {
            Vector3 pos = uiBox[entryNum].transform.position;
            pos.x = totalXScroll + i * xgap;
            if (pos.x >= -1 && pos.x < 1)
            {
                // The vertical position follows the slide offset, scaled by 900*yoff on iPad and
                // 750*yoff elsewhere.
                if (pbs.getIsIpad())
                {
                    pos.y = -0.8f + uiYPos / (900 * yoff);
                }
                else
                {
                    pos.y = -0.8f + uiYPos / (750 * yoff);
                }
                uiBox[entryNum].SetActive(true);
                uiBox[entryNum].transform.position = pos;
                uiBoxID[entryNum] = i;
            }
            entryNum++;
            entryNum = entryNum & 15; // max of 16 max display
        }

        // Store branch: for each of the first min(16, num2) boxes, the model of the entry that box
        // holds is moved to the box's x. Its height and rotation then depend on the item's ID,
        // type and category.
        if (townStoreUIOn)
        {
            topEntry = 0;

            Renderer[] renderers;

            int vi = 16;
            if (vi > num2)
            {
                vi = num2;
            }
            while (topEntry < vi)
            {
                // Default model height for store items. The branches below replace it for
                // particular kinds of item.
                Vector3 pos = categoryItems[currentCat, uiBoxID[topEntry]].transform.position;
                pos.x = uiBox[topEntry].transform.position.x;
                pos.y = -0.37f + uiYPos / (750 * yoff);
                categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                // f1local is the yaw added on every frame in the last branch, which makes those
                // models turn 1 degree per call.
                float f1local = 1f;
                // && binds tighter than ||. This therefore matches categories 2 and above outside
                // the clothes store, or any potion in any store.
                if ((int)currentCat >= 2 && clothesStoreOn == false 
                    || categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.POTION
                    )
                {
                    pos.y = -0.3f + uiYPos / (750 * yoff);
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                    // These branches set a fixed height and write the rotation back as read, so
                    // these models do not turn.
                    Quaternion quat = categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation;
                    Vector3 vec = quat.eulerAngles;
                    quat.eulerAngles = vec;
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation = quat;

                    // Every child transform is moved to layer 23, the layer this method puts on
                    // every preview model.
                    Transform[] transforms = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }
                }
                else if (categoryItemID[currentCat, uiBoxID[topEntry]] == 2 || 
                            categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.SEED || 
                            categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.LOTTERY_TICKET)
                {
                    pos.y = -0.28f + uiYPos / (750 * yoff);
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                    Quaternion quat = categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation;
                    Vector3 vec = quat.eulerAngles;
                    quat.eulerAngles = vec;
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation = quat;

                    Transform[] transforms = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }

                }
                else if (categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.FURNITURE_BILLBOARD)
                {
                    // Billboard items get extra height equal to the y position of their
                    // miscBillboardItems entry divided by 20. Type 4 sits 0.05 lower than the
                    // other types.
                    float f3a = (miscBillboardItems[categoryItemType[currentCat, uiBoxID[topEntry]]].transform.position.y) / 20f;
                    switch (categoryItemType[currentCat, uiBoxID[topEntry]])
                    {
                        case 4:
                            pos.y = -0.4f + f3a + uiYPos / (750 * yoff);
                            break;
                        default:
                            pos.y = -0.35f + f3a + uiYPos / (750 * yoff);
                            break;
                    }
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                    f1local = 0f;
                    Quaternion quat = categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation;
                    Vector3 vec = quat.eulerAngles;
                    // Billboard types 31 and above face 30 degrees; lower types face 180 degrees.
                    if (categoryItemType[currentCat, uiBoxID[topEntry]] >= 31)
                    {
                        vec.y = 30f;
                    }
                    else
                    {
                        vec.y = 180f;
                    }
                    quat.eulerAngles = vec;

                    categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation = quat;

                    Transform[] transforms = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }

                }
                else if (categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.FISHING_POND)
                {
                    // A fishing pond in category 0 only changes height. In any other category it
                    // faces 200 degrees and, when playerHouseStyle is 0, moves 0.03 to the right.
                    if (currentCat == 0)
                    {
                        pos.y = -0.3f + uiYPos / (750 * yoff);
                        categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                    }
                    else
                    {
                        pos.y = -0.35f + uiYPos / (750 * yoff);
                        if (playerHouseStyle == 0)
                        {
                            pos.x += 0.03f;
                        }
                        categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                        f1local = 0f;
                        Quaternion quat = categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation;
                        Vector3 vec = quat.eulerAngles;
                        vec.y = 200f;
                        quat.eulerAngles = vec;
                        categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation = quat;
                    }

                    Transform[] transforms = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }
                }
                else
                {
                    // Shoes and accessories get heights by category and type range. Category 0:
                    // below 83 -0.56, 83 to 100 -0.46, 101 and up -0.42. Category 1: below 110
                    // -0.56, 110 to 126 -0.44, 127 to 141 -0.5, 142 to 166 -0.42, 167 and up
                    // -0.46. Category 2 uses -0.3, category 3 uses -0.85, and any other category
                    // keeps the default height.
                    if (categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.SHOES ||
                        categoryItemID[currentCat, uiBoxID[topEntry]] == (int)HUDControl.UIObjectID.ACCESSORY)
                    {
                        if (currentCat < 2)
                        {
                            if (currentCat == 0)
                            {
                                if (categoryItemType[currentCat, uiBoxID[topEntry]] < 83)
                                {
                                    pos.y = -0.56f + uiYPos / (750 * yoff);
                                }
                                else
                                    if (categoryItemType[currentCat, uiBoxID[topEntry]] >= 101)
                                    {
                                        pos.y = -0.42f + uiYPos / (750 * yoff);
                                    }
                                    else
                                    {
                                        pos.y = -0.46f + uiYPos / (750 * yoff);
                                    }
                            }
                            else
                            {
                                if (categoryItemType[currentCat, uiBoxID[topEntry]] < 110)
                                {
                                    pos.y = -0.56f + uiYPos / (750 * yoff);
                                }
                                else
                                    if (categoryItemType[currentCat, uiBoxID[topEntry]] >= 142 && categoryItemType[currentCat, uiBoxID[topEntry]] < 167)
                                    {
                                        pos.y = -0.42f + uiYPos / (750 * yoff);
                                    }
                                    else
                                        if (categoryItemType[currentCat, uiBoxID[topEntry]] >= 167)
                                        {
                                            pos.y = -0.46f + uiYPos / (750 * yoff);
                                        }
                                        else if (categoryItemType[currentCat, uiBoxID[topEntry]] >= 127)
                                        {
                                            pos.y = -0.5f + uiYPos / (750 * yoff);
                                        }
                                        else
                                        {
                                            pos.y = -0.44f + uiYPos / (750 * yoff);
                                        }
                            }
                        }
                        else
                        {
                            if (currentCat == 2)
                            {
                                pos.y = -0.3f + uiYPos / (750 * yoff);
                            }
                            else
                                if (currentCat == 3)
                            {
                                pos.y = -0.85f + uiYPos / (750 * yoff);
                            }
                        }
                        categoryItems[currentCat, uiBoxID[topEntry]].transform.position = pos;
                    }
                    Quaternion quat = categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation;
                    Vector3 vec = quat.eulerAngles;
                    // Models whose name contains Wall face a fixed 30 degrees. Every other model
                    // in this branch turns by f1local, 1 degree, per frame.
                    if (categoryItems[currentCat, uiBoxID[topEntry]].name.Contains("Wall"))
                    {
                        vec.y = 30f;
                    }
                    else
                    {
                        vec.y = vec.y + f1local;
                    }

                    quat.eulerAngles = vec;
                    categoryItems[currentCat, uiBoxID[topEntry]].transform.rotation = quat;

                    // Every material using the named shader is tinted with fcolor at the entry's
                    // colour value, so the model shows the colour being sold.
                    renderers = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<MeshRenderer>();
                    for (i3 = 0; i3 < renderers.Length; i3++)
                    {
                        for (i2 = 0; i2 < renderers[i3].materials.Length; i2++)
                        {
                            if (renderers[i3].materials[i2].shader.name == "DT Shaders/Diffuse Fast")
                            {
                                renderers[i3].materials[i2].color = fcolor[(int)categoryItemCol[currentCat, uiBoxID[topEntry]]];
                            }
                        }
                    }
                    Transform[] transforms = categoryItems[currentCat, uiBoxID[topEntry]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }
                }


                topEntry++;
            }


            // Labels: entry i uses label slot i & 15, the same slot as its box, and is placed from
            // that box's x. Example on a phone: a box at x 0.2 gives a label x of 0.5 + 0.2*1.35 =
            // 0.77.
            topEntry = 0;

            for (i = 0; i < num2; i++)
            {
                Vector3 pos = textTitle[topEntry].transform.position;
        
                if (pbs.getIsIpad())
                {
                    pos.x = 0.5f + (uiBox[topEntry].transform.position.x) * 1.7f;
                }
                else
                {
                    pos.x = 0.5f + (uiBox[topEntry].transform.position.x) * 1.35f;
                }

                // Labels outside -1 to 2 stay hidden. The slot counter still advances, so the next
                // entry uses the next slot.
                if (pos.x < -1f || pos.x > 2f)
                {
                    topEntry++;
                    topEntry = topEntry & 15;
                    continue;
                }

                textTitle[topEntry].enabled = true;
                textCost[topEntry].enabled = true;

                textTitle[topEntry].transform.position = pos;
                string str2 = pbs.hudcontrol.getObjectStringID(categoryItemID[currentCat, uiBoxID[topEntry]], categoryItemType[currentCat, uiBoxID[topEntry]]);

                // Names containing Modern or Chic get the colorStrings name for the entry's colour
                // value put in front.
                if (str2.Contains("Modern") || str2.Contains("Chic"))
                {
                    str2 = colorStrings[(int)categoryItemCol[currentCat, uiBoxID[topEntry]]] + " " + str2;
                }

                textTitle[topEntry].text = str2;

                pos.y = 0.26f;
                textCost[topEntry].transform.position = pos;


                int rarity = pbs.hudcontrol.getObjectRarity(-1, categoryItemID[currentCat, uiBoxID[topEntry]], categoryItemType[currentCat, uiBoxID[topEntry]], categoryItemCol[currentCat, uiBoxID[topEntry]]);
                // Rarity 1 colours the name blue, rarity 2 purple, and any other value white.
                if (rarity == 1)
                {
                    textTitle[topEntry].color = new Color(0f, 0.5f, 1f);
                }
                else if (rarity == 2)
                {
                    textTitle[topEntry].color = new Color(0.5f, 0f, 1f);
                }
                else
                {
                    textTitle[topEntry].color = Color.white;
                }

                // The price is the object's value times a percentage discount, using integer
                // division: houseDiscount in the bank, storeDiscount elsewhere. For example, value
                // 250 at 85 gives 21250/100 = 212 coins.
                int featureAmount = pbs.hudcontrol.getObjectValue(-1, categoryItemID[currentCat, uiBoxID[topEntry]], categoryItemType[currentCat, uiBoxID[topEntry]]);

                if (bankOn)
                {
                    featureAmount = (featureAmount * houseDiscount) / 100;
                }
                else
                {
                    featureAmount = (featureAmount * storeDiscount) / 100;
                }


                textCost[topEntry].text = string.Empty + featureAmount.ToString() + " coins";


                // pixelOffset carries the slide offset, so the labels move with the panel.
                textTitle[topEntry].pixelOffset = new Vector2(0, uiYPos);
                textCost[topEntry].pixelOffset = new Vector2(0, uiYPos);

                // A label whose x lies in (0.25, 0.75) marks the centred entry. vizEntry keeps the
                // last slot that qualifies.
                if (pos.x > 0.25f && pos.x < 0.75f)
                {
                    vizEntry = topEntry;
                }
                topEntry++;
                topEntry = topEntry & 15;
            }
        }
        else
        {
            //update UI coordinates
            for (i = 0; i < category.Length; i++)
            {
                // Feature branch: box i shows feature category[uiBoxID[i]] only when uiBoxID[i] is
                // a valid index into category. Unlike the store branch, box and label slots are
                // indexed by i directly, up to category.Length.
                if (uiBoxID[i] >= 0 && uiBoxID[i]< category.Length)
                {
                    // The feature model is placed at its box's x and at its own featureYPos plus
                    // 0.03 plus the slide offset. It is made active, its particle systems are
                    // stopped, and it turns 1 degree about Y each frame.
                    Vector3 pos = features[category[uiBoxID[i]]].transform.position;
                    pos.x = uiBox[i].transform.position.x;
                    pos.y = featureYPos[category[uiBoxID[i]]] + 0.03f + (uiYPos / (750 * yoff));
                    features[category[uiBoxID[i]]].transform.position = pos;
                    features[category[uiBoxID[i]]].SetActive(true);
                    ps = features[category[uiBoxID[i]]].GetComponentsInChildren<ParticleSystem>();
                    for (int c = 0; c < ps.Length; c++)
                    {
                        ps[c].Stop();
                    }
                    features[category[uiBoxID[i]]].transform.Rotate(new Vector3(0, 1, 0));

                    Transform[] transforms = features[category[uiBoxID[i]]].GetComponentsInChildren<Transform>();
                    for (int c = 0; c < transforms.Length; c++)
                    {
                        transforms[c].gameObject.layer = 23;
                    }
                }
            }


            topEntry = 0;
            for (i = 0; i < category.Length; i++)
            {
                // Label slots without a valid entry are hidden and skipped.
                if (uiBoxID[i] < 0 || uiBoxID[i] >= category.Length)
                {
                    textTitle[i].enabled = false;
                    textCost[i].enabled = false;
                    continue;
                }
                else
                {
                    textTitle[i].enabled = true;
                    textCost[i].enabled = true;
                }
                Vector3 pos = textTitle[i].transform.position;

                if (pbs.getIsIpad())
                {
                    pos.x = 0.5f + (uiBox[i].transform.position.x) * 1.7f;
                }
                else
                {
                    // Phone labels here scale box x by 1.25, less than the store's 1.35; iPad uses
                    // 1.7 in both panels.
                    pos.x = 0.5f + (uiBox[i].transform.position.x) * 1.25f;
                }

                textTitle[i].transform.position = pos;
                textTitle[i].text = pbs.dialogControl.dt.featureName2[category[uiBoxID[i]]];
                pos.y = 0.26f;
                textCost[i].transform.position = pos;
                // * and / bind before the string +, so the cost is computed as the integer
                // featureCost*featureDiscount/100 first; for example, 400 at 90 gives 360 coins.
                textCost[i].text = string.Empty + featureCost[category[uiBoxID[i]]] * featureDiscount / 100 + " coins";

                textTitle[i].pixelOffset = new Vector2(0, uiYPos);
                textCost[i].pixelOffset = new Vector2(0, uiYPos);
                if (pos.x > 0.25f && pos.x < 0.75f)
                {
                    vizEntry = i;
                }
            }
        }
        // The clothes store's Try button is centred on the panel near its bottom edge, and placed
        // higher on iPad.
        if (clothesStoreOn)
        {
            if (pbs.getIsIpad())
            {
                tryButton.pixelInset = new Rect(uiPanelX + uiWidth / 2 - 50 * xoff, uiYPos + 110 * yoff, 100 * xoff, 40 * yoff);
            }
            else
            {
                tryButton.pixelInset = new Rect(uiPanelX + uiWidth / 2 - 50 * xoff, uiYPos + 60 * yoff, 100 * xoff, 40 * yoff);
            }

            // && binds before ||. The button is hidden for a male player on category 1 or on an
            // accessory, and for a female player on category 0 or on shoes.
            if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE &&
                currentCat == 1 ||
                pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE &&
                categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.ACCESSORY)
            {
                tryButton.gameObject.SetActive(false);
            }
            else
                if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.FEMALE &&
                currentCat == 0 ||
                pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.FEMALE && 
                categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.SHOES)
            {
                tryButton.gameObject.SetActive(false);
            }
            else
            {
                // featureDescriptionTimer is set 3 seconds ahead after a clothes purchase and
                // hides the button until then. Once that time has passed, showing the button also
                // clears the description.
                if (featureDescriptionTimer > Time.time)
                {
                    tryButton.gameObject.SetActive(false);
                }
                else
                {
                    tryButton.gameObject.SetActive(true);
                    featureDescription.text = string.Empty;
                    // Tapping Try passes the type of the centred entry to tryClothesOn.
                    if (pbs.hudcontrol.testIconTapped(tryButton, 32f))
                    {
                        Debug.Log("TRY THIS!! " + uiBoxID[vizEntry]);

                        tryClothesOn(categoryItemType[currentCat, uiBoxID[vizEntry]]);


                    }
                }
            }
        }


        // Releasing resets the snap target to -1, so the snap search runs again once momentum
        // drops below 2.
        if (Input.GetMouseButtonUp(0))
        {
            mousedown = false;
            closestBox = -1;
            dragAmountX = 0f;
            if (!dragging)
            {
                if (pbs.hudcontrol.testCentralAreaTapped(Screen.width / 2, Screen.height / 2, 256f, 256f))
                {
                    Debug.Log("Tap on item");
                }
            }
        }

        // Momentum shrinks by 10% each frame, for example 10, 9, 8.1, which is what eventually
        // lets the snap take over.
        momentumX = Mathf.Lerp(momentumX, 0f, 0.1f);

        int cost;
        string iname = string.Empty;

        // Price and display name of the centred entry, worked out the same way as its label, for
        // the purchase flow below.
        if (townStoreUIOn)
        {
            cost = pbs.hudcontrol.getObjectValue(-1, categoryItemID[currentCat, uiBoxID[vizEntry]], categoryItemType[currentCat, uiBoxID[vizEntry]]);
            if (bankOn)
            {
                cost = (cost * houseDiscount) / 100;
            }
            else
            {
                cost = (cost * storeDiscount) / 100;
            }

            iname = pbs.hudcontrol.getObjectStringID(categoryItemID[currentCat, uiBoxID[vizEntry]], categoryItemType[currentCat, uiBoxID[vizEntry]]);
            if (iname.Contains("Modern") || iname.Contains("Chic"))
            {
                iname = colorStrings[(int)categoryItemCol[currentCat, uiBoxID[vizEntry]]] + " " + iname;
            }
        }
        else
        {
            cost = (featureCost[category[uiBoxID[vizEntry]]] * featureDiscount) / 100;

            iname = pbs.dialogControl.dt.featureName2[category[uiBoxID[vizEntry]]];
        }


        // buyingProcess 0 is browsing: side taps nudge the carousel and a centre tap starts a
        // purchase. 1 means the code is waiting for the confirm popup's answer.
        if (buyingProcess == 0)
        {
            if (!dragging)
            {
                // A tap left of centre sets momentum to 2 and a tap right of centre sets it to -2.
                // Because this runs after the decay step, the following snap sees leftover
                // momentum of the same sign and moves the target one box toward earlier or later
                // entries.
                if (pbs.hudcontrol.testAreaTapped(Screen.width / 2 - 350f * xoff, Screen.height / 2 - 160f * xoff, 200f * xoff, 256f * yoff))
                {
                    momentumX = 2f;
                }
            }
            if (!dragging)
            {
                if (pbs.hudcontrol.testAreaTapped(Screen.width / 2 + 150f * xoff, Screen.height / 2 - 160f * xoff, 200f * xoff, 256f * yoff))
                {
                    momentumX = -2f;
                }
            }

            if (!dragging)
            {
                // A centre tap starts a purchase and is ignored while the panel is closing. Bank
                // purchases need a player house that has been placed and completed. If the player
                // lacks the coins, only the clothes preview is reset. Otherwise a popup asks for
                // confirmation.
                if (pbs.hudcontrol.testAreaTapped(Screen.width / 2 - 128f * xoff, Screen.height / 2 - 200 * yoff, 256f * xoff, 256f * yoff) && uiClose == false)
                {
                    pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_DESELECT);
                    if (bankOn && pbs.tfc.getPlayerHousePos() == Vector3.zero)
                    {
                        featureDescription.text = pbs.dialogControl.dt.needToBuildHouseFirst;
                    }
                    else if (bankOn && pbs.tfc.getPlayerHousePos() != Vector3.zero && !pbs.tfc.getPlayerHouseComplete())
                    {
                        featureDescription.text = pbs.dialogControl.dt.houseStillIncomplete;
                    }
                    else if (pbs.hudcontrol.hasCoins(cost) == false)
                    {
                        // Not enough coins: in the clothes store the HUD body model goes back to
                        // the player's current clothing, which undoes any try-on. No message is
                        // set here.
                        if (clothesStoreOn)
                        {
                            CharacterGeneration cg = pbs.hudcontrol.playerBodyHUD;
                            CharacterGeneration playerCG = pbs.playerOPC.cg;

                            cg.randomSuit = playerCG.randomSuit;
                            cg.randomTop = playerCG.randomTop;
                            cg.randomBottom = playerCG.randomBottom;
                            cg.randomGlasses = playerCG.randomGlasses;
                            cg.randomFootwear = playerCG.randomFootwear;
                            cg.setModel();
                        }

                    }
                    else
                    {
                        // Inventory space is checked only outside the bank and only for items
                        // other than lottery tickets; lottery tickets are never added to the
                        // inventory below.
                        bool inventoryFull = !bankOn && categoryItemID[currentCat, uiBoxID[vizEntry]] != (int)HUDControl.UIObjectID.LOTTERY_TICKET
                            && pbs.hudcontrol.isInventoryFull(true);

                        if (!inventoryFull)
                        {
                            if (clothesStoreOn)
                            {
                                // A female player buying from category 0, or a male player buying
                                // from category 1, sees a warning text instead of the usual buy
                                // message.
                                if (currentCat == 0 && pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.FEMALE)
                                { 
                                    if (pbs.menuControl.showPopup(iname, string.Empty + cost, pbs.dialogControl.dt.isBoysClothing, MenuControl.ButtonTypes.CONFIRM, MenuControl.ButtonTypes.CANCEL, false))
                                    {
                                        // buyingProcess becomes 1 only when showPopup returns
                                        // true.
                                        buyingProcess = 1;

                                    }

                                }
                                else if (currentCat == 1 && pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                                {
                                    if (pbs.menuControl.showPopup(iname, string.Empty + cost, pbs.dialogControl.dt.isGirlsClothing, MenuControl.ButtonTypes.CONFIRM, MenuControl.ButtonTypes.CANCEL, false))
                                    {
                                        buyingProcess = 1;

                                    }

                                }
                                else
                                {
                                    // The buy message is a template. Its *name and *cost markers
                                    // are replaced with the item name and the price.
                                    string message = pbs.dialogControl.dt.buyObject;
                                    message = message.Replace("*name", iname);
                                    message = message.Replace("*cost", string.Empty + cost);


                                    if (pbs.menuControl.showPopup(iname, string.Empty + cost, message, MenuControl.ButtonTypes.CONFIRM, MenuControl.ButtonTypes.CANCEL, false))
                                    {
                                        buyingProcess = 1;
                                    }
                                }
                            }
                            else
                            {
                                string message = pbs.dialogControl.dt.buyObject;
                                message = message.Replace("*name", iname);
                                message = message.Replace("*cost", string.Empty + cost);


                                if (pbs.menuControl.showPopup(iname, string.Empty + cost, message, MenuControl.ButtonTypes.CONFIRM, MenuControl.ButtonTypes.CANCEL, false))
                                {
                                    buyingProcess = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
            if (buyingProcess == 1)
        {
            // Response 0 ends the purchase without buying and restores the welcome text in the
            // store and town upgrade panels. The bank, the clothes store and the tent keep their
            // current text.
            if (pbs.menuControl.getButtonResponse(0))
            {
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
                buyingProcess = 0;
                if (bankOn || clothesStoreOn || pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
                {
                }
                else if (townStoreUIOn)
                {
                    featureDescription.text = pbs.dialogControl.dt.welcomeToStore;
                }
                else
                {
                    featureDescription.text = "Welcome to Town Upgrades!\nTake a look around. We have lots to buy.";
                }
            }
            else if (pbs.menuControl.getButtonResponse(1))
            {
                // Response 1 completes the purchase. The branches below apply it, and the coins
                // are spent after whichever branch runs.
                buyingProcess = 0;

                string str1 = string.Empty;

                if (bankOn)
                {
                    // Bank category 1 is a house restyle. The styles of the chosen house model are
                    // packed into one int and saved under HouseStyle.
                    if (currentCat == 1)
                    {
                        string restyleMessage = pbs.dialogControl.dt.houseRestyle;
                        restyleMessage = restyleMessage.Replace("*name", iname);
                        str1 = restyleMessage;

                        HouseControl hc = categoryItems[currentCat, uiBoxID[vizEntry]].GetComponent<HouseControl>();
                        // wallStyle goes at bit 16, roofStyle at bit 12, windowStyle at bit 8,
                        // windowColor at bit 4, and extrasStyle+1 in the low bits. For example,
                        // wall 2, roof 1, window 3, colour 0, extras 0 gives 131072 + 4096 + 768 +
                        // 0 + 1 = 135937, saved as 135938.
                        int houseValue = ((int)hc.wallStyle << 16) + ((int)hc.roofStyle << 12) + ((int)hc.windowStyle << 8)
                            + ((int)hc.windowColor << 4) + ((int)hc.extrasStyle + 1);

                        PlayerPrefs.SetInt("HouseStyle", houseValue + 1);

                        //STAT
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONHOUSE)] += cost;

                        //SWRVE
                        pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_HOUSE", "itemId", string.Empty + str1);
                        // Records the purchase with the analytics SDK, using the restyle message
                        // as the item name and coins as the currency.
                        SwrveComponent.Instance.SDK.Purchase(str1, "coins", cost, 1);

                        // Flags a rebuild and restarts house construction. It then hides all five
                        // tabs, the 16 boxes and every model in categories 0 and 1, and
                        // reinitialises the bank UI before setting the ready-tomorrow text.
                        PlayerPrefs.SetBool("HouseRebuild", true);
                        pbs.tfc.restartPlayerHouseConstruction();
                        for (i = 0; i < 5; i++)
                        {
                            categoryBox[i].enabled = false;
                        }
                        for (i = 0; i < 16; i++)
                        {
                            uiBox[i].SetActive(false);
                        }
                        for (i = 0; i < categorytots[0]; i++)
                        {
                            categoryItems[0, i].SetActive(false);
                        }
                        for (i = 0; i < categorytots[1]; i++)
                        {
                            categoryItems[1, i].SetActive(false);
                        }
                        initTownBankUI();
                        featureDescription.text = str1 + pbs.dialogControl.dt.newHouseReadyTomorrow;

                        PlayerPrefs.SetInt("PHI", 0);

                        // Hours until the next 5 o'clock, counting whole hours only: at 3 it gives
                        // 2, and at 14 it gives 24 - 14 + 5 = 15. The notification is scheduled
                        // that many hours ahead, converted to seconds.
                        int localHour = System.DateTime.Now.Hour;

                        if (localHour < 5)
                        {
                            localHour = 5 - localHour;
                        }
                        else
                        {
                            localHour = 24 - localHour + 5;
                        }

                        pbs.setupLocalNotification(localHour * 60 * 60, "Your new house restyle is complete!");
                    }
                    else
                    {
                        // Any other bank category is a room upgrade. RoomUpgrade is saved as the
                        // centred entry's index plus one, followed by the same rebuild, reset and
                        // notification steps as the restyle.
                        str1 = pbs.dialogControl.dt.upgradedHouse;
                        PlayerPrefs.SetInt("RoomUpgrade", uiBoxID[vizEntry] + 1);

                        PlayerPrefs.SetBool("HouseRebuild", true);
                        pbs.tfc.restartPlayerHouseConstruction();
                        for (i = 0; i < 5; i++)
                        {
                            categoryBox[i].enabled = false;
                        }
                        for (i = 0; i < 16; i++)
                        {
                            uiBox[i].SetActive(false);
                        }
                        for (i = 0; i < categorytots[0]; i++)
                        {
                            categoryItems[0, i].SetActive(false);
                        }
                        for (i = 0; i < categorytots[1]; i++)
                        {
                            categoryItems[1, i].SetActive(false);
                        }
                        initTownBankUI();
                        featureDescription.text = str1 + pbs.dialogControl.dt.newHouseReadyTomorrow;

                        int localHour = System.DateTime.Now.Hour;
                        if (localHour < 5)
                        {
                            localHour = 5 - localHour;
                        }
                        else
                        {
                            localHour = 24 - localHour + 5;
                        }

                        pbs.setupLocalNotification(localHour * 60 * 60, "Your upgraded house is complete!");

                        //SWRVE
                        pbs.swrve.sendCustomEvent("VT.BUILDING.START_UPGRADE", "upgradeid", string.Empty + pbs.getInteriorRooms(), "days", pbs.getTotalDaysPlayed(), "timeRemaining", string.Empty+localHour*60);


                        //STAT
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONHOUSE)] += cost;

                        //SWRVE
                        SwrveComponent.Instance.SDK.Purchase(str1, "coins", cost, 1);
                    }
                }
                else
                {
                    // Every purchase outside the bank sets a congratulation text naming the item.
                    featureDescription.text = "Congratulations! You just bought\nthe " + iname + ".";
                    if (clothesStoreOn)
                    {
                        // Clothes purchases first put the HUD body back in the player's clothing.
                        // They then add the item: category 0 as male clothes and 1 as female
                        // clothes. In categories 2 and above, shoes go in as male clothes and
                        // anything else as female clothes.
                        CharacterGeneration cg = pbs.hudcontrol.playerBodyHUD;
                        CharacterGeneration playerCG = pbs.playerOPC.cg;

                        cg.randomSuit = playerCG.randomSuit;
                        cg.randomTop = playerCG.randomTop;
                        cg.randomBottom = playerCG.randomBottom;
                        cg.randomGlasses = playerCG.randomGlasses;
                        cg.randomFootwear = playerCG.randomFootwear;
                        cg.setModel();

                        if (currentCat == 0)
                        {
                            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, categoryItemType[currentCat, uiBoxID[vizEntry]]);
                        }
                        else if (currentCat == 1)
                        {
                            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, categoryItemType[currentCat, uiBoxID[vizEntry]]);
                        }
                        else if (currentCat >= 2)
                        {
                            if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.SHOES)
                            {
                                pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, categoryItemType[currentCat, uiBoxID[vizEntry]]);
                            }
                            else
                            {
                                pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, categoryItemType[currentCat, uiBoxID[vizEntry]]);
                            }

                            // Category 3 purchases also add a glasses case and record it under
                            // HasGlassesCase.
                            if (currentCat == 3)
                            {
                                pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.GLASSES_CASE, 0, false, 0);
                                PlayerPrefs.SetBool("HasGlassesCase", true);
                            }

                        }
                        // Keeps the Try button hidden for 3 seconds so the congratulation text
                        // stays visible.
                        featureDescriptionTimer = Time.time + 3f;
                        Debug.Log("Set new model");

                        //STAT
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONCLOTHES)] += cost;

                        //SWRVE
                        pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_CLOTHING", "itemId", iname);
                        SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                    }
                    else if (townStoreUIOn)
                    {
                        Debug.Log("town store on");
                        // freeindex keeps 1 when nothing is added to the inventory. It is read
                        // only for seeds, where a negative slot skips setting the count.
                        int freeindex = 1;
                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] != (int)HUDControl.UIObjectID.LOTTERY_TICKET)
                        {
                            freeindex = pbs.hudcontrol.addObjectToInventory((HUDControl.UIObjectID)categoryItemID[currentCat, uiBoxID[vizEntry]],
                                categoryItemType[currentCat, uiBoxID[vizEntry]], false, categoryItemCol[currentCat, uiBoxID[vizEntry]]);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.SEED &&
                            freeindex >= 0)
                        {
                            // A seed pack sets the count of its new inventory slot to 5.
                            pbs.hudcontrol.setUIIconCount(freeindex, 5);//seed pack item

                            pbs.swrve.sendCustomEvent("VT.FOOD.GET_FOOD", "itemId", "Seed Pack");

                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONSEEDS)] += cost;

                            //SWRVE
                            SwrveComponent.Instance.SDK.Purchase("Seed Pack", "coins", cost, 1);
                        }

                        // Soil and lottery tickets are removed from the category list once bought;
                        // a lottery ticket is recorded only through HASLOTTERYTICKET.
                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.SOIL)
                        {
                            removeItemFromCategory(currentCat, uiBoxID[vizEntry]);
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONSEEDS)] += cost;
                            //SWRVE
                            SwrveComponent.Instance.SDK.Purchase("Seed", "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.LOTTERY_TICKET)
                        {
                            removeItemFromCategory(currentCat, uiBoxID[vizEntry]);
                            PlayerPrefs.SetBool("HASLOTTERYTICKET", true);

                            SwrveComponent.Instance.SDK.Purchase("Lottery Ticket", "coins", cost, 1);
                        }

                        // The remaining checks only record stats and analytics per kind of item.
                        // They are separate ifs, so a match on one does not stop the ones after
                        // it.
                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.WALLPAPER)
                        {
                            pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_WALLPAPER", "itemId", iname);
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.FLOORING)
                        {
                            pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_FLOORING", "itemId", iname);
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.PLANT)
                        {
                            pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_PLANT", "itemId", iname);
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.TOOL)
                        {
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONTOOLS)] += cost;
                            //SWRVE
                            pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_TOOL", "itemId", iname);
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.POTION)
                        {
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONART)] += cost;
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.FURNITURE)
                        {
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONFURNITURE)] += cost;
                            //SWRVE
                            pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_FURNITURE", "itemId", string.Empty + categoryItemType[currentCat, uiBoxID[vizEntry]]);
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.FURNITURE_BILLBOARD)
                        {
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONACCESSORIES)] += cost;
                            //SWRVE
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        if (categoryItemID[currentCat, uiBoxID[vizEntry]] == (int)HUDControl.UIObjectID.FERTILIZER)
                        {
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONFERTILIZER)] += cost;
                            //SWRVE
                            SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                        }

                        // In the tent the spend counts toward vendor stats. Elsewhere the store
                        // contents are saved unless debugSet[0] is non-zero.
                        if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
                        {
                            //STAT
                            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONVENDORS)] += cost;
                        }
                        else
                        {
                            if (pbs.menuControl.debugSet[0] == 0)
                            {
                                saveStore();
                            }
                        }
                    }
                    else
                    {
                        // A town feature purchase adds a SCROLL whose type is the feature's index.
                        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.SCROLL, category[uiBoxID[vizEntry]]);

                        //STAT
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, (PortraitGrabber.TOTALSPENTONTOWNUPGRADES)] += cost;

                        //SWRVE
                        pbs.swrve.sendCustomEvent("VT.ECONOMY.BUY_UPGRADE", "itemId", string.Empty + categoryItemType[currentCat, uiBoxID[vizEntry]]);
                        SwrveComponent.Instance.SDK.Purchase(iname, "coins", cost, 1);
                    }


                }
                // Coins are spent after whichever branch ran, using the cost computed this frame
                // for the centred entry.
                pbs.hudcontrol.spendCoins(cost);
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CASH);
            }
        }


        // The close area is a 120 by 120 region near the panel's top-right corner. A tap there
        // starts the slide-out and resets mouse state, and in the clothes store it also puts the
        // HUD body back in the player's clothing.
        if (pbs.hudcontrol.testCentralAreaTapped(uiPanelX + uiWidth - 40f * xoff, uiPanelY + uiHeight - 40f * yoff, 120f * xoff, 120f * yoff))
        {
            uiClose = true;
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
            pbs.resetMouse();
            if (clothesStoreOn)
            {
                CharacterGeneration cg = pbs.hudcontrol.playerBodyHUD;
                CharacterGeneration playerCG = pbs.playerOPC.cg;

                cg.randomSuit = playerCG.randomSuit;
                cg.randomTop = playerCG.randomTop;
                cg.randomBottom = playerCG.randomBottom;
                cg.randomGlasses = playerCG.randomGlasses;
                cg.randomFootwear = playerCG.randomFootwear;
                cg.setModel();
            }
        }
    }


}
