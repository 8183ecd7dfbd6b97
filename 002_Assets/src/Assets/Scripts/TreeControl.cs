/*
 * Keeps every tree in the town in parallel fixed-size arrays indexed by slot, from 0 to
 * totalTrees-1, and runs each tree's life: planting, growth, wind sway, chopping, felling, fading
 * out, fruit cycles and saving. initialiseTrees plants the preset groves when no saved "Trees"
 * string exists, loadTrees rebuilds slots from that string through restoreTree, and saveTrees
 * writes it back. updateTrees runs once per call, growing a window of ten trees and animating
 * chops, falls and sway for all of them. testAxeHitTree starts a chop, and fiveOClockReset moves
 * fruit trees through their cycle. Removing a tree shifts every later slot down by one.
 */
using UnityEngine;

public partial class TreeControl : MonoBehaviour {
	/// <summary>
	/// Capacity of every per-tree array; initNewTree and restoreTree append at totalTrees without
	/// checking this limit.
	/// </summary>
	private static int MAXTREES = 512;
	public PlayerBehaviourScript pbs;
	public GameObject[] trees = new GameObject[ MAXTREES ];
	private bool[] treeActive = new bool[MAXTREES];
	private float[] swayTree = new float[MAXTREES];
	private float[] chopTree = new float[MAXTREES];
	/// <summary>
	/// Number of completed chops on each tree; at 3 the tree falls and can no longer be hit by
	/// testAxeHitTree.
	/// </summary>
	public float[] fellTree = new float[MAXTREES];
	/// <summary>
	/// Non-zero values make updateTrees skip growth and sway for the tree and change how the
	/// felling branch treats it.
	/// </summary>
	public int[] treeFallen = new int[ MAXTREES ];
	/// <summary>
	/// Planting time in pbs.systemTime units; updateTrees derives the tree's grown fraction from
	/// how far systemTime is past this.
	/// </summary>
	public long[] treeBornTime  = new long[ MAXTREES ];
	private GameObject[] treeShadow = new GameObject[MAXTREES];
	/// <summary>
	/// The three leaf colour channels, stored as whole percentages (0 to 100) so they fit in one
	/// save character each.
	/// </summary>
	private int[] treeCol1 = new int[ MAXTREES ];
	private int[] treeCol2 = new int[ MAXTREES ];
	private int[] treeCol3 = new int[ MAXTREES ];
	/// <summary>
	/// Full-grown size times ten, truncated to an int; for example a scale of 2.37 is stored as 23.
	/// </summary>
	private int[] treeScale = new int[ MAXTREES ];
	private int[] treeType = new int[ MAXTREES ];
	/// <summary>
	/// 0 means not yet grown; 1 to 4 are the fruit stages used by fiveOClockReset and
	/// setFruitTrees.
	/// </summary>
	private int[] treeGrowthCycle = new int[ MAXTREES ];
	/// <summary>
	/// Frame counter for the fade-out after a fall; at 40 the tree is removed.
	/// </summary>
	private int[] treesObscure = new int[ MAXTREES ];
	
	private Vector3 swayDirection = new Vector3( 1,1,1 );
	public int randomTree = -1;

	public int totalTrees;
	
	private float swayamount;
	private theWind theWindForLeaf;
	private GameObject theWindObject;
	
	private Vector3 winddirection = Vector3.zero;
	
	private Quaternion[] branchRotationMove = new Quaternion[ MAXTREES ];
	private Quaternion[] branchOrigin = new Quaternion[ MAXTREES ];

	Color[] treeCols = { new Color( 1,1,0), new Color( 1, 0.5f,0 ), new Color( 1,0.4f,0), new Color(1,0.8f,0) };
	
	private Vector3 treeShadowScale = new Vector3( 20,20,20);
	/// <summary>
	/// Base leaf colour per season, indexed by pbs.getSeason().
	/// </summary>
	private Color[] seasonColor = { new Color( 0.34f, 1, 0 ), new Color( 0.44f, 1, 0 ), new Color( 1,1,0 ), new Color( 1,0.5f,0)};
	
	//Wood for Player home
	private Vector3[] initialTreeLocationsRiver = { new Vector3 ( -238, 0, 8 ), new Vector3 ( -230, 0, -22 ), new Vector3 ( -218, 0, -22 ), new Vector3 ( -202,	0,	14 ),
		new Vector3 (	-190,	0,	-12 ), new Vector3 (	-172,	0,	30 ), new Vector3 (	-156,	0,	8 ), new Vector3 (	-122,	0,	48 ), new Vector3 (	-108,	0,	22 ),
		new Vector3 (	-86,	0,	54 ), new Vector3 (	-74,	0,	24 ), new Vector3 (	-60,	0,	22 ), new Vector3 (	-48,	0,	50 ), new Vector3 (	-38,	0,	16 ),
		new Vector3 (	-18,	0,	8 ), new Vector3 (	0,	0,	38 ), new Vector3 (	16,	0,	28 ), new Vector3 (	20,	0,	-4 ), new Vector3 (	30,	0,	-8 ),
		new Vector3 (	50,	0,	-16 ), new Vector3 (	64,	0,	14 ), new Vector3 (	78,	0,	-18 ), new Vector3 (	96,	0,	-16 ), new Vector3 (	114,	0,	8 ),
		new Vector3 (	130,	0,	-16 ), new Vector3 (	146,	0,	-8 ), new Vector3 (	158,	0,	20 ), new Vector3 (	170,	0,	-6 ), new Vector3 (	186,	0,	-8 ),
		new Vector3 (	204,	0,	20 ), new Vector3 (	210,	0,	-18 ), new Vector3 (	230,	0,	4 )};
	
