// The town scene, built in code as Unity would load it: the objects the scripts find by name and tag, one object for
// each manager script, the player, the town, and the prefabs the code instantiates carrying the components it then
// gets. Everything else the scripts' inspector fields point at is filled by the Inspector with blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class TownScene
{
    static readonly Type[] managers = {
        typeof(MenuControl), typeof(DialogControl), typeof(DialogText), typeof(DialogSpeechControl), typeof(SoundFXController),
        typeof(TownFeatureUI), typeof(TownFeatureControl), typeof(CapitalProjectsControl), typeof(TownEventsControl),
        typeof(HolidayControl), typeof(QuestControl), typeof(TutorialControl),
        typeof(MuseumCollections), typeof(FarmingControl), typeof(GarbageControl), typeof(TreeControl),
        typeof(SocialAPIControl), typeof(FacebookControl), typeof(SwrveControl), typeof(AllInsectControl), typeof(PlantControl),
        typeof(MineralControl), typeof(PathfindingControl), typeof(MayorAdoptionControl), typeof(IntroStoryControl),
        typeof(PortraitGrabber), typeof(CaptureScreenShotControl), typeof(TwitterControl), typeof(InAppPurchaseControl),
        typeof(ClockChime)
    };

    static readonly List<GameObject> prefabs = new List<GameObject>();

    static GameObject Make(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (tag != null)
            go.tag = tag;
        return go;
    }

    static T FindScript<T>() where T : Object
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }

    /// <summary>A prefab: an asset out of the scene that the code instantiates.</summary>
    static GameObject Prefab(GameObject go)
    {
        Resources.Add("Prefabs/" + go.name, go);
        prefabs.Add(go);
        return go;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null, string tag = null)
    {
        GameObject go = Make(name, parent, tag);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A character model: CharacterGeneration with its animations.</summary>
    static CharacterGeneration Character(string name)
    {
        GameObject model = Make(name);
        model.AddComponent<Animation>();
        return model.AddComponent<CharacterGeneration>();
    }

    /// <summary>A character of the town: NPCControl on a body, with its model.</summary>
    static NPCControl Townsperson(string name)
    {
        GameObject body = Make(name, null, "NPC");
        body.AddComponent<CharacterController>();
        return Outfit(body.AddComponent<NPCControl>());
    }

    static NPCControl Outfit(NPCControl npc)
    {
        npc.gameObject.tag = "NPC";
        if (npc.GetComponent<CharacterController>() == null)
            npc.gameObject.AddComponent<CharacterController>();
        npc.cg = Character(npc.name + " Model");
        npc.cg.transform.SetParent(npc.transform, false);
        return npc;
    }

    /// <summary>A prefab that the code instantiates, with its script and a blank visible model.</summary>
    static GameObject Prefab(string name, params Type[] scripts)
    {
        GameObject go = Inspector.BlankModel(Make(name));
        foreach (Type script in scripts)
            go.AddComponent(script);
        return Prefab(go);
    }

    /// <summary>A door tagged Door: its pivot on the ground, as a door's hinge is, its leaf above.</summary>
    static GameObject Door(string name, Vector3 position, Transform parent)
    {
        GameObject door = Inspector.BlankModel(Box(name, position, new Vector3(3, 4, 1), parent, "Door"));
        door.GetComponent<BoxCollider>().center = new Vector3(0, 2, 0);
        return door;
    }

    /// <summary>A building of the town square: a blocking box tagged House, with its door in front.</summary>
    static GameObject Building(string name, string door, float x, float z, Transform town)
    {
        GameObject building = Box(name, new Vector3(x, 0, z), new Vector3(20, 10, 16), town, "House");
        building.GetComponent<BoxCollider>().center = new Vector3(0, 5, 0);
        Inspector.BlankModel(building);
        Door(door, new Vector3(x, 0, z - 8.5f), building.transform);
        return building;
    }

    /// <summary>A house the town builds on a plot: a blocking body tagged House, with HouseControl, and its door.</summary>
    static GameObject House(string name)
    {
        GameObject house = Inspector.BlankModel(Box(name, Vector3.zero, new Vector3(16, 10, 14), null, "House"));
        HouseControl control = house.AddComponent<HouseControl>();
        control.door = Door("Door3", new Vector3(0, 0, -7.5f), house.transform);
        control.logCabinDoorWindow = Make("Log Cabin Door Window", control.door.transform);	// a pane of its door
        return Prefab(house);
    }

    // The insect controllers by InsectType, in the order of the catalogue (AllInsectControl).
    static Type InsectScript(int type)
    {
        if (type == 12) return typeof(LampMothControl);	// the giant atlas moth circles the lamps at night
        if (type <= 12 || type == 55) return typeof(ButterflyScript);
        if (type <= 16) return typeof(DragonflyControl);
        if (type == 21) return typeof(TrapdoorSpider);
        if (type <= 22 || type == 61) return typeof(SpiderControl);
        if (type == 24 || type == 27) return typeof(LadyBugControl);
        if (type == 25) return typeof(ClickBeetleControl);
        if (type <= 30 || type == 39) return typeof(TreeBeetleControl);
        if (type == 31 || type == 43 || type == 60) return typeof(Glowworm);
        if (type == 32 || type == 42 || type == 54 || type == 56 || type == 59) return typeof(BeeControl);
        if (type == 33) return typeof(CraneFlyControl);
        if (type == 34 || type == 38 || type == 41) return typeof(FlyControl);
        if (type == 35 || type == 58) return typeof(CoackRoachControl);
        if (type == 40) return typeof(FireflyControl);
        if (type == 44 || type == 51) return typeof(ScorpionControl);
        return typeof(GrassHopperControl);
    }

    /// <summary>An object of the scene's wildlife and effects, a blank model running its own script.</summary>
    static T Ambient<T>(string name, Vector3 position, Transform parent, string tag = null) where T : Component
    {
        GameObject go = Inspector.BlankModel(Make(name, parent, tag));
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>The wildlife and effects of the scene: the lakes' fish, lilies, reeds, ripples, sparkles and rain, the
    /// birds, the beach's waves and galley, the forest's god beams, the town hall flag, the blowing leaves, the lamps.</summary>
    static void Wildlife(PlayerBehaviourScript pbs, TownGeneration generation, Transform town)
    {
        foreach (Vector3 lake in new[] { generation.lake1Pos, generation.lake2Pos })
        {
            Ambient<LakeRipple>("Lake Ripple", lake, town).transform.localScale = new Vector3(30, 1, 30);
            Ambient<SparkleControl>("Sparkle", lake + new Vector3(4, 0.2f, -3), town);
            ParticleSystem rain = Ambient<ParticleSystem>("Rain On The Lake", lake, town);
            rain.gameObject.AddComponent<RainControlForLake>().p = rain;
            for (int i = 0; i < 3; i++)
            {
                float angle = i * 120 * Mathf.Deg2Rad;
                Ambient<LilyFloat>("Lily", lake + new Vector3(Mathf.Sin(angle) * 6, 0, Mathf.Cos(angle) * 6), town, "Lily");
                Inspector.BlankModel(Make("Lake Reed", town, "LakeReed")).transform.position = lake + new Vector3(Mathf.Sin(angle) * 14, 0.5f, Mathf.Cos(angle) * 14);
                Ambient<FishControl>("Fish", lake + new Vector3(Mathf.Cos(angle) * 8, -0.3f, Mathf.Sin(angle) * 8), town).direction = i % 2 * 2 - 1;
            }
        }
        Ambient<BirdControl>("Bird", new Vector3(0, 30, -83), town);
        Ambient<BirdControl>("Bird", new Vector3(-100, 35, -40), town);
        Ambient<HorizonBirdControl>("Horizon Bird", Vector3.zero, town);
        Ambient<HorizonBirdControl>("Horizon Bird", Vector3.zero, town);
        Transform beach = Make("Beach", town).transform;
        beach.position = pbs.dailyEventLocations[5];
        Ambient<BeachWaveEffect>("Beach Wave", beach.position, beach);
        Ambient<BeachWaveEffect>("Beach Wave", beach.position, beach).waveOffset = 180;
        Ambient<GalleyRock>("Galley", beach.position + new Vector3(-30, 0, 0), town);
        for (int i = 0; i < 3; i++)
            Ambient<GodBeamFlicker>("God Beam", generation.forest2Pos + new Vector3(i * 12 - 12, 10, i * 5), town);
        FlagControl flag = Ambient<FlagControl>("Town Hall Flag Pole", new Vector3(0, 12, -38), town);
        flag.flag = Make("Flag", flag.transform);
        flag.flag.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) } };
        pbs.leaves = Make("Leaves");
        for (int i = 0; i < 8; i++)
            Ambient<LeafControl>("Leaf", Vector3.zero, pbs.leaves.transform);
        foreach (float x in new[] { -25f, 25f })
            foreach (float z in new[] { -60f, -106f })
                Ambient<Light>("Lamp Post", new Vector3(x, 4, z), town, "Light");
    }

    public static PlayerBehaviourScript Build()
    {
        Inspector.Clear();
        Inspector.Outfit = (made) => {
            if (made is NPCControl)
                Outfit((NPCControl)made).isInternal = true;	// the shopkeepers, clerks, curator...: no townsfolk's day
            else if (made is CharacterGeneration)
                made.gameObject.AddComponent<Animation>();
        };
        prefabs.Clear();

        GameObject hud = Make("HUD Mini Map Container");
        hud.AddComponent<Camera>();
        PlayerBehaviourScript pbs = Inspector.Single(hud.AddComponent<PlayerBehaviourScript>());
        Inspector.Single(hud.GetComponent<HUDControl>());
        foreach (Type type in managers)
            Inspector.Single(Make(type.Name).AddComponent(type));
        Make("SwrveComponent").AddComponent<SwrveComponent>();

        GameObject mainCamera = Make("MainCamera", null, "MainCamera");
        pbs.maincamera = mainCamera.AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(0, 20, -100);
        mainCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        pbs.sunlight = Make("Sun").AddComponent<Light>();
        pbs.sunlights = Make("Sun Lights");
        pbs.sunlights.AddComponent<Light>();

        // the player, and the character models the code copies
        GameObject player = Make("Male1 Controller");
        player.transform.position = new Vector3(0, 0.15f, -83);
        player.AddComponent<CharacterController>();
        ObjectPathController opc = Inspector.Single(player.AddComponent<ObjectPathController>());
        pbs.player = player;
        opc.cgMale = Character("Male Model");
        opc.cgFemale = Character("Female Model");
        Prefab(opc.cgMale.gameObject);
        Prefab(opc.cgFemale.gameObject);
        Make("Male1 Target");
        Make("CharacterShadow");
        Make("Fade").AddComponent<GUITexture>();
        Make("Mini Map Render").AddComponent<GUITexture>();
        Make("Mini Map Render Background").AddComponent<GUITexture>();
        Make("Mini Map Camera").AddComponent<Camera>();
        pbs.housePurchaseDialog = Make("House Purchase Dialog");
        pbs.housePurchaseDialog.AddComponent<GUITexture>();
        pbs.houseCompleteDialog = Make("House Complete Dialog");
        pbs.houseCompleteDialog.AddComponent<GUITexture>();
        pbs.horizonSky = Inspector.BlankModel(Make("Horizon Sky"));
        pbs.horizonSky.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[8] };
        pbs.totalholes = 0;
        pbs.swipeTrail = Make("Swipe Trail");
        pbs.swipeTrail.AddComponent<LineRenderer>();
        for (int i = 0; i < pbs.markerAlpha.Length; i++)
            Inspector.BlankModel(Make("Path Marker", null, "Path Marker"));

        // the characters of the town that the scene holds
        NPCControl mrsMottershead = Townsperson("Mrs Mottershead");
        mrsMottershead.characterID = NPCControl.characterType.MRSMOTTERSHEAD;
        mrsMottershead.isInternal = true;
        MrsMottersheadControl tour = Inspector.Single(mrsMottershead.gameObject.AddComponent<MrsMottersheadControl>());
        tour.npc = mrsMottershead;
        tour.tutorialOn = true; // the guided tour is on in the scene: only its end, or a save of a finished tour, turns it off
        NPCControl adoptionWoman = Townsperson("Adoption Woman");
        adoptionWoman.characterID = NPCControl.characterType.ADOPTION_WOMAN;
        adoptionWoman.isInternal = true;
        pbs.adoptionWoman = adoptionWoman.gameObject;
        pbs.NPC = Prefab(Townsperson("NPC").gameObject);

        // the town: ground, paths, the buildings of the square with their doors, and the prefabs CreateTown places
        GameObject townObject = Make("New Town");
        Transform town = townObject.transform;
        TownGeneration generation = Inspector.Single(townObject.AddComponent<TownGeneration>());
        Box("Ground", new Vector3(0, -0.5f, -9), new Vector3(500, 1, 410), town).layer = (int)Layers.TERRAIN;
        Box("Town Square Path", new Vector3(0, -0.45f, -83), new Vector3(60, 1, 56), town).layer = (int)Layers.PATH;
        Building("Bank Building", "Bank", -30, -38, town);
        Make("Bank Entry Point", town).transform.position = new Vector3(-30, 0, -50);
        Make("Store Entry Point", town).transform.position = new Vector3(35, 0, -50);
        GameObject townHall = Building("Town Hall", "TownHall", 0, -38, town);
        Make("Town Hall Clock", townHall.transform).AddComponent<Clock>();
        Building("Store Building", "Store", 35, -38, town);
        Building("Museum", "Museum Door", 65, -38, town);
        generation.boutiqueOld = Building("Boutique", "Clothes Store", -70, -38, town);
        generation.boutiqueNew = Building("New Boutique", "Clothes Store", -70, -38, town);
        generation.tent = Make("Tent", town);
        generation.tent.transform.position = new Vector3(42, 0, -100);
        Door("Tent Door", new Vector3(42, 0, -104), generation.tent.transform);
        generation.tent.SetActive(false);
        Door("Cave Door", new Vector3(-99, 0, 190), town);
        Inspector.Single(Make("The Wind", null, "The Wind").AddComponent<theWind>());
        generation.townObjects = new[] {
            Prefab("Tree1", typeof(TreeSwayInWind)), Prefab("Tree2", typeof(TreeSwayInWind)),
            Prefab("Tree3", typeof(TreeSwayInWind)), Prefab("AppleTree", typeof(TreeData), typeof(TreeSwayInWind)) };
        foreach (GameObject tree in generation.townObjects)
            tree.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);	// the trunk the axe hits
        GameObject plot = Prefab("Building Plot", typeof(BuildingPlotControl));
        plot.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        generation.buildingPlotPrefab = plot;
        generation.benchPrefab = Prefab("Bench");
        generation.benchPrefab.AddComponent<BoxCollider>().size = new Vector3(3, 1, 1);
        generation.lakeBenchPrefab = Prefab("Lake Bench");
        generation.lakeBenchPrefab.AddComponent<BoxCollider>().size = new Vector3(3, 1, 1);

        // what the collectables are made of
        var insects = new GameObject[(int)AllInsectControl.InsectType.TOTAL];
        var insectPrefabs = new Dictionary<Type, GameObject>();
        for (int type = 0; type < insects.Length; type++)
        {
            Type script = InsectScript(type);
            if (!insectPrefabs.ContainsKey(script))
            {
                insectPrefabs[script] = Prefab(script.Name, script);
                insectPrefabs[script].AddComponent<CharacterController>();
            }
            insects[type] = insectPrefabs[script];
        }
        FindScript<AllInsectControl>().insectPrefabs = insects;
        pbs.grassInitObject = new[] { Prefab("Grass1", typeof(GrassGrowing)), Prefab("Grass2", typeof(GrassGrowing)), Prefab("Grass3", typeof(GrassGrowing)) };
        Wildlife(pbs, generation, town);
                GameObject vegetable = Prefab("Vegetable");
        Make("Time To Grow", vegetable.transform).AddComponent<TextMesh>();
        FindScript<FarmingControl>().vegInitObject = vegetable;
        GameObject house = House("House"), houseWithPlot = House("House With Plot");
        FindScript<TownFeatureUI>().houses = new[] { house, house, house, house, house, house, house, house };
        CharacterGeneration maleDummy = Character("Male Clothing Dummy"), femaleDummy = Character("Female Clothing Dummy");	// the stores' mannequins
        maleDummy.gameObject.AddComponent<MaleDummyControl>().cg = maleDummy;
        femaleDummy.gameObject.AddComponent<StoreDummyControl>().cg = femaleDummy;
        FindScript<TownFeatureUI>().maleClothingDummy = Prefab(maleDummy.gameObject);
        FindScript<TownFeatureUI>().femaleClothingDummy = Prefab(femaleDummy.gameObject);
        FindScript<TownFeatureUI>().housesWithPlots = new[] { houseWithPlot, houseWithPlot, houseWithPlot, houseWithPlot };
        // the capital projects' signs (by capitalProjects, 0 unused), each at the fourth of its project's places
        string[] projects = { "No Project", "Bridge", "Lake", "Beach", "Stone Circle", "Cave" };
        Vector3[] signs = { Vector3.zero, new Vector3(-152, 0, 40), new Vector3(-174, 0, -120), new Vector3(-208, 0, 66), new Vector3(48, 0, 186), new Vector3(-96, 0, 182) };
        var projectSigns = new GameObject[signs.Length];
        for (int i = 0; i < signs.Length; i++)
            (projectSigns[i] = Inspector.BlankModel(Make(projects[i] + " Sign", town))).transform.position = signs[i];
        FindScript<CapitalProjectsControl>().projectSigns = projectSigns;
        for (int type = 0; type < FindScript<DialogText>().furnitureItemsName.Length; type++)	// Resources "Furniture/Furniture<type>"
            Resources.Add("Furniture/Furniture" + type, Inspector.BlankModel(Box("Furniture" + type, Vector3.zero, new Vector3(2, 2, 2))));
        var cave = new[] { new Vector3(180, 0.5f, 230), new Vector3(200, 0.5f, 235), new Vector3(220, 0.5f, 228), new Vector3(195, 0.5f, 215) };
        FindScript<AllInsectControl>().caveInsectLocations = cave;
        FindScript<MineralControl>().caveMineralLocations = cave;

        // the interiors, indexed by ROOMIDS, each with the controller that runs while the player is inside
        var interiors = new GameObject[(int)PlayerBehaviourScript.ROOMIDS.TotalIDs];
        for (int i = 0; i < interiors.Length; i++)
        {
            interiors[i] = Make(((PlayerBehaviourScript.ROOMIDS)i).ToString());
            bool collection = i == (int)PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS || i == (int)PlayerBehaviourScript.ROOMIDS.MUSEUM_PLANTS
                || i == (int)PlayerBehaviourScript.ROOMIDS.MUSEUM_MINERALS;	// the rooms start at 142.5 228, the others at 182.5 200
            Box("Exit", new Vector3(collection ? 142.5f : 182.5f, 2, collection ? 227 : 199), new Vector3(4, 4, 1), interiors[i].transform, "Exit").layer = 16;
        }
        // the mayor's living room (room 1 of the house): the floor and the walls that furniture is placed by
        Transform home = interiors[(int)PlayerBehaviourScript.ROOMIDS.ROOM].transform;
        Box("Floor1", new Vector3(182.5f, -0.5f, 208.5f), new Vector3(21, 1, 25), home, "Floor").layer = 16;
        Inspector.BlankModel(Box("Left Wall1", new Vector3(172, 4, 208.5f), new Vector3(1, 8, 25), home, "Left Wall1"));
        Inspector.BlankModel(Box("Right Wall1", new Vector3(193, 4, 208.5f), new Vector3(1, 8, 25), home, "Right Wall1"));
        Inspector.BlankModel(Box("Facing Wall1", new Vector3(182.5f, 4, 221), new Vector3(21, 8, 1), home, "Facing Wall1"));
        Transform lobby = interiors[(int)PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY].transform;
        string[] collections = { "Bug Collection", "Plant Collection", "Mineral Collection" };
        for (int i = 0; i < collections.Length; i++)
            Door(collections[i], new Vector3(172.5f + i * 10, 0, 214), lobby);
        pbs.interiors = interiors;
        Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.GENERAL_STORE].AddComponent<StoreInteractionControl>());
        Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.CLOTHES_STORE].AddComponent<ClothesStoreInteractionControl>());
        Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.BANK].AddComponent<BankInteractionControl>());
        Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.TOWN_HALL].AddComponent<TownHallInteractionControl>()).mrsMottershead = mrsMottershead;
        Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.TENT].AddComponent<TentControl>());
        MuseumCurator curator = Inspector.Single(interiors[(int)PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY].AddComponent<MuseumCurator>());
        curator.bugDisplayRoom = Inspector.BlankModel(Make("Bug Display Room", interiors[(int)PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS].transform));
        curator.plantDisplayRoom = Inspector.BlankModel(Make("Plant Display Room", interiors[(int)PlayerBehaviourScript.ROOMIDS.MUSEUM_PLANTS].transform));
        curator.mineralDisplayRoom = Inspector.BlankModel(Make("Mineral Display Room", interiors[(int)PlayerBehaviourScript.ROOMIDS.MUSEUM_MINERALS].transform));

        Inspector.WireAll(prefabs);
        foreach (GameObject feature in FindScript<TownFeatureUI>().features)
        {
            feature.AddComponent<BoxCollider>().size = new Vector3(4, 3, 4);	// a town upgrade is solid; out of the town until placed
            feature.SetActive(false);
        }
        MeshRenderer lobbyBeams = FindScript<MuseumCollections>().lightBeams[2].GetComponent<MeshRenderer>();	// its fifth material is the beams
        lobbyBeams.materials = lobbyBeams.materials.Append(new Material(lobbyBeams.sharedMaterial)).ToArray();
        // who the interiors' characters are (TentControl's traders in their order: fortune teller, artist, botanist, flea market)
        curator.museumCurator.characterID = NPCControl.characterType.MUSEUM_CURATOR;
        curator.museumCurator.transform.SetParent(null, true);	// he also walks the town (MuseumCurator): not a part of the lobby, which is off outside
        FindScript<StoreInteractionControl>().storeSeller.characterID = NPCControl.characterType.SHOPKEEPER;
        FindScript<StoreInteractionControl>().storeBuyer.characterID = NPCControl.characterType.SELLKEEPER;
        FindScript<ClothesStoreInteractionControl>().storeSeller.characterID = NPCControl.characterType.CLOTHESSTOREKEEPER;
        FindScript<BankInteractionControl>().bankTeller.characterID = NPCControl.characterType.BANK_TELLER;
        FindScript<BankInteractionControl>().realEstateAgent.characterID = NPCControl.characterType.REAL_ESTATE_AGENT;
        // the collections' jars along the back walls of their rooms, from the middle outwards, each on its stand: the
        // exhibits a tap zooms to
        MuseumCollections museum = FindScript<MuseumCollections>();
        var galleries = new[] { PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS, PlayerBehaviourScript.ROOMIDS.MUSEUM_PLANTS, PlayerBehaviourScript.ROOMIDS.MUSEUM_MINERALS };
        GameObject[][] jars = { museum.bugjars, museum.plantjars, museum.mineraljars };
        for (int room = 0; room < jars.Length; room++)
            for (int i = 0; i < jars[room].Length; i++)
            {
                jars[room][i].transform.SetParent(interiors[(int)galleries[room]].transform, false);
                jars[room][i].transform.position = new Vector3(142.5f + (i % 2 * 2 - 1) * (i + 1) / 2 * 3, 3, 250);
                jars[room][i].tag = "Museum Exhibit";
                BoxCollider stand = jars[room][i].AddComponent<BoxCollider>();
                stand.center = new Vector3(0, -2, 0);
                stand.size = new Vector3(2, 4, 2);
            }
        // where they stand in their rooms (the door at 182.5 199): the sellers behind the counter (z > 205), the clerks at their desks
        FindScript<StoreInteractionControl>().storeSeller.transform.position = new Vector3(176, 0, 209);
        FindScript<StoreInteractionControl>().storeBuyer.transform.position = new Vector3(189, 0, 209);
        FindScript<ClothesStoreInteractionControl>().storeSeller.transform.position = new Vector3(187, 0, 209);
        FindScript<BankInteractionControl>().bankTeller.transform.position = new Vector3(176, 0, 209);
        FindScript<BankInteractionControl>().realEstateAgent.transform.position = new Vector3(192, 0, 209);
        NPCControl[] traders = FindScript<TentControl>().allCharacters;
        traders[0].characterID = NPCControl.characterType.FORTUNE_TELLER;
        traders[1].characterID = NPCControl.characterType.ARTIST_TRAVELLER;
        traders[2].characterID = NPCControl.characterType.BOTANIST_TRAVELLER;
        traders[3].characterID = NPCControl.characterType.FLEA_MARKET_TRAVELLER;
        // the town hall's desk (the mayor's chair 4 m behind it, where the player sits) and the previous mayors' portraits
        pbs.townhallCurator.transform.position = new Vector3(182.5f, 0, 210);
        FindScript<TownHallInteractionControl>().pictureCanvas.transform.position = new Vector3(174, 3, 216);
        foreach (GameObject interior in interiors)
            interior.SetActive(false);
        return pbs;
    }
}