	private Vector3[] initialTreeLocationsForSouthForest = {new Vector3 ( 184,0,-160 ), new Vector3 ( 194,0,-148 ), new Vector3 ( 190,0,-182 ), new Vector3 ( 170,0,-170 ), new Vector3 ( 206,0,-170 ),
		new Vector3 ( 162,0,-126 ), new Vector3 ( 172,0,-116 ), new Vector3 ( 168,0,-148 ), new Vector3 ( 148,0,-136 ), new Vector3 ( 184,0,-136 ), new Vector3 ( 202,0,-194 ),
		new Vector3 ( 212,0,-182 ), new Vector3 ( 208,0,-214 ), new Vector3 ( 188,0,-204 ), new Vector3 ( 224,0,-202 ), new Vector3 ( 156,0,-184 ), new Vector3 ( 162,0,-204 ),
		new Vector3 ( 144,0,-192 ), new Vector3 ( 178,0,-192 ), new Vector3 ( 138,0,-172 ), new Vector3 ( 154,0,-160 ), new Vector3 ( 228,0,-144 ), new Vector3 ( 232,0,-166 ),
		new Vector3 ( 214,0,-152 ), new Vector3 ( 208,0,-114 ), new Vector3 ( 212,0,-136 ), new Vector3 ( 196,0,-122 )};

	private Vector3[] initialTreeLocationsForNorthForest = {new Vector3 ( -146,0,120 ), new Vector3 ( -136,0,130 ), new Vector3 ( -138,0,98 ), new Vector3 ( -158,0,110 ), new Vector3 ( -122,0,110 ),
		new Vector3 ( -168,0,152 ), new Vector3 ( -158,0,162 ), new Vector3 ( -162,0,130 ), new Vector3 ( -182,0,142 ), new Vector3 ( -146,0,142 ), new Vector3 ( -176,0,118 ),
		new Vector3 ( -170,0,96 ), new Vector3 ( -122,0,164 ), new Vector3 ( -116,0,142 ), new Vector3 ( -134,0,154 ), new Vector3 ( -128,0,84 ), new Vector3 ( -118,0,96 ),
		new Vector3 ( -122,0,64 ), new Vector3 ( -140,0,74 ), new Vector3 ( -108,0,76 ), new Vector3 ( -162,0,78 ), new Vector3 ( -152,0,88 ), new Vector3 ( -102,0,134 ),
		new Vector3 ( -98,0,112 ), new Vector3 ( -114,0,124 )};
	
	/// <summary>
	/// Vector from the tree being chopped to the player, taken while the chop sways; the fall
	/// rotates about its negation, so the tree falls away from the player.
	/// </summary>
	private Vector3 fellTreePos;
	
	/// <summary>
	/// Window of slots that updateTrees grows on this call; it moves up by ten each call.
	/// </summary>
	private int treeStart, treeEnd;
	
	/// <summary>
	/// Growth rate of the fall angle; it rises by one per frame, so the fall speeds up. It is one
	/// field shared by all trees.
	/// </summary>
	private float st;
	
	/// <summary>
	/// 0 while a felled tree is still dropping, 1 once it has landed and is fading; also shared by
	/// all trees.
	/// </summary>
	private int fellTreePhase;

	/// <summary>
	/// True until the first updateTrees call, so every tree gets an initial sway pose whatever its
	/// distance.
	/// </summary>
	private bool initTrees = true;
	
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {

	}

	public void initialiseTrees() {
		totalTrees = 0;
		Debug.Log( "Initialise Trees" );

		theWindObject = GameObject.FindGameObjectWithTag("The Wind");
		theWindForLeaf = theWindObject.GetComponent(typeof(theWind)) as theWind;

		// A null string means no trees were saved, so the preset groves are planted fully grown.
		string treeString = PreviewLabs.PlayerPrefs.GetString( "Trees" );
		
		if ( treeString == null ) {
			//River
			int n;
			for ( n = 0; n < initialTreeLocationsRiver.Length; n++ ) {
				initNewTree( TreeControl.TREE2TOWN, initialTreeLocationsRiver[n], true );
			}
			
			//South forest
			for ( n = 0; n < initialTreeLocationsForSouthForest.Length; n++ ) {
				initNewTree( TreeControl.TREE2TOWN, initialTreeLocationsForSouthForest[n], true );
			}
			
			//North forest
			for ( n = 0; n < initialTreeLocationsForNorthForest.Length; n++ ) {
				initNewTree( TreeControl.TREE1TOWN, initialTreeLocationsForNorthForest[n], true );
			}
		}		
	}
	
	public Vector3 findRandomTreePosition() {
		// Picks a slot in 0..totalTrees-1 and rerolls while the tree's name contains "skirt" or
		// "Fruit", giving up after 200 tries.
		int randT = (int)(Random.value * totalTrees );
		int n = 0;
		
		randomTree = -1;
		
		while ( (trees[randT].name.Contains("skirt" ) || trees[randT].name.Contains("Fruit" )) && n < 200 ) {
			randT = (int)(Random.value * totalTrees );				
			n++;
		}
		
		// After 200 failed rolls it returns a point far off the map and leaves randomTree at -1,
		// so callers can tell nothing was found.
		if ( n == 200 ) {
			return new Vector3( 1000, 0, 0);
		}

		randomTree = randT;
		return trees[randT].transform.position;
	}

	/// <summary>
	/// Counts slots that still hold a tree among the first totalTrees.
	/// </summary>
	public int getTotalExistingTrees() {
		int n;
		int total = 0;
		
		for ( n = 0; n < totalTrees; n++ ) {
			if ( trees[n] != null ) {
				total++;
			}
		}
		
		return total;
	}

	/// <summary>
	/// Moves each fruit tree one or more stages through its four-stage cycle and sets its fruit to
	/// match. Stage 1 hides fruit, 2 shows the unripe texture, 3 shows the ripe texture for that
	/// tree type, and 4 hides the fruit and drops it as vegetables.
	/// </summary>
	public void fiveOClockReset( int totalDaysPast ) {
		for ( int n = 0; n < totalTrees; n++ ) {
			if ( trees[ n ] != null && treeType[n] >= TREEAPPLETOWN ) {
				TreeData td = trees[n].GetComponent( typeof (TreeData) ) as TreeData; 
				if ( td == null ) {
					continue;
				}
				
				// A grown fruit tree still at 0 starts its cycle at stage 1 before the days are
				// added.
				if ( treeGrowthCycle[ n ] == 0 ) {
					treeGrowthCycle[ n ] = 1;
				}
		
				if ( totalDaysPast > 0 ) {
					treeGrowthCycle[ n ] += totalDaysPast;
					// Wraps past stage 4; for example stage 3 plus 3 days gives 6, then 2.
					while ( treeGrowthCycle[n] > 4 ) {
						treeGrowthCycle[ n ] -= 4;
					}
				}
				
				// Picks the ripe texture: types below 3 all use texture 1, and type 3 and up use 1
				// + (type - 3).
				int appletreetype = treeType[n] - 3;
				if ( appletreetype < 0 ) {
					appletreetype = 0;
				}
				
				for ( int i = 0; i < td.fruit.Length; i++ ) {
					if ( treeGrowthCycle[n] == 1 ) {
						td.fruit[i].SetActive( false );
					} else if ( treeGrowthCycle[n] == 2 ) {
						td.fruit[i].SetActive( true );
						td.fruit[i].GetComponent<MeshRenderer>().material.mainTexture = td.fruitTextures [0];
					} else if ( treeGrowthCycle[n] == 3 ) {
						td.fruit[i].SetActive( true );
						td.fruit[i].GetComponent<MeshRenderer>().material.mainTexture = td.fruitTextures [ 1 + appletreetype ];
					} else if ( treeGrowthCycle[n] == 4 ) {
						td.fruit[i].SetActive( false );
						// Ripe fruit becomes a vegetable on the farming grid, whose cells are two
						// world units wide, at the tree position plus that fruit's drop offset.
						// Its time is backdated by 5400. If that cell is refused, the nearest
						// empty grid space is tried instead.
						if ( pbs.farmingControl.createVeg( treeType[n], (int)(trees[n].gameObject.transform.position.x + td.droppedFruitOffsets[i].x )/ 2, (int)(trees[n].gameObject.transform.position.z + td.droppedFruitOffsets[i].z)/2, pbs.systemTime - 5400, false ) == false ) {
							Vector3 cpos = pbs.findNearestEmptyGridSpaceForTarget( trees[n].gameObject.transform.position + td.droppedFruitOffsets[i] );
							pbs.farmingControl.createVeg( treeType[n], (int)(cpos.x)/ 2, (int)(cpos.z)/2, pbs.systemTime - 5400, false );
						}
					}
				}

				// A tree that dropped its fruit restarts at stage 1, so stage 4 never lasts past
				// this call.
				if ( treeGrowthCycle[ n ] == 4 ) {
					treeGrowthCycle[ n ] = 1;
				}
			}
		}
	}

	/// <summary>
	/// Sets every fruit tree's fruit to match its stored stage without moving the stage on;
	/// loadTrees calls it after restoring. A tree saved at stage 4 drops its fruit again here and
	/// stays at 4.
	/// </summary>
	public void setFruitTrees() {
		for ( int n = 0; n < totalTrees; n++ ) {
			if ( trees[ n ] != null && treeType[n] >= TREEAPPLETOWN ) {
				TreeData td = trees[n].GetComponent( typeof (TreeData) ) as TreeData; 
				if ( td == null ) {
					continue;
				}
				
				int appletreetype = treeType[n] - 3;
				if ( appletreetype < 0 ) {
					appletreetype = 0;
				}
				
				for ( int i = 0; i < td.fruit.Length; i++ ) {
					if ( treeGrowthCycle[n] == 1 ) {
						td.fruit[i].SetActive( false );
					} else if ( treeGrowthCycle[n] == 2 ) {
						td.fruit[i].SetActive( true );
						td.fruit[i].GetComponent<MeshRenderer>().material.mainTexture = td.fruitTextures [0];
					} else if ( treeGrowthCycle[n] == 3 ) {
						td.fruit[i].SetActive( true );
						td.fruit[i].GetComponent<MeshRenderer>().material.mainTexture = td.fruitTextures [ 1 + appletreetype ];
					} else if ( treeGrowthCycle[n] == 4 ) {
						td.fruit[i].SetActive( false );
						if ( pbs.farmingControl.createVeg( treeType[n], (int)(trees[n].gameObject.transform.position.x + td.droppedFruitOffsets[i].x )/ 2, (int)(trees[n].gameObject.transform.position.z + td.droppedFruitOffsets[i].z)/2, pbs.systemTime - 5400, false ) == false ) {
							Vector3 cpos = pbs.findNearestEmptyGridSpaceForTarget( trees[n].gameObject.transform.position + td.droppedFruitOffsets[i] );
							pbs.farmingControl.createVeg( treeType[n], (int)(cpos.x)/ 2, (int)(cpos.z)/2, pbs.systemTime - 5400, false );
						}
					}
				}
			}
	
		}
	}

	/// <summary>
	/// Height is ignored, so the axe is compared on the ground plane. The first standing tree
	/// within 3.5 units is used.
	/// </summary>
	public Vector3 testAxeHitTree( Vector3 pos ) {
		pos.y = 0;
		for ( int n = 0; n < totalTrees; ++n ) {
			if ( trees[n] != null && fellTree[n] < 3 && Vector3.Distance( pos, trees[n].transform.position ) < 3.5 ) {
				Debug.Log ( "Axe head dist = " + Vector3.Distance( pos, trees[n].transform.position ));
				// Trees still at growth stage 0 are refused with a message, and the loop goes on
				// checking later trees.
				if ( treeGrowthCycle[ n ] < 1 ) {
					pbs.hudcontrol.showMessage ( "This tree hasn't fully grown yet!", 2, false );
				} else {
					// Gives the chop one second of shaking; updateTrees counts the chop when this
					// time has passed.
					chopTree[n] = Time.time + 1;

					Collider[] objs = trees[n].GetComponentsInParent<Collider>();
					// Leaves are emitted from the top of the tree's collider bounds.
					float ty = objs[0].bounds.size.y;
					Vector3 leafemissionpoint = trees[n].transform.position;
					leafemissionpoint.y += ty;
					pbs.fallingLeaves.transform.position = leafemissionpoint;
					pbs.fallingLeaves.GetComponent<Renderer>().sharedMaterial.color = Color.white;
					pbs.fallingLeaves.Emit( 16 );

					return trees[n].transform.position;
				}
			}	
		}
		// A zero vector means no tree was hit.
		return new Vector3( 0,0,0 );
	}


	/// <summary>
	/// Appends a new tree in slot totalTrees, picking its model, random size and leaf shade, a
	/// shadow and a yawed pose. It also marks its footprint on the path graphs.
	/// </summary>
	public void initNewTree( int type, Vector3 tPoint2, bool fullyGrown ) {
		float newscale = 1;
		int tcid = totalTrees;

		if ( type == TreeControl.TREE1TOWN ) {

			pbs.treeControl.trees[tcid] = GameObject.Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE1 ]) as GameObject;
			// These per-type scales are replaced further down by newlevel2Scale.
			newscale = 1.2f + 0.4f * Random.value;
		} else if ( type == TreeControl.TREE2TOWN ) {
			pbs.treeControl.trees[tcid] = GameObject.Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE2 ]) as GameObject;
			newscale = 0.5f + 0.4f * Random.value;
			pbs.treeControl.trees[tcid].transform.localScale = new Vector3( newscale, newscale, newscale );
		} else if ( type == TreeControl.TREE3TOWN ) {
			pbs.treeControl.trees[tcid] = GameObject.Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE3 ]) as GameObject;
			newscale = 0.8f + 0.4f * Random.value;
			pbs.treeControl.trees[tcid].transform.localScale = new Vector3( newscale, newscale, newscale );
		}else if ( type >= TreeControl.TREEAPPLETOWN ) {	//level3 -- fruit
			pbs.treeControl.trees[tcid] = GameObject.Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.APPLETREE ]) as GameObject;
			newscale = 0.5f;
			pbs.treeControl.trees[tcid].transform.localScale = new Vector3( newscale, newscale, newscale );
		}
		
		pbs.treeControl.trees[tcid].SetActive( true );
		
		int x,n;
		
		// The model is sunk slightly below the ground at y = -0.1.
		Vector3 newPos = new Vector3( tPoint2.x, -0.1f, tPoint2.z );
		pbs.treeControl.trees[tcid].transform.position = newPos;
		swayTree[tcid] = Random.value * 360;
		
		treeFallen[tcid] = 0;
		fellTree[tcid] = 0;
		chopTree[tcid] = 0;
		treeGrowthCycle[tcid] = 0;
		
		treeType[tcid] = type;
		
		Vector3 t1 = new Vector3( tPoint2.x, 0.5f, tPoint2.z );
		Vector3 t2 = new Vector3( 3f, 0.5f, 3f );
		// A fully grown tree is backdated by 100000, more than the 86400 that updateTrees needs to
		// reach full size. Saplings start now and mark a 2 by 2 footprint instead of 3 by 3.
		if ( fullyGrown ) {
			treeBornTime[tcid] = pbs.systemTime - 100000;
			t2 = new Vector3( 3f, 0.5f, 3f );
			pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(t1,t2,false,1);
		} else {
			treeBornTime[tcid] = pbs.systemTime;
			t2 = new Vector3( 2f, 0.5f, 2f );
			pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(t1,t2,false,1);
		}

		
		treesObscure[tcid] = 0;
		
		//Choose tree livery shade
		int season = pbs.getSeason ();
		Color tempColor = seasonColor[season];
		
		// Earlier seasons get a yellow-green shade with blue at a quarter of green; autumn
		// randomises red and green; later seasons only vary green.
		if ( season < Season.AUTUMN ) {
			tempColor.g = 0.75f + Random.value * 0.25f;
			tempColor.r = 0.4f + Random.value * 0.25f;
			tempColor.b = tempColor.g*0.25f;
		} else if ( season == Season.AUTUMN ) {
			tempColor.g = 0.5f + Random.value * 0.5f;
			tempColor.r = 0.5f + Random.value * 0.5f;
		} else {
			tempColor.g = 0.5f + Random.value * 0.5f;
		}
		
		// Colours are stored as percentages for saveTrees; for example green 0.83 becomes 83.
		treeCol1[tcid] = (int)(tempColor.r*100);
		treeCol2[tcid] = (int)(tempColor.g*100);
		treeCol3[tcid] = (int)(tempColor.b*100);
		
		float newlevel2Scale;
		// Full-size range by type: fruit trees 1 to 2, TREE1 2 to 3, TREE2 3 to 4, and other types
		// 0.5 to 1.
		if ( type >= TreeControl.TREEAPPLETOWN ) {	//level3 -- fruit
			newlevel2Scale = 1 + Random.value * 1;
		} else if ( type == TreeControl.TREE1TOWN ) {
			newlevel2Scale = 2 + Random.value * 1;
		} else if ( type == TreeControl.TREE2TOWN ) {
			newlevel2Scale = 3 + Random.value * 1;
		} else {
			newlevel2Scale = 0.5f + Random.value * 0.5f;
		}
		
		treeScale[tcid] = (int)(newlevel2Scale*10);
		
		// Saplings start at a quarter size, the same floor updateTrees keeps them at while
		// growing.
		if ( !fullyGrown ) {
			newlevel2Scale *= 0.25f;
		}
		
		trees[tcid].transform.localScale = new Vector3( newlevel2Scale, newlevel2Scale, newlevel2Scale );
		
		MeshRenderer[] allChildren = trees[tcid].GetComponentsInChildren< MeshRenderer >();
		for ( n = 0; n < allChildren.Length; n++ ) {
			
			for ( x = 0; x < allChildren[n].materials.Length; x++ ) {
				// Reading materials gives each renderer its own material copies, so the shade only
				// affects this tree.
				allChildren[n].materials[x].color = tempColor;
			}
		}
		branchOrigin[tcid] = trees[tcid].transform.rotation;
		
		// The shadow sits just above the ground at y = 0.3 and is six times the tree's scale, the
		// same ratio updateTrees keeps.
		treeShadow[tcid] = Instantiate( pbs.generatedTown.shadow ) as GameObject;
		Vector3 tp = trees[tcid].transform.position;
		tp.y = 0.3f;
		treeShadow[tcid].transform.position = tp;
		
		float m = newlevel2Scale * 6;
		
		treeShadow[tcid].transform.localScale = new Vector3( m, m, m );
		treeShadow[tcid].SetActive( true);
		
		branchRotationMove[tcid] = branchOrigin[tcid];
		// Every tree is turned to yaw 270 before the sway offset is added; the sway and fall code
		// repeat this step.
		Vector3 borig = branchRotationMove[tcid].eulerAngles;
		borig.y = 270;
		branchRotationMove[tcid].eulerAngles = borig;
		
		branchRotationMove[tcid].eulerAngles += Quaternion.AngleAxis( swayamount, swayDirection).eulerAngles;
		trees[tcid].transform.localRotation = branchRotationMove[tcid];
	
	    // Makes the new slot part of the live range.
	    if ( tcid == totalTrees ) {
            totalTrees++;
        }

	}

	/// <summary>
	/// Does nothing while the player is altitude-culled or inside. Otherwise the first loop grows
	/// the current window of ten trees. The second loop animates all trees in one of three states:
	/// being chopped, felled, or standing in the wind.
	/// </summary>
	public void updateTrees () {
		int n;
		int x;
		float TDis;
		Vector3 leafemissionpoint;

		if ( pbs.altitudeCull ) {return;};
		if ( pbs.isInside == true ) {
			return;
		}

		// Wall-clock seconds, used only to clamp birth times that lie far in the future.
		long tim = System.DateTime.UtcNow.Ticks/ System.TimeSpan.TicksPerSecond;
		pbs.windspeed = theWindForLeaf.windSpeed;

		for ( n = treeStart; n < treeEnd; n+=1) {
			
			if ( trees[n] == null ) {
				continue;
			}
									
			if ( treeFallen[n] > 0 ) {
				continue;
			}

			Vector3 pp = pbs.maincamera.transform.position;
			pp.y =0;
			TDis = Vector3.Distance ( pp , trees[n].transform.position  ) ;

			// Trees more than 100 units from the camera on the ground plane stop swaying.
			if ( TDis > 100 ) {
				treeActive[n] = false;
			} else {
				treeActive[n] = true;
			}
			// Moves the blowing-leaves emitter 8 units above the nearest tree seen since the
			// window last wrapped; wrapping resets closestTree to 1000.
			if ( TDis < pbs.closestTree ) {
				leafemissionpoint = trees[n].transform.position;
				leafemissionpoint.y += 8;
				pbs.blowingLeaves.transform.position = leafemissionpoint;
				pbs.closestTree = TDis;
			}
			
			//Fix for weird "all fruit drop" issue
			if(treeBornTime[n] - tim > 60 * 60 * 24) {
				treeBornTime[n] = tim - 60*60*24;
			}

			// Fraction of a day since planting; for example 43200 elapsed gives 0.5.
			float scale = (pbs.systemTime - treeBornTime[n] ) / (float)( 86400 );

			float treelivery = treeScale[n] / 10f;
			
	
			// Once a day has passed or a growth stage is set, the tree stays at full size and
			// enters stage 1. Before that it is kept at least a quarter size.
			if(  scale > 1 || treeGrowthCycle[n] > 0  ) {
				scale = 1;
				if ( treeGrowthCycle[ n ] == 0 ) {
					treeGrowthCycle[ n ] = 1;
				}
			} else if ( scale < 0.25f ) {
				scale = 0.25f;
			}
			
			// Final size is the growth fraction times the stored full size; for example 0.5 with
			// treeScale 25 gives 1.25.
			trees[n].transform.localScale = Vector3.one * (scale * treelivery );

			if ( treeShadow[n] != null ) {
				treeShadow[n].transform.localScale = trees[n].transform.localScale * 6;
			}
		}
		
		treeStart += 10;
		treeEnd += 10;
		
		// When the window passes the last tree it returns to slots 0..9; otherwise the end is
		// clipped to totalTrees.
		if ( treeStart >= totalTrees ) {
			treeStart = 0;
			treeEnd = 10;
			pbs.closestTree = 1000;
		} else if ( treeEnd > totalTrees ) {
			treeEnd = totalTrees;
		}
		
		for ( n = 0; n < totalTrees; n++) {
			if ( trees[n] == null ) {
				continue;
			}
			// Chop state: the tree rocks about the axis towards the player, with the swing
			// shrinking as the one-second chop runs out.
			if ( chopTree[n] > 0) {				
				float rem = chopTree[n] - Time.time;
				
				if( treeFallen[n] == 0 ) {
					
					// 0.01745329 converts degrees to radians.
					float sway = Mathf.Sin( -swayTree[n] * 0.01745329f  )* (rem *2f );	

					fellTreePos = pbs.player.transform.position - trees[n].transform.position;
					branchRotationMove[n] =  branchOrigin[n];
					Vector3 borig = branchRotationMove[n].eulerAngles;
					borig.y = 270;
					branchRotationMove[n].eulerAngles = borig;
					branchRotationMove[n].eulerAngles += Quaternion.AngleAxis( sway, fellTreePos).eulerAngles;
					trees[n].transform.localRotation = branchRotationMove[n];
					
					swayTree[n] += Time.smoothDeltaTime * 100;
				}
				
				if ( chopTree[n] > Time.time ) {
					swayTree[n] += Time.smoothDeltaTime * 1500;	//so that waiting after all chops trees don't suddenly fall down
				} else {
					// The chop time is over: this chop is counted, and swayTree is reset to serve
					// as the fall angle from 0.
					chopTree[n] = 0;
					swayTree[n] = 0;
					
					fellTree[n] ++;

					// The third chop fells the tree. A standing tree plays the fall sound and
					// updates the chop counters; one already marked fallen reduces the swarm total
					// instead.
					if ( fellTree[n] == 3 ) {
						if ( treeFallen[n] == 0 ) {
							pbs.sfx.playSoundFX( SoundFXController.fx.SFX_TREE_FALL );
							pbs.playerOPC.setMiscData( ObjectPathController.TOTALTREESCHOPPED, -1);
							pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALTREESFELLED]++;
						} else {
							pbs.reduceSwarmTotal();
						}
						
					}					
					// Starts the fall slowly; st then grows by one per frame.
					st = 1.0f;

					fellTreePhase = 0;
					
				}
			} else if ( fellTree[n] >= 3) {
					

				// Felled state: swayTree is now the fall angle in degrees, rotated about the axis
				// away from the player until it reaches 80.
				float negSway = -swayTree[n];
				
				branchRotationMove[n] = branchOrigin[n];
				if ( treeFallen[n] == 0 ) {
					Vector3 borig = branchRotationMove[n].eulerAngles;
					borig.y = 270;
					branchRotationMove[n].eulerAngles = borig;
					branchRotationMove[n].eulerAngles += Quaternion.AngleAxis( negSway, -fellTreePos).eulerAngles;
					trees[n].transform.localRotation = branchRotationMove[n];
				} else {
					// A tree already marked fallen skips the fall and jumps to the landed angle.
					swayTree[n] = 80;
				}
				
				if ( swayTree[n] <= 80 ) {

					swayTree[n] += st * Time.smoothDeltaTime;
					
				}
				
				// Landed and fading. Each frame alpha drops by 0.025, so after 40 frames the tree
				// is invisible and removed.
				if ( swayTree[n] >= 80 && fellTreePhase == 1 ) {
					//Here the tree is hidden from view
					MeshRenderer[] allChildren2 = trees[n].GetComponentsInChildren< MeshRenderer >();
					for ( int p = 0; p < allChildren2.Length; p++ ) {
						
						for ( x = 0; x < allChildren2[p].materials.Length; x++ ) {
					
							// The fade needs a transparent shader, so each material is swapped
							// before its alpha is lowered.
							allChildren2[p].materials[x].shader = Shader.Find( "Transparent/DTDiffuse" );
							Color col = allChildren2[p].materials[x].color;
							
							allChildren2[p].materials[x].color = new Color(col.r,col.g,col.b, 1-(treesObscure[n] * 0.025f)) ;
						}
					}
					treesObscure[n]++;
					
					if ( treesObscure[n] == 40 ) {
					
						Vector3 t1 = trees[n].transform.position;
						Vector3 t2 = new Vector3( 3f, 0.5f, 3f );
						// Frees the tree's 3 by 3 footprint in the path graphs; the true flag here
						// differs from the false used when planting.
						pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(t1,t2,true,1);
						Collider[] temp = trees[n].GetComponentsInParent<Collider>();		//actually just the one 
						
						temp[0].enabled = false;
						temp[0] = null;
						
						trees[n].SetActive(false);
						trees[n] = null;
						
						treeShadow[n].SetActive(false);
						treeShadow[n] = null;

						pbs.setTutorialActionCompleted( MrsMottersheadControl.playerRequiredActions.CHOPTREE );

						pbs.tutorialControl.addLumberForFirstHome ();
						// The arrays shift down, so the tree that moves into slot n is not visited
						// until the next call.
						removeTree( n );
						
					}
				}
				
				st ++;

				// When the fall first reaches 80 degrees, st is set to -30 and fading begins on
				// the following frames. A burst of leaves comes from the ground where the tree
				// stood.
				if ( swayTree[n] >= 80 && fellTreePhase == 0 ) {
					st = -30.0f;
					fellTreePhase++;
					swayTree[n] = 80;
					
					leafemissionpoint = pbs.fallingLeaves.transform.position;	//in the middle of the current spraypos
					leafemissionpoint.y = 2;
					leafemissionpoint -= fellTreePos*2;	//fellTreePos*2 is the orig tree pos
					pbs.fallingLeaves.transform.position = leafemissionpoint;
					pbs.fallingLeaves.Emit(32);
				}
			
			} else if ( treeActive[n] || initTrees == true ) {
				if ( treeFallen[ n ] == 0 ) {
					// Standing state: a sine sway scaled by a quarter of the wind speed, advancing
					// 100 degrees of phase per second.
					float sway = Mathf.Sin( -swayTree[n] * 0.01745329f  )* (pbs.windspeed/4f);	
					
					branchRotationMove[n] = branchOrigin[n];
					
					Vector3 borig = branchRotationMove[n].eulerAngles;
					borig.y = 270;
					branchRotationMove[n].eulerAngles = borig;
					branchRotationMove[n].eulerAngles += Quaternion.AngleAxis( sway, swayDirection).eulerAngles;
					trees[n].transform.localRotation = branchRotationMove[n];
					
					swayTree[n] += Time.smoothDeltaTime * 100;
				}
			}
		}
		initTrees = false;
	}
	
	public void initialiseNewTree( int i, int type ) {

	}
	
	
	/// <summary>
	/// Destroys the tree object and moves every later slot's data down by one, then shrinks
	/// totalTrees. Any index stored for a later tree now points at the tree after it.
	/// </summary>
	private void removeTree( int id ) {
		int x;
		
		Destroy ( trees[id] );
		for ( x = id; x < totalTrees-1; x++ ) {
			trees[x] = trees[x+1];	
			treeActive[x] = treeActive[x+1];
			swayTree[x] = swayTree[x+1];	
			chopTree[x] = chopTree[x+1];	
			fellTree[x] = fellTree[x+1];	
			treeFallen[x] = treeFallen[x+1];	
			treeBornTime[x] = treeBornTime[x+1];	
			treeShadow[x] = treeShadow[x+1];	
			
			treeCol1[x] = treeCol1[x+1];	
			treeCol2[x] = treeCol2[x+1];	
			treeCol3[x] = treeCol3[x+1];	
			
			treeScale[x] = treeScale[x+1];	
			
			treeType[x] = treeType[x+1];	
			treeGrowthCycle[x] = treeGrowthCycle[x+1];	
			
			treesObscure[x] = treesObscure[x+1];	
			
			branchRotationMove[x] = branchRotationMove[x+1];
			branchOrigin[x] = branchOrigin[x+1];	
			
			treeShadow[x] = treeShadow[x+1];	
		}
		
		totalTrees --;
	}
	
	/// <summary>
	/// Writes each tree as a record of characters. Each record holds x, z, type+1, scale+1, the
	/// three colour percentages +1, the birth time written by pbs.saveTime, and then growth
	/// stage+1. The +1 keeps zero values from becoming '\0', which ends the load loop. Nothing is
	/// saved while the player is inside.
	/// </summary>
	public void saveTrees() {
		string testBytes;

		int bpos = 0;
		
		if ( pbs.isInside == true ) {
			return;
		}
		
		char[] bytes = new char[8096];
		for ( int n = 0; n < totalTrees; n++ ) {
			if ( trees[n] == null ) {
				continue;
			}

			Vector3 temp = trees[n].transform.position;

			// A negative x is written as its magnitude plus one, and every coordinate is then
			// raised by one more; for example x = 12 is stored as 13.
			if ( temp.x < 0 ) {
				bytes[bpos] = (char)(0 - (int)temp.x + 1);
			} else {
				bytes[bpos] = (char)((int)temp.x);
			}
			bytes[bpos] ++;
			
			if ( temp.z < 0 ) {
				bytes[bpos+1] = (char)(0 - (int)temp.z + 1);
			} else {
				bytes[bpos+1] = (char)((int)temp.z);
			}
			bytes[bpos+1] ++;
			
			bytes[bpos+2] = (char)(treeType[n]+1);
			bytes[bpos+3] = (char)(treeScale[n]+1);
			bytes[bpos+4] = (char)(treeCol1[n]+1);
			bytes[bpos+5] = (char)(treeCol2[n]+1);
			bytes[bpos+6] = (char)(treeCol3[n]+1);

			bpos+=7;

			bpos = pbs.saveTime( bytes, treeBornTime[n], bpos );

			bytes[ bpos ] = (char)(treeGrowthCycle[n]+1);
		    bpos ++;

		}


		// Two terminators end the record stream; loadTrees stops at the first '\0' where a record
		// would start.
		bytes[ bpos ] = '\0';	//NB might not be needed
		bytes[ bpos + 1 ] = '\0';	//NB might not be needed
		testBytes = new string( bytes );
		
		PreviewLabs.PlayerPrefs.SetString( "Trees", testBytes );
	}
	

	
	/// <summary>
	/// Reads the records written by saveTrees in the same order and rebuilds each tree through
	/// restoreTree. It then sets the fruit display for the restored stages. Nothing happens when no
	/// string is saved.
	/// </summary>
	public void loadTrees() {
		totalTrees = 0;
		int n=0;
		int i, tindex;
		int t = 0;
		char[]  bytes = new char[8192];
	
	
		string testBytes = PreviewLabs.PlayerPrefs.GetString( "Trees" );
		int count = 0;
	if ( testBytes != null ) {
		bytes = testBytes.ToCharArray();

		Debug.Log ( "Load Trees testBytes = " + bytes.Length );

	    for ( n = 0; n < bytes.Length && bytes[n] != '\0'; n++ ) {
				
				// Decoding: one is subtracted, and an odd result is made even and negated; for
				// example a stored 8 gives 7, which becomes -6.
				tindex = bytes[n] - 1;
				t++;
				
				if ( ( tindex & 1 ) == 1 ) {
				  tindex--;
				  tindex = 0-tindex;
				}
				
				i = bytes[n+1] - 1;
				if ( ( i & 1 ) == 1 ) {
				 i--;
				 i = 0-i;
				}

				treeType[count] = bytes[ n+2] - 1;
				treeScale[count] = bytes[ n+3] - 1;
				treeCol1[count] = bytes[ n+4] - 1;
				treeCol2[count] = bytes[ n+5] - 1;
				treeCol3[count] = bytes[ n+6] - 1;
				n+=7;

				// pbs.loadTime reads the birth time and returns the index of the growth-stage
				// character. The loop's own increment then moves to the next record.
				n = pbs.loadTime( bytes, n );
				treeBornTime[count] = pbs.retTime;
		
				treeGrowthCycle[count] = bytes[ n ] - 1;
				// count matches totalTrees here, because restoreTree increments it once per tree.
				restoreTree( count, tindex, i );
				
				
				count ++;
				
		}				
  		setFruitTrees();
	}

	}
	 
	/// <summary>
	/// Rebuilds one tree in slot i from its loaded type, size, colour and stage. It always marks a
	/// 3 by 3 footprint and starts at its full stored size; the next updateTrees pass shrinks it by
	/// its birth time.
	/// </summary>
	void restoreTree( int i, int tx, int tz ) {
		float newscale = 1;

		if ( treeType[i] == TreeControl.TREE1TOWN ) {
			trees[i] = Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE1 ]) as GameObject;
		} else if ( treeType[i] == TreeControl.TREE2TOWN ) {
			trees[i] = Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE2 ]) as GameObject;
		} else if ( treeType[i] == TreeControl.TREE3TOWN ) {
			trees[i] = Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.TREE3 ]) as GameObject;
		} else if ( treeType[i] >= TreeControl.TREEAPPLETOWN ) {	//level3 -- fruit
			trees[i] = Instantiate( pbs.generatedTown.townObjects[ (int)TownGeneration.APPLETREE ]) as GameObject;
		}
		
		int c;
		
		int x;

		Vector3 t1 = new Vector3( tx, 0.5f, tz );
		Vector3 t2 = new Vector3( 3f, 0.5f, 3f );
		pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(t1,t2,false,1);

		trees[i].SetActive( true );

		Vector3 newPos = new Vector3( tx, -0.1f, tz );
		pbs.treeControl.trees[i].transform.position = newPos;
		swayTree[i] = Random.value * 360;
		
		treeFallen[i] = 0;
		fellTree[i] = 0;
		chopTree[i] = 0;
		
		treesObscure[i] = 0;
		
		//Choose tree livery shade
		int season = pbs.getSeason ();
		// The season colour is fully overwritten by the saved percentages, so only the stored
		// shade is used.
		Color tempColor = seasonColor[season];
		
		tempColor.r = treeCol1[i] / 100.0f;
		tempColor.g = treeCol2[i] / 100.0f;
		tempColor.b = treeCol3[i] / 100.0f;
		
		
		// Turns the stored size back into a scale; for example 23 gives 2.3.
		newscale = treeScale[i] / 10f;
		trees[i].transform.localScale = new Vector3( newscale, newscale, newscale );
		
		MeshRenderer[] allChildren = trees[i].GetComponentsInChildren< MeshRenderer >();
		for ( c = 0; c < allChildren.Length;c++ ) {
			
			for ( x = 0; x < allChildren[c].materials.Length; x++ ) {
					allChildren[c].materials[x].color = tempColor;
			}
		}
		
		
		branchOrigin[i] = trees[i].transform.rotation;
		
		
			// The shadow is placed and scaled as in initNewTree, six times the tree's scale.
			treeShadow[i] = Instantiate( pbs.generatedTown.shadow ) as GameObject;
			Vector3 tp = trees[i].transform.position;
			tp.y = 0.3f;
			treeShadow[i].transform.position = tp;
			
			float m = newscale * 6;
			
			treeShadow[i].transform.localScale = new Vector3( m, m, m );
			treeShadow[i].SetActive( true);
		
		branchRotationMove[i] = branchOrigin[i];
		Vector3 borig = branchRotationMove[i].eulerAngles;
		borig.y = 270;
		branchRotationMove[i].eulerAngles = borig;
		
		branchRotationMove[i].eulerAngles += Quaternion.AngleAxis( swayamount, swayDirection).eulerAngles;
		trees[i].transform.localRotation = branchRotationMove[i];
		// Each restored tree extends the live range by one, so slots are filled in load order.
		totalTrees ++;
	}
}
