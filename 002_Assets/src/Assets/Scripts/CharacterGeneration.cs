/*
 * Builds and animates a procedurally generated character. updateFeatures rolls ethnicity, face,
 * hair, rarity-weighted clothing from the static byte catalogues, glasses and body size. setFace
 * then composites a 256x256 face texture, and setModel switches on the matching meshes and
 * textures. Generation is deferred: setNPCBodyFeatures only raises a flag, and LateUpdate consumes
 * it the next time the body is visible, or at once for the player or a HUD copy. Each frame,
 * Update blinks, ages and eases eyebrow expressions, while LateUpdate rescales the body for age
 * and overrides bones according to actionMod. Clothing picks are byte offsets into the catalogues;
 * saveCG and loadCG serialize them as offset chars with a birth time, and copyAttributesTo clones
 * them onto another instance.
 */
using UnityEngine;

public class CharacterGeneration : MonoBehaviour
{
    /// <summary>
    /// Shared controller this character reads from: the clock (systemTime), the player, the
    /// portrait state, clothing textures and the face pixel buffers. It must be assigned before
    /// Update, LateUpdate or updateFeatures run, since all of them dereference it.
    /// </summary>
    public PlayerBehaviourScript pbs;

    /// <summary>
    /// Each mesh array is indexed by the first byte of a catalogue entry (and by the third byte for
    /// suits). setModel hides every element and then enables the chosen one, so each array must
    /// cover every mesh index its catalogue uses.
    /// </summary>
    public GameObject[] maleClothingTopMeshes;
    public GameObject[] maleClothingBottomMeshes;
    public GameObject[] femaleClothingTopMeshes;
    public GameObject[] femaleClothingBottomMeshes;
    public GameObject[] maleFootwear;
    /// <summary>
    /// setModel enables two meshes per female shoe: one at the catalogue type and one at type + 3.
    /// With the three female shoe types, this array needs at least six entries.
    /// </summary>
    public GameObject[] femaleFootwear;
    public GameObject[] maleGlasses;
    public GameObject[] femaleGlasses;

    public Texture[] maleClothingTextures;
    public Texture[] femaleClothingTextures; 

    /// <summary>
    /// Bone and part references moved by setBodyShape and the action poses. setBodyShape returns at
    /// once when npcBelly is missing, so a rig without it gets no body scaling, height or aging.
    /// </summary>
    public GameObject npcHead;
    public GameObject npcBody;
    public GameObject npcSpine;
    public GameObject npcBelly;
    public GameObject npcLeftThigh;
    public GameObject npcRightThigh;
    public GameObject npcLeftKnee;
    public GameObject npcRightKnee;
    public GameObject npcFaceFat;
    public GameObject npcLeftShoulder;
    public GameObject npcRightShoulder;
    public GameObject npcHair;
    public GameObject[] npcGlasses;
    public GameObject npcHat;
    public GameObject npcPelvis;
    /// <summary>
    /// Toggled by Update to blink. When it is null, Update stops before its own aging step, though
    /// setBodyShape still recomputes age.
    /// </summary>
    public GameObject eyelids;
    /// <summary>
    /// Tinted with the body skin tone by setFace and setSkinTone.
    /// </summary>
    public GameObject leyelid;
    public GameObject reyelid;
    public GameObject leftEyebrow;
    public GameObject rightEyebrow;
    public GameObject npcLeftFoot;
    public GameObject npcRightFoot;
    public GameObject npcHoldPoint;
    public GameObject npcRightHand;

    /// <summary>
    /// Receives newFaceTexture as its main texture at the end of every setFace or setSkinTone.
    /// </summary>
    public GameObject faceObject;
    public GameObject faceMask;

    /// <summary>
    /// Scratch pixel arrays. oldFacePixels and youngFacePixels are assigned from pbs.playerOPC, so
    /// they refer to the same arrays the player object holds rather than private copies.
    /// </summary>
    Color[] newFacePixels;
    Color[] oldFacePixels;
    Color[] youngFacePixels;
    public Texture youngFace;
    /// <summary>
    /// Indexed by faceID (0 to 9 as rolled in updateFeatures). setFace casts the chosen entry to
    /// Texture2D and reads its pixels, so each must be a readable Texture2D at least 128x128.
    /// </summary>
    public Texture[] youngFaces;
    public Texture oldFace;
    public Texture[] eyeSets;
    public Texture[] noseSets;
    public Texture[] mouthSets;
    public Texture[] eyebrowSets;

    Color[] eyeSet;
    Color[] noseSet;
    Color[] mouthSet;

    /// <summary>
    /// The composited face. It stays null until the first setFace, and updateExpressions does
    /// nothing while it is null.
    /// </summary>
    Texture2D newFaceTexture;


    public GameObject npcTopLongSleeve;
    public GameObject npcTopShortSleeve;
    public GameObject npcLongSkirt;
    public GameObject npcShortSkirt;

    public GameObject urgentContainer;
    public GameObject urgent;
    public GameObject urgentid;
    public GameObject urgentid2;

    public GameObject butterflyNet;
    public GameObject childbutterflyNet;
    public GameObject netHitPoint;
    public GameObject childnetHitPoint;
    public GameObject netBone1;
    public GameObject netBone2;
    public GameObject machete;

    // tools for Land.cs/weed removal
    public GameObject pickaxe;
    public GameObject pickaxeBlade;
    public GameObject axe;
    public GameObject axeBlade;
    public GameObject wateringCan;
    public GameObject wateringCanSpout;
    public GameObject hammer;
    public GameObject shovel;
    public GameObject shovelDirt;

    /// <summary>
    /// Index into maleHairStyles or femaleHairStyles. Low skin tones and faceID 9 get style 8 or 9,
    /// and any value of 8 or more forces randomHairColor to 0 in updateFeatures.
    /// </summary>
    public int randomHair;
    public int randomHairColor;
    /// <summary>
    /// randomTop, randomBottom, randomFootwear and randomSuit hold byte offsets into their
    /// catalogues (entry index times 3, or times 5 for suits), not entry numbers, and -1 means
    /// none. For example, the fourth male top is stored as 9.
    /// </summary>
    public int randomTop;
    public int randomBottom;
    /// <summary>
    /// Unlike the clothing picks, randomGlasses is an entry number from 0 to 9, or -1 for none;
    /// setModel multiplies it by 3 itself.
    /// </summary>
    public int randomGlasses;
    public int randomGlassesColor;
    public int randomEyes;
    public int randomNose;
    public int randomMouth;
    public int randomEyebrows;
    public int randomSuit;
    public int randomFootwear;

    /// <summary>
    /// The pbs.systemTime value when the character was generated. Age rises by one for every 28800
    /// units that systemTime has moved past it.
    /// </summary>
    public long bornTime;
    /// <summary>
    /// Base body scale, rolled between 1 and 1.2. setBodyShape raises anything below 1 to 1 before
    /// applying heightAdjust.
    /// </summary>
    public float npcHeight = 1f;
    /// <summary>
    /// Girth factor from 0 to 1. At 0.5 a male belly scales to 1.5 and male thighs to 1.2 on y and
    /// z, while shoulders of either gender scale to 1.1.
    /// </summary>
    public float randomSizeAdjust = 1f;
    /// <summary>
    /// Age at bornTime. Saved as a raw char, so it must stay non-negative.
    /// </summary>
    public int startAge=18;
    public int characterSpeed=100;
    public int charm=100;
    public int luck;
    public int likes;
    public int dislikes;
    public int phobia;

    /// <summary>
    /// Spine bend target read while actionMod is BENDOVER or BENDOVERANDTOUCH.
    /// </summary>
    public float bendAngle;
    /// <summary>
    /// Old-face blend factor from 0 to 0.7, set by setBodyShape for the player once age passes 50.
    /// setFace blends the old face in by this fraction, and the spine stoop oldSpineXRot is 20
    /// times it.
    /// </summary>
    public float ageDiff;
    public float age;
    public bool isAdopted;
    public bool dontAge;
    /// <summary>
    /// Sit state for SITDOWN. A value of 1 eases into the seated pose; any other positive value
    /// eases back up and becomes 3 once the knees are nearly straight; 0 applies nothing.
    /// </summary>
    public int sitDown=0;

    /// <summary>
    /// Current eased sit offsets, reset to 0 by initSitDown so each sit starts from standing.
    /// </summary>
    private float sitDownKneeRot;
    private float sitDownThighRot;
    private float sitDownHeight;

    /// <summary>
    /// Pelvis local position captured in Start. Sit and sneeze offsets are added to this rest value
    /// instead of the live position, so they do not build up from frame to frame.
    /// </summary>
    Vector3 pelvisStart;

    /// <summary>
    /// Eyebrow targets built in Start. Raised is 0.05 lower on local x and lowered is 0.05 higher,
    /// each measured from the rest position.
    /// </summary>
    Vector3 leftEyebrowStart;
    Vector3 rightEyebrowStart;
    Vector3 leftEyebrowRaised;
    Vector3 rightEyebrowRaised;
    Vector3 leftEyebrowLowered;
    Vector3 rightEyebrowLowered;


    // codes that represent items found in the combos arrays
    // top combos
    static byte MALE_TOP_COLLARED_SHIRT_HAWAIIAN = 0;
    static byte MALE_TOP_COLLARED_SHIRT = 1;
    static byte MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED = 2;
    static byte MALE_TOP_GENERIC_SHIRT_SHORT_SLEEVED = 3;
    static byte MALE_TOP_TOP_SUIT_JACKET_FIREMAN = 4;
    static byte MALE_TOP_SUIT_JACKET_PETERPAN = 5;
    static byte MALE_TOP_SUIT_JACKET_PINSTRIPE = 6;
    static byte MALE_TOP_SAILOR = 7;
    static byte MALE_TOP_TSHIRT = 8;
    // bottom combos
    static byte MALE_BOTTOM_SAILOR = 0;
    static byte MALE_BOTTOM_LEDERHOSEN = 1;
    static byte MALE_BOTTOM_SHORTS_BASKETBALL = 2;
    static byte MALE_BOTTOM_SHORTS_SOCCER = 3;
    static byte MALE_BOTTOM_TROUSER_MILITARY = 4;
    static byte MALE_BOTTOM_TROUSER_FIREMAN = 5;
    static byte MALE_BOTTOM_TROUSER_PETERPAN = 6;
    static byte MALE_BOTTOM_TROUSER_PINSTRIPE = 7;
    static byte MALE_BOTTOM_TROUSER_WESTERN = 8;
    // shoes
    static byte MALE_SHOES_FLIPFLOPS = 0;
    static byte MALE_SHOES_SNEAKERS = 1;
    // glasses
    static byte MALE_GLASSES_1 = 0;
    static byte MALE_GLASSES_2 = 1;
    static byte MALE_GLASSES_3 = 2;
    static byte MALE_GLASSES_4 = 3;

    // shoes
    static byte FEMALE_SHOES_FLIPFLOPS = 0;
    static byte FEMALE_SHOES_SNEAKERS = 1;
    static byte FEMALE_SHOES_BALLET = 2;
    // glasses
    static byte FEMALE_GLASSES_1 = 0;
    static byte FEMALE_GLASSES_2 = 1;
    static byte FEMALE_GLASSES_3 = 2;
    static byte FEMALE_GLASSES_4 = 3;
    // top combos
    static byte FEMALE_TOP_COLLARED_SHIRT_BUTTONED = 0;
    static byte FEMALE_TOP_COLLARED_SHIRT = 1;
    static byte FEMALE_TOP_PANAM = 2;
    static byte FEMALE_TOP_TSHIRT = 3;
    static byte FEMALE_TOP_TSHIRT_SINGLE_DESIGN = 4;
    static byte FEMALE_TOP_SLEEVELESS = 5;
    static byte FEMALE_DRESS_ALPINE = 6;
    static byte FEMALE_DRESS_FULL = 7;
    static byte FEMALE_DRESS_FULL_SLEEVES = 8;
    static byte FEMALE_DRESS_GEOMETRIC_0 = 9;
    static byte FEMALE_DRESS_GEOMETRIC_1 = 10;
    static byte FEMALE_DRESS_HIGH_NECK = 11;
    static byte FEMALE_DRESS_NATIVE = 12;
    static byte FEMALE_DRESS_NECK = 13;
    static byte FEMALE_DRESS_NIGHTIE = 14;
    static byte FEMALE_DRESS_SAILOR = 15;
    static byte FEMALE_DRESS_SHORT_PICNIC = 16;
    static byte FEMALE_DRESS_SHORT_SHORT_SLEEVE = 17;
    static byte FEMALE_DRESS_SHORT_SILVER = 18;
    static byte FEMALE_DRESS_SLEEVE_COLLAR = 19;
    static byte FEMALE_DRESS_SLEEVE_COLLAR_1 = 20;
    static byte FEMALE_DRESS_SLEEVELESS = 21;
    static byte FEMALE_DRESS_TINKER = 22;
    // bottom combos
    static byte FEMALE_BOTTOM_PANTS = 0;
    static byte FEMALE_BOTTOM_PANTS_GENIE = 1;
    static byte FEMALE_BOTTOM_PANTS_UNIQUE = 2;
    static byte FEMALE_BOTTOM_SKIRT_PANAM = 3;
    static byte FEMALE_BOTTOM_MINI_SKIRT = 4;
    static byte FEMALE_BOTTOM_SHORT_SKIRT = 5;


    /// <summary>
    /// Rarity codes stored as the last byte of every catalogue entry and compared with adjustedLuck
    /// in updateFeatures. The rolled split is 8% RARE, 12% UNCOMMON and 80% COMMON.
    /// </summary>
    static byte COMMON = 0;
    static byte UNCOMMON = 1;
    static byte RARE = 2;

    /// <summary>
    /// The first byte of each entry indexes maleClothingTopMeshes and the second is passed to
    /// pbs.townFeatureUI.getMaleTexture. Entries are found by byte offset, so inserting or removing
    /// a row shifts what every stored or saved randomTop points at.
    /// </summary>
    static byte[] maleTopCombos = new byte[]{
        // type, material index, rarity
        MALE_TOP_COLLARED_SHIRT_HAWAIIAN, 9, UNCOMMON,
        MALE_TOP_COLLARED_SHIRT_HAWAIIAN, 10, UNCOMMON,
        MALE_TOP_COLLARED_SHIRT, 4, UNCOMMON,
        MALE_TOP_COLLARED_SHIRT, 5, UNCOMMON,
        MALE_TOP_COLLARED_SHIRT, 6, UNCOMMON,
        MALE_TOP_COLLARED_SHIRT, 7, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 47, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 48, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 49, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 50, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 51, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 52, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 53, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 54, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 55, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 56, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 57, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 58, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 59, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 60, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 61, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 62, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 63, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 64, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 65, RARE,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 66, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 67, RARE,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 68, RARE,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 69, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 70, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 71, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 72, UNCOMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 73, COMMON,
        MALE_TOP_GENERIC_SHIRT_LONG_SLEEVED, 75, COMMON,
        MALE_TOP_TSHIRT, 28, UNCOMMON,
        MALE_TOP_TSHIRT, 29, UNCOMMON,
        MALE_TOP_TSHIRT, 30, UNCOMMON,
        MALE_TOP_TSHIRT, 31, UNCOMMON,
        MALE_TOP_TSHIRT, 76, COMMON,
        MALE_TOP_TSHIRT, 77, COMMON,
        MALE_TOP_TSHIRT, 78, COMMON,
        MALE_TOP_TSHIRT, 79, UNCOMMON,
        MALE_TOP_TSHIRT, 80, RARE,
        MALE_TOP_TSHIRT, 81, RARE,
        MALE_TOP_TSHIRT, 82, UNCOMMON,
        MALE_TOP_TSHIRT, 83, UNCOMMON,
        MALE_TOP_TSHIRT, 84, UNCOMMON,
        MALE_TOP_TSHIRT, 85, UNCOMMON,
        MALE_TOP_TSHIRT, 86, COMMON,
        MALE_TOP_TSHIRT, 87, COMMON,
        MALE_TOP_TSHIRT, 88, COMMON,
        MALE_TOP_TSHIRT, 89, COMMON,
        MALE_TOP_TSHIRT, 90, COMMON,
        MALE_TOP_TSHIRT, 91, COMMON,
        MALE_TOP_TSHIRT, 92, COMMON,
        MALE_TOP_TSHIRT, 93, COMMON,
        MALE_TOP_TSHIRT, 94, COMMON,
        MALE_TOP_TSHIRT, 95, COMMON,
        MALE_TOP_TSHIRT, 96, COMMON,
        MALE_TOP_TSHIRT, 97, COMMON,
        MALE_TOP_TSHIRT, 98, COMMON,
        MALE_TOP_TSHIRT, 99, UNCOMMON,
        MALE_TOP_TSHIRT, 100, COMMON,
        MALE_TOP_TSHIRT, 101, COMMON,
        MALE_TOP_TSHIRT, 102, UNCOMMON,
        MALE_TOP_TSHIRT, 103, COMMON,
        MALE_TOP_TSHIRT, 104, COMMON,
        MALE_TOP_TSHIRT, 105, COMMON,
        MALE_TOP_TSHIRT, 106, UNCOMMON,
        MALE_TOP_TSHIRT, 107, UNCOMMON,
        MALE_TOP_TSHIRT, 108, RARE,
        MALE_TOP_TSHIRT, 109, COMMON,
        MALE_TOP_TSHIRT, 110, COMMON,
        MALE_TOP_TSHIRT, 111, COMMON,
        MALE_TOP_TSHIRT, 112, COMMON,
        MALE_TOP_TSHIRT, 113, COMMON,
        MALE_TOP_TSHIRT, 114, COMMON,
        MALE_TOP_TSHIRT, 115, COMMON,
        MALE_TOP_TSHIRT, 116, COMMON,
        MALE_TOP_TSHIRT, 117, COMMON,
        MALE_TOP_TSHIRT, 118, COMMON,
        MALE_TOP_TSHIRT, 119, COMMON,
        MALE_TOP_TSHIRT, 120, COMMON,
    };

    /// <summary>
    /// Same three-byte layout as the tops, for maleClothingBottomMeshes. Texture indices can repeat
    /// across types; for example, 2 and 3 appear under both soccer shorts and military trousers.
    /// </summary>
    static byte[] maleBottomCombos = new byte[]{
        MALE_BOTTOM_SHORTS_BASKETBALL, 0, UNCOMMON,
		MALE_BOTTOM_SHORTS_BASKETBALL, 1, UNCOMMON,
        MALE_BOTTOM_SHORTS_SOCCER, 26, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 27, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 106, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 107, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 121, COMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 122, COMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 123, COMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 124, RARE,
		MALE_BOTTOM_SHORTS_SOCCER, 125, RARE,
		MALE_BOTTOM_SHORTS_SOCCER, 126, COMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 127, RARE,
		MALE_BOTTOM_SHORTS_SOCCER, 13, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 2, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 3, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 9, UNCOMMON,
		MALE_BOTTOM_SHORTS_SOCCER, 10, UNCOMMON,
        MALE_BOTTOM_TROUSER_MILITARY, 2, UNCOMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 3, UNCOMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 13, UNCOMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 36, COMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 38, COMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 41, COMMON,
		MALE_BOTTOM_TROUSER_MILITARY, 46, COMMON,
        MALE_BOTTOM_TROUSER_WESTERN, 34, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 35, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 37, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 39, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 40, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 42, UNCOMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 43, UNCOMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 44, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 45, COMMON,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 16, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 17, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 18, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 19, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 20, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 21, RARE,
		MALE_BOTTOM_TROUSER_PINSTRIPE, 22, COMMON
    };

    /// <summary>
    /// Five bytes per entry: top mesh, top texture, bottom mesh, bottom texture, rarity. A top byte
    /// of 0xFF makes setModel skip the top and show only the bottom, as in the last row.
    /// </summary>
    static byte[] maleSuitCombos = new byte[]{
        MALE_TOP_SAILOR, 25, MALE_BOTTOM_SAILOR, 25, RARE,
		MALE_TOP_TOP_SUIT_JACKET_FIREMAN, 8, MALE_BOTTOM_TROUSER_FIREMAN, 8, RARE,
		MALE_TOP_SUIT_JACKET_PETERPAN, 15, MALE_BOTTOM_TROUSER_PETERPAN, 15, RARE,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 16, MALE_BOTTOM_TROUSER_PINSTRIPE, 16, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 17, MALE_BOTTOM_TROUSER_PINSTRIPE, 17, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 18, MALE_BOTTOM_TROUSER_PINSTRIPE, 18, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 19, MALE_BOTTOM_TROUSER_PINSTRIPE, 19, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 20, MALE_BOTTOM_TROUSER_PINSTRIPE, 20, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 21, MALE_BOTTOM_TROUSER_PINSTRIPE, 21, UNCOMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 22, MALE_BOTTOM_TROUSER_PINSTRIPE, 22, COMMON,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 23, MALE_BOTTOM_TROUSER_PINSTRIPE, 23, RARE,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 24, MALE_BOTTOM_TROUSER_PINSTRIPE, 24, RARE,
		MALE_TOP_SUIT_JACKET_PINSTRIPE, 32, MALE_BOTTOM_TROUSER_PINSTRIPE, 32, UNCOMMON,
        MALE_TOP_SUIT_JACKET_PINSTRIPE, 33, MALE_BOTTOM_TROUSER_PINSTRIPE, 33, UNCOMMON,
        0xFF, 0xFF, MALE_BOTTOM_LEDERHOSEN, 12, UNCOMMON
    };

    /// <summary>
    /// Footwear is drawn uniformly, with no rarity roll in updateFeatures. Its rarity bytes are
    /// read only through getClothingRarity.
    /// </summary>
    static byte[] maleFootwearCombos = new byte[]{
        MALE_SHOES_FLIPFLOPS, 128, COMMON,
		MALE_SHOES_FLIPFLOPS, 129, COMMON,
		MALE_SHOES_FLIPFLOPS, 130, COMMON,
		MALE_SHOES_SNEAKERS, 131, COMMON,
		MALE_SHOES_SNEAKERS, 132, COMMON,
		MALE_SHOES_SNEAKERS, 133, COMMON,
		MALE_SHOES_SNEAKERS, 134, COMMON,
		MALE_SHOES_SNEAKERS, 135, COMMON
    };

    /// <summary>
    /// Ten entries, matching the 0 to 9 range of randomGlasses. The first byte picks a frame in
    /// maleGlasses and the second the texture for every renderer under it.
    /// </summary>
    static byte[] maleGlassesCombos = new byte[]{
        MALE_GLASSES_1, 35, COMMON,
		MALE_GLASSES_1, 41, COMMON,
		MALE_GLASSES_1, 46, COMMON,
		MALE_GLASSES_2, 35, COMMON,
		MALE_GLASSES_2, 41, COMMON,
		MALE_GLASSES_2, 46, COMMON,
		MALE_GLASSES_3, 35, COMMON,
		MALE_GLASSES_3, 41, COMMON,
		MALE_GLASSES_3, 46, COMMON,
		MALE_GLASSES_4, 35, COMMON
    };

    /// <summary>
    /// Types 0 to 2 each drive two meshes in femaleFootwear, one at the type and one at the type
    /// plus 3. Both get the texture named by the second byte.
    /// </summary>
    static byte[] femaleFootwearCombos = new byte[]{
        FEMALE_SHOES_FLIPFLOPS, 145, COMMON,
		FEMALE_SHOES_FLIPFLOPS, 146, COMMON,
		FEMALE_SHOES_FLIPFLOPS, 147, COMMON,
		FEMALE_SHOES_SNEAKERS, 148, COMMON,
		FEMALE_SHOES_SNEAKERS, 149, COMMON,
		FEMALE_SHOES_SNEAKERS, 150, COMMON,
		FEMALE_SHOES_SNEAKERS, 151, COMMON,
		FEMALE_SHOES_SNEAKERS, 152, COMMON,
		FEMALE_SHOES_BALLET, 153, COMMON,
		FEMALE_SHOES_BALLET, 154, COMMON
    };

    /// <summary>
    /// Ten entries. setModel accepts glasses offsets below 30, which is exactly these ten
    /// three-byte entries.
    /// </summary>
    static byte[] femaleGlassesCombos = new byte[]{
        FEMALE_GLASSES_1, 58, COMMON,
        FEMALE_GLASSES_1, 39, COMMON,
        FEMALE_GLASSES_1, 38, COMMON,
        FEMALE_GLASSES_2, 58, COMMON,
        FEMALE_GLASSES_2, 39, COMMON,
        FEMALE_GLASSES_2, 38, COMMON,
        FEMALE_GLASSES_3, 58, COMMON,
        FEMALE_GLASSES_3, 39, COMMON,
        FEMALE_GLASSES_3, 38, COMMON,
        FEMALE_GLASSES_4, 58, COMMON
    };
    /// <summary>
    /// Three bytes per entry, indexing femaleClothingTopMeshes and getFemaleTexture. The same
    /// texture can appear under several types; for example, 33 to 40 are used by both collared and
    /// sleeveless tops.
    /// </summary>
    static byte[] femaleTopCombos = new byte[]{
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 72, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 73, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 74, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 75, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 76, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 77, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 78, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 79, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 80, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 81, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 82, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 83, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 84, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 85, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 86, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 87, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 88, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 89, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 90, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 91, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 92, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 93, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 94, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 95, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 96, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 97, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 98, COMMON,
        FEMALE_TOP_COLLARED_SHIRT_BUTTONED, 99, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 33, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 34, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 35, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 36, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 37, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 38, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 39, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 40, COMMON,
        FEMALE_TOP_COLLARED_SHIRT, 71, RARE,
        FEMALE_TOP_COLLARED_SHIRT, 60, RARE,
        FEMALE_TOP_COLLARED_SHIRT, 48, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT, 27, RARE,
        FEMALE_TOP_COLLARED_SHIRT, 28, RARE,
        FEMALE_TOP_COLLARED_SHIRT, 14, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT, 15, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT, 16, UNCOMMON,
        FEMALE_TOP_COLLARED_SHIRT, 17, RARE,
        FEMALE_TOP_COLLARED_SHIRT, 2, RARE,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 100, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 101, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 102, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 103, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 104, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 105, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 106, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 107, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 108, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 109, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 110, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 111, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 112, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 113, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 114, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 115, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 116, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 117, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 118, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 119, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 120, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 121, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 122, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 123, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 124, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 125, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 126, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 127, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 128, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 129, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 130, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 131, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 132, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 133, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 134, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 135, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 136, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 137, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 138, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 139, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 140, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 141, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 142, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 143, COMMON,
        FEMALE_TOP_TSHIRT_SINGLE_DESIGN, 144, COMMON,
        FEMALE_TOP_SLEEVELESS, 0, RARE,
        FEMALE_TOP_SLEEVELESS, 33, COMMON,
        FEMALE_TOP_SLEEVELESS, 34, COMMON,
        FEMALE_TOP_SLEEVELESS, 35, COMMON,
        FEMALE_TOP_SLEEVELESS, 36, COMMON,
        FEMALE_TOP_SLEEVELESS, 37, COMMON,
        FEMALE_TOP_SLEEVELESS, 38, COMMON,
        FEMALE_TOP_SLEEVELESS, 39, COMMON,
        FEMALE_TOP_SLEEVELESS, 40, COMMON,
        FEMALE_TOP_SLEEVELESS, 27, RARE,
        FEMALE_TOP_SLEEVELESS, 28, RARE,
        FEMALE_TOP_SLEEVELESS, 48, RARE,
        FEMALE_TOP_SLEEVELESS, 60, RARE,
        FEMALE_TOP_SLEEVELESS, 71, RARE,
        FEMALE_TOP_SLEEVELESS, 2, UNCOMMON,
        FEMALE_TOP_SLEEVELESS, 5, UNCOMMON,
        FEMALE_TOP_SLEEVELESS, 14, UNCOMMON,
        FEMALE_TOP_SLEEVELESS, 46, UNCOMMON,
        FEMALE_TOP_SLEEVELESS, 56, UNCOMMON
    };

    /// <summary>
    /// Three bytes per entry, indexing femaleClothingBottomMeshes and getFemaleTexture. Genie pants
    /// appear only at RARE, so they are only drawn when the rarity roll lands in the top 8%.
    /// </summary>
    static byte[] femaleBottomCombos = new byte[]{
        FEMALE_BOTTOM_PANTS, 63, COMMON,
        FEMALE_BOTTOM_PANTS, 66, COMMON,
        FEMALE_BOTTOM_PANTS, 67, COMMON,
        FEMALE_BOTTOM_PANTS, 68, COMMON,
        FEMALE_BOTTOM_PANTS, 69, COMMON,
        FEMALE_BOTTOM_PANTS, 14, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 15, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 16, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 17, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 5, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 26, UNCOMMON,
        FEMALE_BOTTOM_PANTS, 29, UNCOMMON,
        FEMALE_BOTTOM_PANTS_GENIE, 64, RARE,
        FEMALE_BOTTOM_PANTS_GENIE, 65, RARE,
        FEMALE_BOTTOM_PANTS, 27, RARE,
        FEMALE_BOTTOM_PANTS, 71, RARE,
        FEMALE_BOTTOM_PANTS, 60, RARE,
        FEMALE_BOTTOM_MINI_SKIRT, 56, COMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 57, COMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 58, COMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 59, COMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 61, COMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 14, UNCOMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 5, UNCOMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 46, UNCOMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 42, UNCOMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 43, UNCOMMON,
        FEMALE_BOTTOM_MINI_SKIRT, 48, RARE,
        FEMALE_BOTTOM_MINI_SKIRT, 27, RARE,
        FEMALE_BOTTOM_MINI_SKIRT, 30, RARE,
        FEMALE_BOTTOM_MINI_SKIRT, 8, RARE,
        FEMALE_BOTTOM_MINI_SKIRT, 0, RARE
    };

    /// <summary>
    /// Five-byte entries in the same layout as the male suits. The top byte always names a mesh,
    /// and 0xFF in the bottom byte marks a one-piece dress for which setModel enables no bottom
    /// mesh. Only the first row pairs a top with a separate bottom.
    /// </summary>
    static byte[] femaleSuitCombos = new byte[]{
        FEMALE_TOP_PANAM, 31, FEMALE_BOTTOM_SKIRT_PANAM, 31, RARE,
        FEMALE_DRESS_ALPINE, 12, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_ALPINE, 13, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_FULL_SLEEVES, 33, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 34, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 52, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 53, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 14, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 15, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 5, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 43, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_FULL_SLEEVES, 48, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 9, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 10, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 17, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 41, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_NIGHTIE, 22, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_NIGHTIE, 23, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_NIGHTIE, 24, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 27, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_FULL_SLEEVES, 28, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_NATIVE, 30, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_FULL_SLEEVES, 27, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_FULL_SLEEVES, 18, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_NECK, 14, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 25, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 54, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 55, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 56, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 41, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 42, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 46, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 47, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 17, 0xFF, 0xFF, COMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 5, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 26, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_SHORT_SLEEVE, 43, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_PICNIC, 32, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_PICNIC, 42, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_PICNIC, 60, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_SHORT_PICNIC, 71, 0xFF, 0xFF, UNCOMMON,
        FEMALE_DRESS_GEOMETRIC_0, 19, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_GEOMETRIC_0, 20, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_TINKER, 49, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_SAILOR, 44, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_SHORT_SILVER, 45, 0xFF, 0xFF, RARE,
        FEMALE_DRESS_SHORT_SILVER, 2, 0xFF, 0xFF, RARE,
    };

    /// <summary>
    /// Child height factor set by setBodyShape: 1 from age 16 onward, otherwise 0.5 + 0.038 × (age
    /// − 3).
    /// </summary>
    public float heightAdjust = 1f;
    /// <summary>
    /// The last whole age for which the player's aging visuals were applied. A value of -1 forces
    /// the next setBodyShape to apply them again.
    /// </summary>
    int page = -1;
    /// <summary>
    /// Grey tint set on every clothing, glasses and footwear material by setModel.
    /// </summary>
    Color clothingColor = new Color(0.7f, 0.7f, 0.7f);

    /// <summary>
    /// Current shoulder yaw shared by all arm gestures. Each gesture eases it toward its own
    /// target, so switching gestures blends from wherever the arms last were.
    /// </summary>
    float hgC = 180;
    Color[] glassesColors = new Color[]{
        new Color(0f,0f,0f), //BLACK
		new Color(0f,0f,0f), //BLACK
		new Color(0f,0f,0f), //BLACK
		new Color(0f,0f,0f), //BLACK
		new Color(0.55f,0.2f,0.2f), //RED
		new Color(0.2f,0.55f,0.2f), //GREEN
		new Color(0.2f,0.2f,0.55f) //BLUE
    };

    /// <summary>
    /// Indexed by randomHairColor, which is rolled uniformly over this array's length; bald
    /// characters get index 0.
    /// </summary>
    Color[] maleHairColors = new Color[]{
        new Color(24.0f/255,11.0f/255,0f), //BLACK
		new Color(177.0f/255,112.0f/255,65.0f/255), // BROWN
		new Color(151.0f/255,96.0f/255,55.0f/255), // BROWN
		new Color(123.0f/255,78.0f/255,45.0f/255), // BROWN
        new Color(96.0f/255,61.0f/255,35.0f/255), // BROWN
		new Color(64.0f/255,41.0f/255,23.0f/255), //BLACK
		new Color(174.0f/255,74.0f/255,48.0f/255), // RED
		new Color(196.0f/255,156.0f/255,95.0f/255) // BLOND
    };

    /// <summary>
    /// Female palette, indexed the same way as the male one. The two palettes share index 0, so
    /// bald characters of either gender get the same color.
    /// </summary>
    Color[] femaleHairColors = new Color[]{
        new Color(24.0f/255,11.0f/255,0f), //BLACK
		new Color(224.0f/255,183.0f/255,95.0f/255), //BLOND
		new Color(177.0f/255,112.0f/255,65.0f/255), // BROWN
		new Color(151.0f/255,96.0f/255,55.0f/255), // BROWN
		new Color(123.0f/255,78.0f/255,45.0f/255), // BROWN
		new Color(174.0f/255,74.0f/255,48.0f/255), // RED
		new Color(96.0f/255,61.0f/255,35.0f/255), // BROWN
		new Color(255.0f/255,255.0f/255,23.0f/255) // YELLOW
    };

    /// <summary>
    /// The live hair tint. setModel resets it from the palette, and setBodyShape greys it in place
    /// as the player ages.
    /// </summary>
    Color hairColor;

    public enum gender { MALE, FEMALE };
    public enum colorvariants { total = 3, suit_total = 5 }; // bytes per *Combos entry (suits: 5)
    public gender npcGender;
    /// <summary>
    /// The skin level last baked into the face texture, or -1 to mark it stale. setSkinTone returns
    /// early when asked for this same level.
    /// </summary>
    public float pSkinTone= -1;
    public float skinToneLevelValue = 0.8f;

    /// <summary>
    /// Marks a display copy. It is processed even when not visible, scaled to a fifth of normal
    /// height, and has its glasses and footwear put on layer 13.
    /// </summary>
    public bool isHUD;

    public GameObject[] maleHairStyles;
    public GameObject[] femaleHairStyles;

    /// <summary>
    /// Base head scale, enlarged for children in setBodyShape.
    /// </summary>
    Vector3 childHead = new Vector3(1, 1, 1);

    float sneezeJumpY;
    float sneezeJumpC;
    /// <summary>
    /// Time.time at which the next blink starts. Update reschedules it each time a blink ends.
    /// </summary>
    float nextBlinkTime;

    bool faceInit = true;
    float pageDiff = -1;

    /// <summary>
    /// SmoothDamp velocity shared by the head-turn code in LateUpdate and in lookStraightAhead, so
    /// a turn keeps its momentum when control passes between them.
    /// </summary>
    float cv;
    /// <summary>
    /// Selects which bone override LateUpdate applies each frame. The init methods set it and reset
    /// their counters, and only SNEEZEJUMP returns to NONE by itself.
    /// </summary>
    public enum actionMods
    {
        NONE = 0,
        BENDOVER,
        LOOKDOWN,
        LOOKUP,
        SITDOWN,
        SNEEZEJUMP,
        NODHEAD,
        SHAKEHEAD,
        HANDGESTURE,
        ANGRYHANDGESTURE,
        BENDOVERANDTOUCH,
        SPINNING,
        FALLOVER
    };

    /// <summary>
    /// Player characters are processed even when off screen. Together with the adoption check, this
    /// flag gates the age-based face blend, stoop and hair greying in setBodyShape.
    /// </summary>
    public bool isPlayer;
    public actionMods actionMod;
    /// <summary>
    /// Set at the end of every LateUpdate that was not skipped for being off screen.
    /// </summary>
    public bool drawReady;

    int mhcolor;

    /// <summary>
    /// Raised by setNPCBodyFeatures and consumed by LateUpdate, which runs updateFeatures once and
    /// then sees it cleared.
    /// </summary>
    bool setFeatures;

    /// <summary>
    /// When set, LateUpdate replaces the idle head target with the direction to the player while
    /// the player is within 30 units.
    /// </summary>
    public bool enableLookAtPlayer;
    public bool enableRandomLook;

    /// <summary>
    /// Which youngFaces base is pasted into the face: 0 to 6 for CAUCASIAN, 7 or 8 for ASIAN, and 9
    /// for half of BLACK rolls, which also get bald hair.
    /// </summary>
    int faceID;

    /// <summary>
    /// One of the three static codes below. It is saved and copied, and the player's own value
    /// skews the ethnicity roll in updateFeatures.
    /// </summary>
    public int ethnicity = CAUCASIAN;

    public static int CAUCASIAN = 0;
    public static int BLACK = 1;
    public static int ASIAN = 2;
    /// <summary>
    /// Caches rest poses before any override runs: the pelvis position for sit and sneeze offsets,
    /// and three positions per eyebrow for expressions. Characters without eyebrows return before
    /// enableRandomLook is set, so their idle head target stays 0.
    /// </summary>
    void Start()
    {
        pelvisStart = npcPelvis.transform.localPosition;
        Debug.Log("Start cg borntime");
        // Starts the idle clip. bendOver looks up five more clips by name on this same Animation
        // component, so they must exist on it too.
        GetComponent<Animation>().Play("idlemove");
        if (leftEyebrow == null)
            return;
        leftEyebrowStart = leftEyebrow.transform.localPosition;
        rightEyebrowStart = rightEyebrow.transform.localPosition;
        leftEyebrowRaised = leftEyebrow.transform.localPosition;
        leftEyebrowRaised.x -= 0.05f;
        rightEyebrowRaised = rightEyebrow.transform.localPosition;
        rightEyebrowRaised.x -= 0.05f;
        leftEyebrowLowered = leftEyebrow.transform.localPosition;
        leftEyebrowLowered.x += 0.05f;
        rightEyebrowLowered = rightEyebrow.transform.localPosition;
        rightEyebrowLowered.x += 0.05f;
        enableRandomLook = true;
    }

    /// <summary>
    /// Per-frame face work: expressions first, then blinking, then the age counter. While a
    /// portrait is being taken the eyelids are forced hidden and the rest of the update, including
    /// aging, is skipped.
    /// </summary>
    void Update()
    {
        updateExpressions();
        // basic animation at this point
        if (eyelids == null)
            return;
        // takePortrait above 0 marks a capture in progress on the shared portrait grabber.
        if (pbs.portraitGrabber.takePortrait > 0)
        {
            eyelids.SetActive(false);
            return;
        }
        else
        {
            // Once nextBlinkTime passes, the eyelids show for 0.15 s. They are then hidden and the
            // next blink is scheduled between 0.5 and 4.5 s later.
            if (Time.time > nextBlinkTime)
            {
                eyelids.SetActive(true);
                if (Time.time > nextBlinkTime + 0.15f)
                {
                    eyelids.SetActive(false);
                    nextBlinkTime = Time.time + Random.value * 4 + 0.5f;
                }
            }
        }

        // age character
        if (!dontAge)
        {
            // Whole years since birth plus startAge. A systemTime difference of 57600 gives 2, so
            // a character started at 18 reads 20; the int cast truncates, so 57599 would still
            // give 1.
            age = (int)((pbs.systemTime - bornTime) / (28800f)) + startAge;
        }
        else
            age = startAge;
    }
    /// <summary>
    /// Runs after the frame's animation update, so bone changes here override the animated pose.
    /// NPCs whose body renderer is not visible are skipped entirely unless they are HUD copies,
    /// which also delays a pending updateFeatures until they come into view.
    /// </summary>
    void LateUpdate()
    {
        if (!isPlayer)
        {
            if (!npcBody.GetComponent<Renderer>().isVisible && isHUD != true)
                return;
        }
        // Deferred generation requested by setNPCBodyFeatures. It runs before setBodyShape so the
        // new picks are scaled on the same frame.
        if (setFeatures)
            updateFeatures();
        // Body shape and age scaling are reapplied every processed frame, not only on change.
        setBodyShape();
        switch (actionMod)
        {
            case actionMods.BENDOVER:
                bendOver(bendAngle);
                break;
            case actionMods.BENDOVERANDTOUCH:
                bendOver(bendAngle);
                reachOutAndTouch();
                break;
            case actionMods.LOOKUP:
                lookUp();
                break;
            case actionMods.NONE:
                lookStraightAhead();
                break;
            case actionMods.LOOKDOWN:
                lookDown();
                break;
            case actionMods.SITDOWN:
                // Each frame closes 20% of the gap to the seated pose: knees to 50 degrees, thighs
                // to -70 and pelvis down 0.8. After the first frame the knees are at 10 degrees.
                if (sitDown > 0)
                {
                    if (sitDown == 1)
                    {
                        sitDownKneeRot = Mathf.Lerp(sitDownKneeRot, 50, 0.2f);
                        sitDownThighRot = Mathf.Lerp(sitDownThighRot, -70, 0.2f);
                        sitDownHeight = Mathf.Lerp(sitDownHeight, -0.8f, 0.2f);
                    }
                    else
                    {
                        sitDownKneeRot = Mathf.Lerp(sitDownKneeRot, 0, 0.2f);
                        sitDownThighRot = Mathf.Lerp(sitDownThighRot, 0, 0.2f);
                        sitDownHeight = Mathf.Lerp(sitDownHeight, 0, 0.2f);
                        // Once the knees are back under 1 degree the state becomes 3. It still
                        // eases toward zero, so the small remaining offsets keep fading.
                        if (sitDownKneeRot < 1)
                            sitDown = 3;
                    }
                    // Transform.Rotate adds to the rotation already on the bone, here the animated
                    // pose, instead of setting it.
                    npcLeftKnee.transform.Rotate(new Vector3(0, 0, sitDownKneeRot));
                    npcRightKnee.transform.Rotate(new Vector3(0, 0, sitDownKneeRot));
                    npcLeftThigh.transform.Rotate(new Vector3(0, 0, sitDownThighRot));
                    npcRightThigh.transform.Rotate(new Vector3(0, 0, sitDownThighRot));
                    // The height offset is added to the cached rest position, not the current one.
                    // At full seat the pelvis sits 0.8 below rest.
                    Vector3 hVector = pelvisStart;
                    hVector.y += sitDownHeight;
                    npcPelvis.transform.localPosition = hVector;
                }
                break;
            case actionMods.SNEEZEJUMP:
                // sneezeJumpC advances 15 degrees per frame from 0 to 180, so the jump lasts 12
                // frames and the sine rises to 1 at the midpoint and back to 0. At the peak the
                // shoulders are turned ±30, the spine bent 50 and the pelvis lifted 1 unit.
                sneezeJumpY = Mathf.Sin(sneezeJumpC * Mathf.Deg2Rad);
                Quaternion q;
                Vector3 v;
                q = npcLeftShoulder.transform.localRotation;
                v = q.eulerAngles;
                v.x = -30.0f * sneezeJumpY;
                q.eulerAngles = v;
                npcLeftShoulder.transform.localRotation = q;

                q = npcRightShoulder.transform.localRotation;
                v = q.eulerAngles;
                v.x = 30.0f * sneezeJumpY;
                q.eulerAngles = v;
                npcRightShoulder.transform.localRotation = q;

                bendOver(50.0f * sneezeJumpY);
                lookDown();
                Vector3 vv = pelvisStart;
                vv.y += sneezeJumpY;
                npcPelvis.transform.localPosition = vv;
                sneezeJumpC += 15f;
                // The sneeze is the only action that ends by itself, returning to NONE so the next
                // frame eases back through lookStraightAhead.
                if (sneezeJumpC >= 180)
                    actionMod = actionMods.NONE;
                break;
            case actionMods.NODHEAD:
                nodHead();
                break;
            case actionMods.SHAKEHEAD:
                shakeHead();
                break;
            case actionMods.HANDGESTURE:
                handGesture();
                break;
            case actionMods.ANGRYHANDGESTURE:
                angryHandGesture();
                break;
            case actionMods.SPINNING:
                spinPose();
                break;
            case actionMods.FALLOVER:
                fallOver();
                break;
        }
        drawReady = true;
        // This runs after the action switch, so near the player it takes over the left-right head
        // angle that lookStraightAhead just wrote.
        if (enableLookAtPlayer)
        {

            // Within 30 units, RotateHeadTowards stores the yaw offset to the player in
            // lookTowardsPlayer. Offsets outside ±80 degrees, including large ones left when the
            // yaw difference wraps around 360, fall back to facing ahead. For example, body yaw 10
            // and target yaw 40 give -30; body yaw 10 and target yaw 350 give -340, which resets
            // to 0.
            if (Vector3.Distance(transform.position, pbs.player.transform.position) < 30)
            {
                RotateHeadTowards(pbs.player.transform.position - transform.position, 5.0f);
                // level the lookTowardsPlayer value off if they are near
                if (lookTowardsPlayer < 80 && lookTowardsPlayer > -80)
                {
                    // don't clamp it
                }
                else
                {
                    lookTowardsPlayer = 0;
                }
                randomlrLook = lookTowardsPlayer;
                // Zeroing the up-down angle here means lookStraightAhead finds nothing to ease on
                // that axis next frame.
                lookUpDownAngle = 0;
                if (lookLeftRightAngle != randomlrLook)
                {
                    // As in lookStraightAhead, left-right turning is written to the head's local x
                    // Euler angle and eased with the shared velocity cv.
                    lookLeftRightAngle = Mathf.SmoothDamp(lookLeftRightAngle, randomlrLook, ref cv, Time.smoothDeltaTime * 10);
                    Quaternion q = npcHead.transform.localRotation;
                    Vector3 v = q.eulerAngles;
                    v.x = lookLeftRightAngle;
                    q.eulerAngles = v;
                    npcHead.transform.localRotation = q;
                }
            }
        }
    }
    /// <summary>
    /// Restarts the sneeze from angle 0 so LateUpdate plays the full 12-frame arc.
    /// </summary>
    public void initSneezeJump()
    {
        sneezeJumpY = 0;
        sneezeJumpC = 0;
        actionMod = actionMods.SNEEZEJUMP;
    }


    /// <summary>
    /// Runs every LateUpdate. It rescales girth from randomSizeAdjust, recomputes age, applies
    /// child height and head size, and, for the player only, redoes face aging, stoop and hair
    /// greying when the whole age changes from page.
    /// </summary>
    void setBodyShape()
    {
        float tVal;
        if (npcBelly == null)
            return;

        float ageDiff1 = randomSizeAdjust;

        if (npcGender == gender.MALE)
        {
            // Belly and thighs grow only for males. With randomSizeAdjust 0.3 the belly becomes
            // 1.3 on every axis and the thighs 1.12 on y and z.
            npcBelly.transform.localScale = new Vector3(1f + ageDiff1, 1f + ageDiff1, 1f + ageDiff1);
            npcLeftThigh.transform.localScale = new Vector3(1.0f, 1f + 0.4f * ageDiff1, 1f + 0.4f * ageDiff1);
            npcRightThigh.transform.localScale = new Vector3(1.0f, 1f + 0.4f * ageDiff1, 1f + 0.4f * ageDiff1);
        }
        // Shoulders widen for both genders, by a fifth of randomSizeAdjust. The spine is reset to
        // unit scale every frame.
        npcLeftShoulder.transform.localScale = new Vector3(1.0f, 1f + 0.2f * ageDiff1, 1f + 0.2f * ageDiff1);
        npcRightShoulder.transform.localScale = new Vector3(1.0f, 1f + 0.2f * ageDiff1, 1f + 0.2f * ageDiff1);
        npcSpine.transform.localScale = new Vector3(1.0f, 1f, 1f);
        // Age is recomputed here as well, so the shape stays right on frames where Update returned
        // before its own aging step.
        if (dontAge)
        {
            age = startAge;
        }
        else
            age = (int)((pbs.systemTime - bornTime) / (28800f)) + startAge;
        tVal = 0;
        // Worked example: age 8 gives tVal 0.19, heightAdjust 0.69 and a head scale of 1.7 − 0.266
        // = 1.434. Age 15 gives 0.956 and 1.062. From 16 the height factor is 1 and the head scale
        // is no longer set here.
        if (age < 16)
        {
            // character is 0.5  0.5 + 0.038 (age-3)
            tVal = ((age - 3f) * 0.038f);
            heightAdjust = 0.5f + tVal;
        }
        else
            heightAdjust = 1f;		
		// Heights below 1 are raised to 1, so the child factor alone sets how small a child is.
		if (npcHeight<1)
		{npcHeight=1;}
		
        // HUD copies are drawn at a fifth of world height.
        if (isHUD)
            setHeight((npcHeight * 0.2f) * heightAdjust);
        else
            setHeight(npcHeight * heightAdjust);

        if (age < 16)
        {
            npcHead.transform.localScale = childHead * (1.7f - tVal * 1.4f);
        }
        // Adopted characters from 16 up stop here and skip the aging visuals, even if they are the
        // player.
        if (isAdopted)
        {
            if (age >= 16)
            {
                return;
            }
        }
        // Everything below applies only to the player.
        if (!isPlayer)
        {
            return;
        }
        // Runs once per new whole age. page records the age handled, and updateFeatures resets it
        // to -1 to force a pass for a fresh character.
        if ((int)(age) != page && !dontAge)
        {
            Debug.Log("Age = " + age);
            if (isAdopted)
                if (age > 16)
                    age = 16;
            pSkinTone = -1;
            // ageDiff is 0 up to age 50 and grows 0.1 per year: age 55 gives 0.5, and from 57 it
            // is capped at 0.7. The stoop oldSpineXRot is 20 times that, so at most 14 degrees,
            // and bendOver adds it to the spine.
            ageDiff = (age - 50f) * 10 / 100;

            if (ageDiff > 0.7f)
                ageDiff = 0.7f;
            if (ageDiff < 0)
                ageDiff = 0;
            oldSpineXRot = 20 * ageDiff;

            // The face is rebuilt so the new ageDiff blends the old face in.
            setFace(this.randomMouth);
            page = (int)(age);

            // Hair greying is 0 until age 40, then 0.05 per year, reaching full at 60. Each
            // channel moves that fraction toward 0.8, so at 50 a red channel of 0.094 becomes
            // about 0.447. The blend starts from the current hairColor, so successive birthdays
            // compound it until setModel resets the color.
            float ageDiff2 = (age - 40) * 5 / 100;
            if (ageDiff2 > 1)
                ageDiff2 = 1;
            if (ageDiff2 < 0)
                ageDiff2 = 0;

            hairColor.r = hairColor.r + (0.8f - hairColor.r) * ageDiff2;
            hairColor.g = hairColor.g + (0.8f - hairColor.g) * ageDiff2;
            hairColor.b = hairColor.b + (0.8f - hairColor.b) * ageDiff2;
            // Multiplying a Color scales alpha too, so alpha is restored to 1 after halving the
            // hair color for the eyebrows.
            Color cTemp = hairColor * 0.5f;
            cTemp.a = 1;
            leftEyebrow.GetComponent<Renderer>().material.color = cTemp;
            rightEyebrow.GetComponent<Renderer>().material.color = cTemp;
            if (npcGender == gender.MALE)
            {
                maleHairStyles[randomHair].GetComponent<Renderer>().material.color = hairColor;
            }
            else
            {
                femaleHairStyles[randomHair].GetComponent<Renderer>().material.color = hairColor;
            }
        }
    }

    /// <summary>
    /// Scales the whole character root uniformly. Children, HUD copies and npcHeight all reach the
    /// body through this one call.
    /// </summary>
    public void setHeight(float height)
    {
        transform.localScale = new Vector3(height, height, height);
    }

    /// <summary>
    /// Only schedules generation. The work happens in updateFeatures on the next LateUpdate that
    /// processes this character.
    /// </summary>
    public void setNPCBodyFeatures(bool testExists)
    {
        setFeatures = true;
    }

    /// <summary>
    /// Rolls a complete new appearance. It clears every clothing pick and sets bornTime to now, so
    /// age restarts at startAge. It then rolls height, face parts, ethnicity and skin, hair,
    /// clothing by rarity, glasses and girth, rebuilds the face and meshes, and forces a fresh
    /// body-shape pass.
    /// </summary>
    public void updateFeatures()
    {
        int adjustedLuck = 0;
        randomSuit = -1;
        randomTop = -1;
        randomBottom = -1;
        randomFootwear = -1;
        randomGlasses = -1;
        pSkinTone = -1;
        // Resetting the birth time to the current clock makes the new character exactly startAge.
        bornTime = pbs.systemTime;
        npcHeight = 1 + Random.value * 0.2f;
        // Each face-part pick is 0 to 3. All of them are saved and copied with the character.
        randomEyes = (int)(Random.value * 4);
        randomNose = (int)(Random.value * 4);
        randomMouth = (int)(Random.value * 4);
        randomEyebrows = (int)(Random.value * 4);

        // Unless an adoption screen is open, pbs.mayorAdoptionControl.setRandomCharacter receives
        // this instance before the rolls below.
        if (!pbs.mayorAdoptionControl.mayorAdoptionScreenOn && !pbs.mayorAdoptionControl.successionAdoptionScreenOn)
            pbs.mayorAdoptionControl.setRandomCharacter(this);


        int tempCombosLength;
        // On randType 0 to 99, under 7 is normally BLACK, 7 to 13 ASIAN and the rest CAUCASIAN. A
        // BLACK player adds 23 to both bounds, giving 30% BLACK and 7% ASIAN. An ASIAN player adds
        // 23 only to the second bound, giving 7% BLACK and 30% ASIAN.
        int randType = (int)(Random.value * 100);
// the goal is for the player to see any ethnicity in the game, not just white caucasian
        int CACProb = 0;
        int ethProb = 0;
        ethnicity = CAUCASIAN;
        // The player's own instance is read through pbs.playerOPC.cg. When it is null the base
        // percentages apply.
        if (pbs.playerOPC.cg != null)
        {
            if (pbs.playerOPC.cg.ethnicity == BLACK)
            {
                CACProb = 23;
            }
            else if (pbs.playerOPC.cg.ethnicity == ASIAN)
            {
                ethProb = 23;
            }
            else
            {
                Debug.Log("Player is white");
            }
        }
        if (randType < 7 + CACProb)
        {
            // there is additional darkness for some black skin, but they are now generally lighter
            if (Random.value < 0.5f)
            {
                // Half of BLACK rolls use face 9 at skin level 0.4; the other half get a level
                // between 0.5 and 0.6.
                faceID = 9;
                skinToneLevelValue = 0.4f;
            }
            else
            {
                skinToneLevelValue = 0.5f + Random.value * 0.1f;
            }
            ethnicity = BLACK;
        }
        else if (randType < 14 + CACProb + ethProb)
        {
            // ASIAN rolls take face 7 or 8 and a skin level between 0.6 and 0.8. The remaining
            // rolls take faces 0 to 6 at 0.7 to 0.8.
            faceID = 7 + (int)(Random.value * 2);
            skinToneLevelValue = 0.6f + Random.value * 0.2f;
            ethnicity = ASIAN;
        }
        else
        {
            faceID = (int)(Random.value * 7);
            skinToneLevelValue = 0.7f + Random.value * 0.1f;
        }
        // Only the BLACK branch produces levels below 0.6; those take hair style 8 or 9, and every
        // other level takes a style from 0 to 6.
        if (skinToneLevelValue < 0.6f)
        {
            randomHair = 8 + (int)(Random.value * 2);
        }
        else
        {
            randomHair = (int)(Random.value * 7);
		}
        // The rarity roll gives RARE below 8, UNCOMMON from 8 to 19 and COMMON from 20 up. Every
        // clothing pick below must match this single result.
        int randRarity = (int)(Random.value * 100);
        if (randRarity < 8)
        {
            adjustedLuck = RARE;
        }
        else if (randRarity < 20)
        {
            adjustedLuck = UNCOMMON;
        }
        else
        {
            adjustedLuck = COMMON;
        }

        // make it a normal clothes for adoption
        if (dontAge || isAdopted)
        {
            adjustedLuck = COMMON;
        }

        if (npcGender == gender.MALE)
        {
            maleHairStyles[randomHair].SetActive(true);
            randomHairColor = (int)(Random.value * maleHairColors.Length);
            tempCombosLength = maleTopCombos.Length / 3;
            // Rejection sampling: a random entry is drawn and redrawn until its rarity byte equals
            // adjustedLuck, so every entry of that rarity is equally likely. The loop ends only if
            // the catalogue holds at least one entry of that rarity. The stored value is the byte
            // offset; for example, entry 5 is stored as 15.
            randType = (int)(Random.value * tempCombosLength) * 3;
            // loop until you find something in that rarity category
            while (maleTopCombos[randType + 2] != adjustedLuck)
            {
                tempCombosLength = maleTopCombos.Length / 3;
                randType = (int)(Random.value * tempCombosLength) * 3;
            }
            randomTop = randType;

            tempCombosLength = maleBottomCombos.Length / 3;
            randType = (int)(Random.value * tempCombosLength) * 3;
            while (maleBottomCombos[randType + 2] != adjustedLuck)
            {
                tempCombosLength = maleBottomCombos.Length / 3;
                randType = (int)(Random.value * tempCombosLength) * 3;
            }
            randomBottom = randType;

            // Footwear ignores rarity and is drawn uniformly over all entries.
            tempCombosLength = maleFootwearCombos.Length / 3;
            randType = (int)(Random.value * tempCombosLength) * 3;
            randomFootwear = randType;

            // rare to get a full suit
            if (Random.value > 0.98f)
            {
                // About 2% of characters (Random.value above 0.98) get a suit of the already
                // rolled rarity. Clearing randomTop and randomBottom sends setModel down its suit
                // branch.
                tempCombosLength = maleSuitCombos.Length / 5;
                randType = (int)(Random.value * tempCombosLength) * 5;
                while (maleSuitCombos[randType + 4] != adjustedLuck)
                {
                    tempCombosLength = maleSuitCombos.Length / 5;
                    randType = (int)(Random.value * tempCombosLength) * 5;
                }
                randomSuit = randType;
                randomTop = -1;
                randomBottom = -1;
            }
        }
        else
        {

            // The female branch follows the same steps with the female palette and catalogues.
            // Suits here may be one-piece dresses with no bottom.
            femaleHairStyles[randomHair].SetActive(true);
            randomHairColor = (int)(Random.value * femaleHairColors.Length);

            tempCombosLength = femaleTopCombos.Length / 3;
            randType = (int)(Random.value * tempCombosLength) * 3;
            while (femaleTopCombos[randType + 2] != adjustedLuck)
            {
                tempCombosLength = femaleTopCombos.Length / 3;
                randType = (int)(Random.value * tempCombosLength) * 3;
            }
            randomTop = randType;


            tempCombosLength = femaleBottomCombos.Length / 3;
            randType = (int)(Random.value * tempCombosLength) * 3;
            while (femaleBottomCombos[randType + 2] != adjustedLuck)
            {
                tempCombosLength = femaleBottomCombos.Length / 3;
                randType = (int)(Random.value * tempCombosLength) * 3;
            }
            randomBottom = randType;

            tempCombosLength = femaleFootwearCombos.Length / 3;
            randType = (int)(Random.value * tempCombosLength) * 3;
            randomFootwear = randType;


            // 2% chance to have a suit. The rarity will match the suit rarity.
            if (Random.value > 0.98f)
            {
                // Suit offsets step by 5, and the rarity is the fifth byte.
                tempCombosLength = femaleSuitCombos.Length / 5;
                randType = (int)(Random.value * tempCombosLength) * 5;
                while (femaleSuitCombos[randType + 4] != adjustedLuck)
                {
                    tempCombosLength = femaleSuitCombos.Length / 5;
                    randType = (int)(Random.value * tempCombosLength) * 5;
                }
                randomSuit = randType;
                randomTop = -1;
                randomBottom = -1;
            }

        }


        // 30% chance of glasses
        if (Random.value < 0.3f)
        {
            // Glasses get an entry from 0 to 9 and a color from 0 to 6. The 70% without glasses
            // get -1, which setModel turns into offset -3 and skips.
            randomGlasses = (int)(Random.value * 10);
            randomGlassesColor = (int)(Random.value * 7);
        }
        else
        {
            randomGlasses = -1;
        }


        // A new girth factor from 0 to 1, used by setBodyShape from the next pass.
        randomSizeAdjust = Random.value;

        if (newFaceTexture == null)
        {
            // this is the texture that combines the face shape and the eye/nose/mouth shape
            // and is stored in the final version... 

            newFaceTexture = new Texture2D(256, 256);
            oldFacePixels = pbs.playerOPC.oldFacePixels;
            youngFacePixels = pbs.playerOPC.youngFacePixels;

        }
        // old man, bald
        if (faceID == 9)
        {
            // faceID 9 overrides the earlier hair roll with style 8 or 9 and color 0, whatever the
            // skin level.
            randomHair = 8 + (int)(Random.value * 2);
            randomHairColor = 0;
        }

        // Styles 8 and up always use hair color 0, overriding the palette roll.
        if (randomHair >= 8)
        {
            // this is a bald type
            randomHairColor = 0;
        }
        // The face is built before setModel and setBodyShape. page is reset to -1 so the player
        // aging pass runs for the fresh character, and setFeatures is cleared last so LateUpdate
        // does not regenerate next frame.
        setFace(this.randomMouth);

        setModel();
        page = -1;
        setBodyShape();
        setFeatures = false;
    }



    /// <summary>
    /// Applies the rolled eyebrow texture to both eyebrows. randomEyebrows must be within the
    /// bounds of eyebrowSets.
    /// </summary>
    void setEyesNoseMouth(int mouth)
    {
        leftEyebrow.GetComponent<Renderer>().material.mainTexture = eyebrowSets[randomEyebrows];
        rightEyebrow.GetComponent<Renderer>().material.mainTexture = eyebrowSets[randomEyebrows];
    }





    // for deep copy of a citizens features to another
    // should be only need to call this

    public void copyAttributesTo(CharacterGeneration c)
    {
        // Copies appearance, stats, age, birth time and name, then rebuilds the target's layer,
        // face and meshes. ageDiff, dontAge, isAdopted, isPlayer and the action state are not
        // copied, so the target's face aging uses its own ageDiff.
        c.npcGender = this.npcGender;
        c.randomTop = this.randomTop;
        c.randomBottom = this.randomBottom;
        c.randomSuit = this.randomSuit;
        c.npcHeight = this.npcHeight;
        c.randomHair = this.randomHair;
        c.randomMouth = this.randomMouth;
        c.randomEyes = this.randomEyes;
        c.randomNose = this.randomNose;
        c.randomEyebrows = this.randomEyebrows;
        c.skinToneLevelValue = this.skinToneLevelValue;
        c.ethnicity = this.ethnicity;
        c.faceID = this.faceID;
        // The copied hair style is switched on here. setModel below also hides every other style
        // on the target.
        if (this.npcGender == gender.MALE)
            c.maleHairStyles[c.randomHair].SetActive(true);
        else
            c.femaleHairStyles[c.randomHair].SetActive(true);
        c.randomHairColor = this.randomHairColor;
        c.randomGlasses = this.randomGlasses;
        c.randomGlassesColor = this.randomGlassesColor;
        c.randomSizeAdjust = this.randomSizeAdjust;
        c.isHUD = this.isHUD;
        c.startAge = this.startAge;
        c.age = this.age;
        c.bornTime = this.bornTime;
        c.characterSpeed = this.characterSpeed;
        c.charm = this.charm;
        c.luck = this.luck;
        c.likes = this.likes;
        c.dislikes = this.dislikes;
        c.phobia = this.phobia;
        c.name = this.name;
        // setLayer runs before setModel and walks the whole clothing arrays, so hidden meshes that
        // setModel enables also end up on this layer.
        c.setLayer(this.currentLayer);
        // Marking the tone stale keeps a later setSkinTone call on the target from being skipped.
        c.pSkinTone = -1;
        // this needs all of the above data set in order for the positions to be correct
        c.setFace(this.randomMouth);
        c.setModel();
    }

    /// <summary>
    /// Makes the visible model match the picks. It sets the base body textures, hides every hair
    /// style, clothing, glasses and footwear mesh for the gender, then enables and textures only
    /// the chosen ones. Clothing picks must be valid offsets or -1, while randomHair,
    /// randomHairColor and randomFootwear are used without a range check.
    /// </summary>
    public void setModel()
    {
        int i, ci, ri;
        int lookat = 0;
        if (npcGender == gender.MALE)
        {
            // Body materials 0 and 1 take the first upper and lower textures from
            // pbs.townFeatureUI.
            npcBody.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.maleClothingTextures[0]);
            npcBody.GetComponent<Renderer>().materials[1].SetTexture("_MainTex", pbs.townFeatureUI.maleBottomClothingTextures[0]);

            for (lookat = 0; lookat < maleHairStyles.Length; lookat++)
            {
                maleHairStyles[lookat].SetActive(false);
            }

            // Every style is hidden first, so switching styles never leaves two visible.
            maleHairStyles[randomHair].SetActive(true);
            this.hairColor = maleHairColors[randomHairColor];
            maleHairStyles[randomHair].GetComponent<Renderer>().material.color = hairColor;
            // Eyebrows are half the hair brightness, with alpha restored to 1 after the multiply.
            Color cTemp = hairColor * 0.5f;
            cTemp.a = 1;
            leftEyebrow.GetComponent<Renderer>().material.color = cTemp;
            rightEyebrow.GetComponent<Renderer>().material.color = cTemp;

            for (i = 0; i < maleClothingTopMeshes.Length; i++)
            {
                maleClothingTopMeshes[i].SetActive(false);
            }
            for (i = 0; i < maleClothingBottomMeshes.Length; i++)
            {
                maleClothingBottomMeshes[i].SetActive(false);
            }
            // In a suit entry, bytes 0 and 1 are the top mesh and texture and bytes 2 and 3 the
            // bottom mesh and texture.
            if (randomSuit >= 0)
            {
                ci = randomSuit;

                if (maleSuitCombos[ci] != 0xFF) // lederhosen do not have a top
                {
                    // The texture byte is passed through getMaleTexture, so catalogue values index
                    // that lookup rather than maleClothingTextures directly.
                    maleClothingTopMeshes[maleSuitCombos[ci]].SetActive(true);
                    maleClothingTopMeshes[maleSuitCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleSuitCombos[ci + 1]));
                    maleClothingTopMeshes[maleSuitCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }
                maleClothingBottomMeshes[maleSuitCombos[ci + 2]].SetActive(true);
                maleClothingBottomMeshes[maleSuitCombos[ci + 2]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleSuitCombos[ci + 3]));
                maleClothingBottomMeshes[maleSuitCombos[ci + 2]].GetComponent<Renderer>().materials[0].color = clothingColor;
            }
            else
            {
                ci = randomTop;
                if (ci != -1)
                {
                    maleClothingTopMeshes[maleTopCombos[ci]].SetActive(true);
                    maleClothingTopMeshes[maleTopCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleTopCombos[ci + 1]));
                    maleClothingTopMeshes[maleTopCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }

                ci = randomBottom;
                if (ci != -1)
                {
                    maleClothingBottomMeshes[maleBottomCombos[ci]].SetActive(true);
                    maleClothingBottomMeshes[maleBottomCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleBottomCombos[ci + 1]));
                    maleClothingBottomMeshes[maleBottomCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }
            }

            for (i = 0; i < maleGlasses.Length; i++)
            {
                maleGlasses[i].SetActive(false);
            }

            // randomGlasses is an entry number, so it is turned into a byte offset here. -1
            // becomes -3 and fails the range check, leaving all glasses hidden.
            ci = randomGlasses * 3;
            if ((ci < maleGlassesCombos.Length) && ci >= 0)
            {
                maleGlasses[maleGlassesCombos[ci]].SetActive(true);

                // HUD copies put the chosen glasses and each of their renderers on layer 13, the
                // same layer given to their footwear.
                if (isHUD) { maleGlasses[maleGlassesCombos[ci]].gameObject.layer = 13; }

                MeshRenderer[] mr;
                // Glasses can be built from several child meshes, so every child renderer gets the
                // texture and tint.
                mr = maleGlasses[maleGlassesCombos[ci]].GetComponentsInChildren<MeshRenderer>();

                for (i = 0; i < mr.Length; i++)
                {
                    mr[i].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleGlassesCombos[ci + 1]));
                    mr[i].materials[0].color = clothingColor;
                    if (isHUD) { mr[i].gameObject.layer = 13; }
                }
            }

            for (i = 0; i < maleFootwear.Length; i++)
            {
                maleFootwear[i].SetActive(false);
            }

            // randomFootwear is already a byte offset and is used without a -1 check.
            ci = randomFootwear;
            maleFootwear[maleFootwearCombos[ci]].SetActive(true);
            if (isHUD) { maleFootwear[maleFootwearCombos[ci]].layer = 13; }
            maleFootwear[maleFootwearCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(maleFootwearCombos[ci + 1]));
            maleFootwear[maleFootwearCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;

        }
        else
        {
            // The female branch mirrors the male one. It differs in how suits handle a missing
            // bottom and in enabling a second footwear mesh.
            npcBody.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.femaleClothingTextures[0]);
            npcBody.GetComponent<Renderer>().materials[1].SetTexture("_MainTex", pbs.townFeatureUI.femaleBottomClothingTextures[0]);

            for (lookat = 0; lookat < femaleHairStyles.Length; lookat++)
            {
                femaleHairStyles[lookat].SetActive(false);
            }
            femaleHairStyles[randomHair].SetActive(true);
            this.hairColor = femaleHairColors[randomHairColor];
            femaleHairStyles[randomHair].GetComponent<Renderer>().material.color = hairColor;
            Color cTemp = hairColor * 0.5f;
            cTemp.a = 1;
            leftEyebrow.GetComponent<Renderer>().material.color = cTemp;
            rightEyebrow.GetComponent<Renderer>().material.color = cTemp;

            for (i = 0; i < femaleClothingTopMeshes.Length; i++)
            {

                femaleClothingTopMeshes[i].SetActive(false);
            }
            for (i = 0; i < femaleClothingBottomMeshes.Length; i++)
            {
                femaleClothingBottomMeshes[i].SetActive(false);
            }
            if (randomSuit >= 0)
            {
                ci = randomSuit;
                // Female suit tops are always shown. A bottom is added only when byte 2 is not
                // 0xFF.
                femaleClothingTopMeshes[femaleSuitCombos[ci]].SetActive(true);
                femaleClothingTopMeshes[femaleSuitCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleSuitCombos[ci + 1]));
                femaleClothingTopMeshes[femaleSuitCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                if (femaleSuitCombos[ci + 2] != 0xFF)
                {
                    femaleClothingBottomMeshes[femaleSuitCombos[ci + 2]].SetActive(true);
                    femaleClothingBottomMeshes[femaleSuitCombos[ci + 2]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleSuitCombos[ci + 3]));
                    femaleClothingBottomMeshes[femaleSuitCombos[ci + 2]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }
            }

            else
            {
                ci = randomTop;
                if (ci != -1)
                {
                    femaleClothingTopMeshes[femaleTopCombos[ci]].SetActive(true);
                    femaleClothingTopMeshes[femaleTopCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleTopCombos[ci + 1]));
                    femaleClothingTopMeshes[femaleTopCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }
                ci = randomBottom;
                if (ci != -1)
                {
                    femaleClothingBottomMeshes[femaleBottomCombos[ci]].SetActive(true);
                    femaleClothingBottomMeshes[femaleBottomCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleBottomCombos[ci + 1]));
                    femaleClothingBottomMeshes[femaleBottomCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
                }

            }

            for (i = 0; i < femaleGlasses.Length; i++)
            {
                femaleGlasses[i].SetActive(false);
            }

            // Same conversion as the male branch. Offsets below 30 cover the ten female glasses
            // entries.
            ci = randomGlasses * 3;
            if ((ci < 10 * 3) && ci >= 0)
            {
                femaleGlasses[femaleGlassesCombos[ci]].SetActive(true);

                if (isHUD) { femaleGlasses[femaleGlassesCombos[ci]].gameObject.layer = 13; }
                MeshRenderer[] mr;
                mr = femaleGlasses[femaleGlassesCombos[ci]].GetComponentsInChildren<MeshRenderer>();
                for (i = 0; i < mr.Length; i++)
                {
                    mr[i].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleGlassesCombos[ci + 1]));
                    mr[i].materials[0].color = clothingColor;
                    if (isHUD) { mr[i].gameObject.layer = 13; }
                }
            }

            for (i = 0; i < femaleFootwear.Length; i++)
            {
                femaleFootwear[i].SetActive(false);
            }
            ci = this.randomFootwear;
            femaleFootwear[femaleFootwearCombos[ci]].SetActive(true);
            if (isHUD) { femaleFootwear[femaleFootwearCombos[ci]].layer = 13; }
            femaleFootwear[femaleFootwearCombos[ci]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleFootwearCombos[ci + 1]));
            femaleFootwear[femaleFootwearCombos[ci]].GetComponent<Renderer>().materials[0].color = clothingColor;
            // Each female shoe type has a second mesh three places further on; ballet (type 2)
            // enables femaleFootwear[2] and [5]. Both receive the same texture and tint.
            ri = femaleFootwearCombos[ci] + 3;
            femaleFootwear[ri].SetActive(true);
            if (isHUD) { femaleFootwear[ri].layer = 13; }
            femaleFootwear[ri].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(femaleFootwearCombos[ci + 1]));
            femaleFootwear[ri].GetComponent<Renderer>().materials[0].color = clothingColor;
        }
    }

    /// <summary>
    /// SmoothDamp velocity used by bendOver and also by spinPose.
    /// </summary>
    float bendValue;

    /// <summary>
    /// spineXRot is the eased bend from actions, and oldSpineXRot is the age stoop set in
    /// setBodyShape. bendOver writes their sum.
    /// </summary>
    float spineXRot;
    float oldSpineXRot;


    /// <summary>
    /// Eases the spine toward bendAngle and writes its world x rotation as that bend plus the age
    /// stoop. It returns when bend and stoop are both 0 and no bend is asked for, and it leaves the
    /// spine alone while any of the five tool clips plays.
    /// </summary>
    public void bendOver(float bendAngle)
    {
        if (spineXRot + oldSpineXRot == 0 && bendAngle == 0)
        {
            return;
        }
        // While pullweed, swingnet, dig, fillhole or usepickaxe is enabled, the clip's own spine
        // pose is kept and no bend is written.
        if ((this.GetComponent<Animation>()["pullweed"].enabled == false) && (this.GetComponent<Animation>()["swingnet"].enabled == false) && (this.GetComponent<Animation>()["dig"].enabled == false) && (this.GetComponent<Animation>()["fillhole"].enabled == false) && (this.GetComponent<Animation>()["usepickaxe"].enabled == false))
        {
            // SmoothDamp with a 0.5 s smoothing time, so a bend of 50 is mostly reached within
            // about a second.
            spineXRot = Mathf.SmoothDamp(spineXRot, bendAngle, ref bendValue, 0.5f);

            // Bends under 1 degree, including any negative value, snap to 0. The spine then rests
            // at exactly the stoop angle.
            if (spineXRot < 1)
                spineXRot = 0;
            Quaternion q = npcSpine.transform.rotation;
            Vector3 v = q.eulerAngles;
            v.x = spineXRot + oldSpineXRot;
            q.eulerAngles = v;
            npcSpine.transform.rotation = q;
        }
    }

    /// <summary>
    /// Current head angles in degrees, eased toward targets by the look methods. lookStraightAhead
    /// snaps each to 0 once it is within 1 degree.
    /// </summary>
    float lookUpDownAngle = 0;
    float lookLeftRightAngle = 0;

    /// <summary>
    /// nodC is the phase in degrees shared by the nod, shake and hand gestures, and each of their
    /// init methods resets it to 0.
    /// </summary>
    volatile float nodS;
    volatile float nodC;

    volatile float spinX;
    /// <summary>
    /// Arm spread target for spinPose, set from outside or by fallOver. spinX follows it.
    /// </summary>
    public volatile float spinArmsAngle;
    /// <summary>
    /// Eases the head's world x angle toward -30; lookDown does the same toward +30. The factor
    /// smoothDeltaTime × 10 is about 0.17 at 60 fps, so each frame closes about a sixth of the gap.
    /// </summary>
    public void lookUp()
    {
        lookUpDownAngle = Mathf.Lerp(lookUpDownAngle, -30, Time.smoothDeltaTime * 10);
        Quaternion q = npcHead.transform.rotation;
        Vector3 v = q.eulerAngles;
        v.x = lookUpDownAngle;
        q.eulerAngles = v;
        npcHead.transform.rotation = q;
    }
    public void lookDown()
    {
        lookUpDownAngle = Mathf.Lerp(lookUpDownAngle, 30, Time.smoothDeltaTime * 10);
        Quaternion q = npcHead.transform.rotation;
        Vector3 v = q.eulerAngles;
        v.x = lookUpDownAngle;
        q.eulerAngles = v;
        npcHead.transform.rotation = q;
    }

    /// <summary>
    /// Starts a nod. It keeps running until something else changes actionMod.
    /// </summary>
    public void initNodHead()
    {
        nodC = 0;
        actionMod = actionMods.NODHEAD;
        Debug.Log("Init nod head...");
    }

    public void initShakeHead()
    {
        nodC = 0;
        actionMod = actionMods.SHAKEHEAD;
        Debug.Log("Init shake head...");
    }
    public void initHandGesture()
    {
        nodC = 0;
        actionMod = actionMods.HANDGESTURE;
    }
    public void initAngryHandGesture()
    {
        nodC = 0;
        actionMod = actionMods.ANGRYHANDGESTURE;
    }
    /// <summary>
    /// Enters the seated pose from standing. Setting sitDown to any other positive value later
    /// makes LateUpdate ease back up.
    /// </summary>
    public void initSitDown()
    {
        sitDown = 1;
        actionMod = actionMods.SITDOWN;
        sitDownKneeRot = 0;
        sitDownThighRot = 0;
        sitDownHeight = 0;
    }

    /// <summary>
    /// Nods on the head's local y at ±30 degrees and sways both arms around 270 by ±10 in step.
    /// </summary>
    public void nodHead()
    {
        lookUpDownAngle = Mathf.Sin(nodC * Mathf.Deg2Rad) * 30;
        Quaternion q = npcHead.transform.localRotation;
        Vector3 v = q.eulerAngles;
        v.y = lookUpDownAngle;
        q.eulerAngles = v;
        npcHead.transform.localRotation = q;

        // nodC advances 500 degrees per second, so one full nod cycle takes 0.72 s whatever the
        // frame rate.
        nodC += 500 * Time.smoothDeltaTime;

        handGesture(270 + Mathf.Sin(nodC * Mathf.Deg2Rad) * 10);

    }

    /// <summary>
    /// Shakes on the head's local x at ±30 degrees, at the same rate as the nod. The arms are not
    /// touched.
    /// </summary>
    public void shakeHead()
    {
        lookLeftRightAngle = Mathf.Sin(nodC * Mathf.Deg2Rad) * 30;
        Quaternion q = npcHead.transform.localRotation;
        Vector3 v = q.eulerAngles;
        v.x = lookLeftRightAngle;
        q.eulerAngles = v;
        npcHead.transform.localRotation = q;

        nodC += 500 * Time.smoothDeltaTime;


    }
    /// <summary>
    /// Waves both arms around 230 by ±30, advancing the shared phase at 500 degrees per second.
    /// </summary>
    public void handGesture()
    {
        nodC += 500 * Time.smoothDeltaTime;
        handGesture(230 + Mathf.Sin(nodC * Mathf.Deg2Rad) * 30);
    }
    /// <summary>
    /// Advances 5 degrees per frame rather than per second: 72 frames per cycle, which is 1.2 s at
    /// 60 fps. The arms swing widely around 200 by ±60.
    /// </summary>
    public void angryHandGesture()
    {
        nodC += 5f;

        handGesture(200 + Mathf.Sin(nodC * Mathf.Deg2Rad) * 60);
    }

    /// <summary>
    /// Eases the shared hgC toward val and writes it to both shoulders' local y. Because hgC moves
    /// only part of the way each frame, the oscillating targets above arrive smoothed and with less
    /// amplitude.
    /// </summary>
    public void handGesture(float val)
    {

        hgC = Mathf.Lerp(hgC, val, Time.smoothDeltaTime * 10);

        Quaternion q = npcHead.transform.rotation;
        Vector3 v = q.eulerAngles;

        q = npcRightShoulder.transform.localRotation;
        v = q.eulerAngles;
        v.y = hgC;
        q.eulerAngles = v;
        npcRightShoulder.transform.localRotation = q;

        q = npcLeftShoulder.transform.localRotation;
        v = q.eulerAngles;
        v.y = hgC;
        q.eulerAngles = v;
        npcLeftShoulder.transform.localRotation = q;
    }

    /// <summary>
    /// Spreads the arms symmetrically: the right shoulder's local x goes to spinX and the left to
    /// -spinX. spinX eases toward spinArmsAngle over about 0.1 s, using the bendValue velocity it
    /// shares with bendOver.
    /// </summary>
    void spinPose()
    {
        spinX = Mathf.SmoothDamp(spinX, spinArmsAngle, ref bendValue, 0.1f);
        Quaternion q = npcHead.transform.rotation;
        Vector3 v = q.eulerAngles;

        q = npcRightShoulder.transform.localRotation;
        v = q.eulerAngles;
        v.x = spinX;
        q.eulerAngles = v;
        npcRightShoulder.transform.localRotation = q;

        q = npcLeftShoulder.transform.localRotation;
        v = q.eulerAngles;
        v.x = -spinX;
        q.eulerAngles = v;
        npcLeftShoulder.transform.localRotation = q;
    }

    /// <summary>
    /// Reaches with the right arm only, easing the shared hgC toward 160, so any gesture that
    /// follows starts from there.
    /// </summary>
    void reachOutAndTouch()
    {
        float armRotReach = 160.0f;
        hgC = Mathf.Lerp(hgC, armRotReach, Time.smoothDeltaTime * 10);
        Quaternion q = npcHead.transform.rotation;
        Vector3 v = q.eulerAngles;

        q = npcRightShoulder.transform.localRotation;
        v = q.eulerAngles;
        v.y = hgC;
        q.eulerAngles = v;
        npcRightShoulder.transform.localRotation = q;
    }

    /// <summary>
    /// Pelvis tilt for FALLOVER. lookStraightAhead resets it to 0 so a later fall starts upright.
    /// </summary>
    float fallRot;

    /// <summary>
    /// Tips the pelvis toward 90 degrees on local x and spreads the arms to 50.
    /// </summary>
    void fallOver()
    {
        fallRot = Mathf.Lerp(fallRot, 90f, Time.smoothDeltaTime * 10);
        Quaternion q = npcPelvis.transform.localRotation;
        Vector3 v = q.eulerAngles;
        v.x = fallRot;
        q.eulerAngles = v;
        npcPelvis.transform.localRotation = q;
        // The pelvis world height is pinned at 0.5 every frame, whatever the body's scale or the
        // ground under it.
        Vector3 vv = npcPelvis.transform.position;
        vv.y = 0.5f;
        npcPelvis.transform.position = vv;

        spinArmsAngle = 50;
        spinPose();

        // Each knee is bent 40 degrees on top of its current rotation every frame.
        npcLeftKnee.transform.Rotate(new Vector3(0, 0, 40));
        npcRightKnee.transform.Rotate(new Vector3(0, 0, 40));
        
    }

    /// <summary>
    /// Left-right head target in degrees. It is set by setLookDir, by lookStraightAhead's timer and
    /// by the look-at-player code in LateUpdate.
    /// </summary>
    float randomlrLook;
    /// <summary>
    /// Yaw offset to the player, written by RotateHeadTowards and range-checked in LateUpdate.
    /// </summary>
    float lookTowardsPlayer;
    /// <summary>
    /// The target set here holds only until lookStraightAhead's timer next fires.
    /// </summary>
    public void setLookDir(float dir)
    {
        randomlrLook = dir;
    }

    /// <summary>
    /// Rotates nothing; it stores the character's yaw minus the yaw of a look along dir. For
    /// example, facing 90 with the player straight along +z (yaw 0) gives 90, which LateUpdate then
    /// resets to 0 because it is outside ±80.
    /// </summary>
    public void RotateHeadTowards(Vector3 dir, float turnspeed)
    {
        Quaternion targetRotation = npcHead.transform.rotation;
        Quaternion lookRotation = Quaternion.LookRotation(dir);
        targetRotation = lookRotation;
        Vector3 v = targetRotation.eulerAngles;
        targetRotation = Quaternion.Euler(v);
        float ry = transform.rotation.eulerAngles.y;
        lookTowardsPlayer = ry - targetRotation.eulerAngles.y;
    }
    float timeToNextHeadTurn;
    /// <summary>
    /// Idle head behaviour for NONE. Every 2 to 4 s it picks a new left-right target, eases the
    /// head toward it, brings the arms back to 270, and straightens the spine through bendOver(0).
    /// </summary>
    public void lookStraightAhead()
    {
        // The new target lies between -50 and 49, or is 0 when random looks are off, as for
        // characters without eyebrows.
        if (timeToNextHeadTurn < Time.time)
        {
            timeToNextHeadTurn = Time.time + (int)(Random.value * 3) + 2;
            randomlrLook = -50 + (int)(Random.value * 100);
            if (enableRandomLook == false)
                randomlrLook = 0;
        }

        // Eases any leftover up-down angle back to 0 on the head's local y.
        if (lookUpDownAngle != 0)
        {
            lookUpDownAngle = Mathf.Lerp(lookUpDownAngle, 0, Time.smoothDeltaTime * 10);
            Quaternion q = npcHead.transform.localRotation;
            Vector3 v = q.eulerAngles;
            v.y = lookUpDownAngle;
            q.eulerAngles = v;
            npcHead.transform.localRotation = q;
        }
        // Eased with the shared velocity cv, so a turn begun by the look-at-player code continues
        // smoothly.
        if (lookLeftRightAngle != randomlrLook)
        {
            lookLeftRightAngle = Mathf.SmoothDamp(lookLeftRightAngle, randomlrLook, ref cv, Time.smoothDeltaTime * 10);
            Quaternion q = npcHead.transform.localRotation;
            Vector3 v = q.eulerAngles;
            v.x = lookLeftRightAngle;
            q.eulerAngles = v;
            npcHead.transform.localRotation = q;
        }

        // Arms return to the 270 rest yaw through the shared hgC easing.
        handGesture(270);
        // Snapping within 1 degree lets the != 0 checks above stop writing once the head is back
        // at rest.
        if (lookUpDownAngle < 1 && lookUpDownAngle > -1)
            lookUpDownAngle = 0;
        if (lookLeftRightAngle < 1 && lookLeftRightAngle > -1)
            lookLeftRightAngle = 0;
        // Clearing fallRot and straightening the spine here undo a fall or bend as soon as the
        // action returns to NONE.
        fallRot = 0;
        bendOver(0);
    }

    /// <summary>
    /// The layer last given to setLayer. copyAttributesTo passes it to the copy.
    /// </summary>
    int currentLayer;

    /// <summary>
    /// Moves every active child transform to the layer. It then moves the current gender's clothing
    /// and glasses meshes explicitly, because GetComponentsInChildren skips inactive objects and
    /// hidden clothing would otherwise keep its old layer.
    /// </summary>
    public void setLayer(int layer)
    {
        currentLayer = layer;
        int i, j;

        Transform[] trans;
        MeshRenderer[] mr;
        trans = GetComponentsInChildren<Transform>();
        for (i = 0; i < trans.Length; i++)
        {
            trans[i].gameObject.layer = layer;
        }
        // Only the current gender's arrays are updated, so a later gender change needs another
        // setLayer call.
        if (npcGender == gender.MALE)
        {
            for (i = 0; i < maleClothingTopMeshes.Length; i++)
            {
                maleClothingTopMeshes[i].layer = layer;
            }
            for (i = 0; i < maleClothingBottomMeshes.Length; i++)
            {
                maleClothingBottomMeshes[i].layer = layer;
            }
            for (i = 0; i < maleGlasses.Length; i++)
            {
                maleGlasses[i].layer = layer;
                mr = maleGlasses[i].GetComponentsInChildren<MeshRenderer>();
                for (j = 0; j < mr.Length; j++)
                {
                    mr[j].gameObject.layer = layer;
                }
            }
        }
        else
        {
            for (i = 0; i < femaleClothingTopMeshes.Length; i++)
            {
                femaleClothingTopMeshes[i].layer = layer;
            }
            for (i = 0; i < femaleClothingBottomMeshes.Length; i++)
            {
                femaleClothingBottomMeshes[i].layer = layer;
            }
            for (i = 0; i < femaleGlasses.Length; i++)
            {
                femaleGlasses[i].layer = layer;
                mr = femaleGlasses[i].GetComponentsInChildren<MeshRenderer>();
                for (j = 0; j < mr.Length; j++)
                {
                    mr[j].gameObject.layer = layer;
                }
            }
        }
    }


    /***********************************************
	saveCG
	writes the CharacterGeneration data into the char array,
	24 values followed by the birth time. Clothing and hair
	textures are not stored
	******************************************************/
    public int saveCG(char[] testBytes, int bpos)
    {
        // Each value is offset so it stays non-negative in a char: +1 for fields that can be 0,
        // and +10 for picks that can be -1, so randomGlasses -1 is written as 9. randomSizeAdjust
        // 0.5 becomes 51. The ushort cast truncates, so a height of 1.157 is saved as 115 and
        // loads back as 1.15.
        testBytes[bpos] = (char)((ushort)(randomSizeAdjust * 100 + 1));
        testBytes[bpos + 1] = (char)((ushort)(npcHeight * 100));
        testBytes[bpos + 2] = (char)(randomGlasses + 10);
        testBytes[bpos + 3] = (char)(randomHair + 1);
        testBytes[bpos + 4] = (char)(randomFootwear + 10);
        testBytes[bpos + 5] = (char)(randomHairColor + 1);
        testBytes[bpos + 6] = (char)(randomGlassesColor + 1);
        testBytes[bpos + 7] = (char)(faceID + 1);
        // startAge is written raw, with no offset.
        testBytes[bpos + 8] = (char)startAge;
        testBytes[bpos + 9] = (char)(randomTop + 10);
        testBytes[bpos + 10] = (char)(randomBottom + 10);
        testBytes[bpos + 11] = (char)(randomSuit + 10);
        testBytes[bpos + 12] = (char)(randomEyes + 1);
        testBytes[bpos + 13] = (char)(randomNose + 1);
        testBytes[bpos + 14] = (char)(randomMouth + 1);
        testBytes[bpos + 15] = (char)((ushort)(skinToneLevelValue * 100));
        // Gender is stored as 1 for MALE and 2 for FEMALE.
        if (npcGender == gender.MALE)
        {
            testBytes[bpos + 16] = (char)1;
        }
        else
        {
            testBytes[bpos + 16] = (char)2;
        }
        testBytes[bpos + 17] = (char)(characterSpeed + 1);
        testBytes[bpos + 18] = (char)(charm + 1);
        testBytes[bpos + 19] = (char)(luck + 1);
        testBytes[bpos + 20] = (char)(likes + 1);
        testBytes[bpos + 21] = (char)(dislikes + 1);
        testBytes[bpos + 22] = (char)(phobia + 1);
        testBytes[bpos + 23] = (char)(ethnicity + 1);

        // A missing birth time is replaced with the current clock before saving, which also
        // updates this instance.
        if (bornTime <= 0)
            bornTime = this.pbs.systemTime;
        // pbs.saveTime writes the birth time from position bpos + 24 and returns the position
        // after it. That position is passed back so callers can chain records.
        bpos = pbs.saveTime(testBytes, bornTime, bpos + 24);

        return bpos;
    }

    /***********************************************
	loadCG
	reads the CharacterGeneration data written by saveCG
	from the char array and rebuilds the model and face
	******************************************************/


    public int loadCG(char[] testBytes, int bpos)
    {
        // Must read the same 24 positions in the same order as saveCG, undoing each offset; for
        // example, 51 becomes (51 − 1) / 100 = 0.5.
        randomSizeAdjust = ((float)(testBytes[bpos] - 1) / 100); // 0 - 1
        npcHeight = (float)(testBytes[bpos + 1]) / 100;
        randomGlasses = testBytes[bpos + 2] - 10;
        randomHair = testBytes[bpos + 3] - 1;
        randomFootwear = testBytes[bpos + 4] - 10;
        randomHairColor = testBytes[bpos + 5] - 1;
        randomGlassesColor = testBytes[bpos + 6] - 1;
        faceID = testBytes[bpos + 7] - 1;
        startAge = testBytes[bpos + 8];
        randomTop = testBytes[bpos + 9] - 10;
        randomBottom = testBytes[bpos + 10] - 10;
        randomSuit = testBytes[bpos + 11] - 10;
        randomEyes = testBytes[bpos + 12] - 1;
        randomNose = testBytes[bpos + 13] - 1;
        randomMouth = testBytes[bpos + 14] - 1;
        skinToneLevelValue = (float)(testBytes[bpos + 15]) / 100;
        // Any gender code other than 1 loads as FEMALE.
        if (testBytes[bpos + 16] == 1)
        {
            npcGender = gender.MALE;
        }
        else
        {
            npcGender = gender.FEMALE;
        }

        characterSpeed = testBytes[bpos + 17] - 1;
        charm = testBytes[bpos + 18] - 1;
        luck = testBytes[bpos + 19] - 1;
        likes = testBytes[bpos + 20] - 1;
        dislikes = testBytes[bpos + 21] - 1;
        phobia = testBytes[bpos + 22] - 1;
        ethnicity = testBytes[bpos + 23] - 1;
        // pbs.loadTime returns the next position and leaves the decoded time in pbs.retTime, which
        // is read immediately afterward.
        bpos = pbs.loadTime(testBytes, bpos + 24);
        bornTime = pbs.retTime;

        // Rebuilds meshes and face from the loaded picks. The hair, hair color, footwear and
        // clothing values must be valid for the loaded gender's arrays.
        setModel();
        setFace(0);

        return bpos;
    }

    /// <summary>
    /// These return entry counts, not byte lengths: the byte length divided by 3, or by 5 for
    /// suits.
    /// </summary>
    public int getFemaleTopCombosLength()
    {
        return femaleTopCombos.Length / 3;
    }
    public int getFemaleBottomCombosLength()
    {
        return femaleBottomCombos.Length / 3;
    }
    public int getFemaleSuitCombosLength()
    {
        return femaleSuitCombos.Length / 5;
    }
    public int getFemaleFootwearCombosLength()
    {
        return femaleFootwearCombos.Length / 3;
    }
    /// <summary>
    /// Copies the entry starting at a byte offset into an 8-byte buffer, leaving the unused bytes
    /// 0. An offset at or past the end returns 0xFF in the first byte as an end marker. The offset
    /// should be a multiple of 3 and must not be negative, or the array access throws.
    /// </summary>
    public byte[] getFemaleTopCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= femaleTopCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = femaleTopCombos[i + offset];
            }
        }
        return tc;
    }


    public byte[] getFemaleBottomCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= femaleBottomCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = femaleBottomCombos[i + offset];
            }
        }
        return tc;
    }
    /// <summary>
    /// Five bytes are copied for suits, so offsets step by 5 here.
    /// </summary>
    public byte[] getFemaleSuitCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= femaleSuitCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                tc[i] = femaleSuitCombos[i + offset];
            }
        }
        return tc;
    }


    /// <summary>
    /// type is a running entry number over one flat list per gender: tops, then bottoms, suits,
    /// footwear and glasses. Each section's count is subtracted in turn until type falls inside a
    /// section. For example, with T male tops, type T + 2 is the third bottom and reads
    /// maleBottomCombos[8].
    /// </summary>
    public int getClothingRarity(bool male, int type)
    {
        int k = type * 3;
        if (male)
        {
            if (type < maleTopCombos.Length / 3)
            {
                return maleTopCombos[k + 2];
            }
            // From here type is relative to the current section, so its own index is recomputed
            // from type and not from k.
            type -= maleTopCombos.Length / 3;
            if (type < maleBottomCombos.Length / 3)
            {
                return maleBottomCombos[type * 3 + 2];
            }
            type -= maleBottomCombos.Length / 3;
            if (type < maleSuitCombos.Length / 5)
            {
                type *= 5;
                return maleSuitCombos[type + 4];
            }
            type -= maleSuitCombos.Length / 5;
            if (type < maleFootwearCombos.Length / 3)
            {
                return maleFootwearCombos[type * 3 + 2];
            }
            type -= maleFootwearCombos.Length / 3;
            return maleGlassesCombos[type * 3 + 2];
        }
        else
        {
            if (type < femaleTopCombos.Length / 3)
            {
                return femaleTopCombos[k + 2];
            }
            type -= femaleTopCombos.Length / 3;
            if (type < femaleBottomCombos.Length / 3)
            {
                return femaleBottomCombos[type * 3 + 2];
            }
            type -= femaleBottomCombos.Length / 3;
            if (type < femaleSuitCombos.Length / 5)
            {
                type *= 5;
                return femaleSuitCombos[type + 4];
            }
            type -= femaleSuitCombos.Length / 5;
            if (type < femaleFootwearCombos.Length / 3)
            {
                return femaleFootwearCombos[type * 3 + 2];
            }
            type -= femaleFootwearCombos.Length / 3;
            return femaleGlassesCombos[type * 3 + 2];
        }
    }

    /// <summary>
    /// The male getters match the female ones, returning entry counts and copying entries into
    /// 8-byte buffers.
    /// </summary>
    public int getMaleTopCombosLength()
    {
        return maleTopCombos.Length / 3;
    }
    public int getMaleBottomCombosLength()
    {
        return maleBottomCombos.Length / 3;
    }
    public int getMaleSuitCombosLength()
    {
        return maleSuitCombos.Length / 5;
    }
    public int getMaleFootwearCombosLength()
    {
        return maleFootwearCombos.Length / 3;
    }

    /// <summary>
    /// Same contract as the female getters: a byte offset in, entry bytes out, and 0xFF in byte 0
    /// past the end.
    /// </summary>
    public byte[] getMaleTopCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= maleTopCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = maleTopCombos[i + offset];
            }
        }
        return tc;
    }


    public byte[] getMaleBottomCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= maleBottomCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = maleBottomCombos[i + offset];
            }
        }
        return tc;
    }
    /// <summary>
    /// Five bytes are copied per suit entry.
    /// </summary>
    public byte[] getMaleSuitCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= maleSuitCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                tc[i] = maleSuitCombos[i + offset];
            }
        }
        return tc;
    }
    public byte[] getMaleFootwearCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= maleFootwearCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = maleFootwearCombos[i + offset];
            }
        }
        return tc;
    }
    public byte[] getMaleGlassesCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= maleGlassesCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = maleGlassesCombos[i + offset];
            }
        }
        return tc;
    }

    public byte[] getFemaleFootwearCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= femaleFootwearCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = femaleFootwearCombos[i + offset];
            }
        }
        return tc;
    }
    public byte[] getFemaleGlassesCombos(int offset)
    {
        byte[] tc = new byte[8];
        if (offset >= femaleGlassesCombos.Length)
        {
            tc[0] = 0xFF;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                tc[i] = femaleGlassesCombos[i + offset];
            }
        }
        return tc;
    }

    /// <summary>
    /// Eyebrow poses driven by updateExpressions. NONE leaves the eyebrows wherever they are.
    /// </summary>
    public enum expressions
    {
        NONE = 0, NORMAL, SURPRISE, ANGRY, PERPLEXED, HAPPY, SAD
    };

    public expressions expression;
    expressions pexpression;
    int expressionPhase;
    /// <summary>
    /// The Time.time after which a timed expression reverts to NORMAL.
    /// </summary>
    float expressionTime;
    /// <summary>
    /// time is a duration in seconds from now. NORMAL never checks it, so the 1 s passed when other
    /// expressions revert has no effect.
    /// </summary>
    public void initExpression(expressions e, float time)
    {
        expression = e;
        expressionPhase = 0;
        expressionTime = Time.time + time;
    }

    /// <summary>
    /// Eases the eyebrows toward the current expression's pose every frame, called first from
    /// Update. It does nothing until the eyebrows exist and a face has been built.
    /// </summary>
    private void updateExpressions()
    {
        if (leftEyebrow == null)
            return;
        if (newFaceTexture == null)
            return;

        switch (expression)
        {
            // NORMAL eases back to the rest positions at an even 270 tilt and has no timeout.
            case expressions.NORMAL:
                setExpression(leftEyebrow, leftEyebrowStart, 270);
                setExpression(rightEyebrow, rightEyebrowStart, 270);
                if (pexpression != expression)
                {
                    pexpression = expression;
                }
                break;
            case expressions.SURPRISE:
                // Raised brows tilted opposite ways, 290 on the left and 250 on the right. Once
                // expressionTime passes, the expression falls back to NORMAL.
                setExpression(leftEyebrow, leftEyebrowRaised, 290);
                setExpression(rightEyebrow, rightEyebrowRaised, 250);
                if (expressionTime < Time.time)
                {
                    initExpression(expressions.NORMAL, 1.0f);
                }
                break;
            case expressions.HAPPY:
                setExpression(leftEyebrow, leftEyebrowRaised, 290);
                setExpression(rightEyebrow, rightEyebrowRaised, 250);
                if (pexpression != expression)
                {
                    pexpression = expression;
                }
                if (expressionTime < Time.time)
                {
                    initExpression(expressions.NORMAL, 1.0f);
                }
                break;
            case expressions.ANGRY:
                // Lowered brows with the tilts swapped relative to SURPRISE, which gives the angry
                // shape.
                setExpression(leftEyebrow, leftEyebrowLowered, 250);
                setExpression(rightEyebrow, rightEyebrowLowered, 290);
                if (expressionTime < Time.time)
                {
                    initExpression(expressions.NORMAL, 1.0f);
                }
                break;
            case expressions.SAD:
                // Lowered brows with the same tilts as SURPRISE.
                setExpression(leftEyebrow, leftEyebrowLowered, 290);
                setExpression(rightEyebrow, rightEyebrowLowered, 250);
                if (pexpression != expression)
                {
                    pexpression = expression;
                }
                if (expressionTime < Time.time)
                {
                    initExpression(expressions.NORMAL, 1.0f);
                }
                break;
            case expressions.PERPLEXED:
                // One brow raised and one lowered. Only the positions change, so the tilt keeps
                // whatever the previous expression left.
                Vector3 vv = leftEyebrow.transform.localPosition;
                vv = Vector3.Slerp(vv, leftEyebrowRaised, 0.1f);
                leftEyebrow.transform.localPosition = vv;
                vv = rightEyebrow.transform.localPosition;
                vv = Vector3.Slerp(vv, rightEyebrowLowered, 0.1f);
                rightEyebrow.transform.localPosition = vv;
                if (expressionTime < Time.time)
                {
                    initExpression(expressions.NORMAL, 1.0f);
                }
                break;
        }

    }

    /// <summary>
    /// Moves an eyebrow 10% of the remaining way per call and eases its local z angle 10% toward
    /// zrot. The step is per frame, not per second.
    /// </summary>
    private void setExpression(GameObject o, Vector3 gotoPos, float zrot)
    {
        Vector3 vv;
        Quaternion qq;
        vv = o.transform.localPosition;
        vv = Vector3.Slerp(vv, gotoPos, 0.1f);
        o.transform.localPosition = vv;
        qq = o.transform.localRotation;
        vv = qq.eulerAngles;
        // For example, a z of 270 heading for 290 becomes 272 on this call.
        vv.z = Mathf.Lerp(vv.z, zrot, 0.1f);
        qq.eulerAngles = vv;
        o.transform.localRotation = qq;
    }

    /// <summary>
    /// Shared color buffer for body and eyelid tint, reused by setFace and setSkinTone.
    /// </summary>
    Color tone = new Color();
    /// <summary>
    /// Darkens the current face texture as it stands: pixels with blue below 0.6 are multiplied by
    /// level. The body and left eyelid get level × 0.9. pSkinTone stops a repeat call with the same
    /// level.
    /// </summary>
    private void setSkinTone(float level)
    {
        if (level == pSkinTone)
            return;
        pSkinTone = level;
        this.skinToneLevelValue = level;
        tone.r = level*0.9f;
        tone.g = level * 0.9f;
        tone.b = level * 0.9f;
        npcBody.GetComponent<Renderer>().materials[0].color = tone;
        npcBody.GetComponent<Renderer>().materials[1].color = tone;
        leyelid.GetComponent<Renderer>().material.color = tone;
        // pbs.playerOPC.faceBuffer is shared scratch space, overwritten by every character that
        // builds or tones a face.
        pbs.playerOPC.faceBuffer = newFaceTexture.GetPixels();
        // The loop covers 256 × 256 = 65536 pixels, so the face texture must stay that size.
        for (int i = 0; i < 256 * 256; i++)
        {
            if (pbs.playerOPC.faceBuffer[i].b < 0.6f)
            {
                pbs.playerOPC.faceBuffer[i].r *= level; // dark to light , black to white
                pbs.playerOPC.faceBuffer[i].g *= level; // dark to light , black to white
                pbs.playerOPC.faceBuffer[i].b *= level; // dark to light , black to white
            }
        }
        newFaceTexture.SetPixels(pbs.playerOPC.faceBuffer);
        newFaceTexture.Apply();
        faceObject.GetComponent<Renderer>().material.mainTexture = newFaceTexture;
    }

    /// <summary>
    /// Rebuilds the face starting from the young base pixels. It pastes the chosen face block,
    /// blends toward the old face by ageDiff, then applies the skin tone to face and body. Because
    /// it starts from the base each time, the tone is applied exactly once per call.
    /// </summary>
    public void setFace(int mouth)
    {
        newFaceTexture = new Texture2D(256, 256);
        oldFacePixels = pbs.playerOPC.oldFacePixels;
        // Both pixel arrays come from pbs.playerOPC and must hold 65536 pixels, since the blend
        // loop indexes that many.
        youngFacePixels = pbs.playerOPC.youngFacePixels;

        newFaceTexture.SetPixels(youngFacePixels);
        faceInit = false;
        // each face ID is a base form of a face
        // with padded black pixel backgrounds

        newFacePixels = ((Texture2D)youngFaces[faceID]).GetPixels(0, 0, 128, 128);
        // The lower-left 128x128 block of youngFaces[faceID] is pasted at x 65 to 192 and y 20 to
        // 147, counted from the texture's bottom-left.
        newFaceTexture.SetPixels(65, 20, 128, 128, newFacePixels);
        newFaceTexture.Apply();

        // Only pixels where the old face has nonzero red are blended. With ageDiff 0.5, a young
        // red of 0.8 and an old red of 0.4 give 0.6.
        if (ageDiff != 0 && !dontAge)
        {
            newFacePixels = newFaceTexture.GetPixels(0, 0, 256, 256);

            for (int i = 0; i < 256 * 256; i++)
            {
                if (oldFacePixels[i].r != 0)
                {
                    newFacePixels[i].r = newFacePixels[i].r +
                        (oldFacePixels[i].r - newFacePixels[i].r) * ageDiff;

                    newFacePixels[i].g = newFacePixels[i].g +
                        (oldFacePixels[i].g - newFacePixels[i].g) * ageDiff;

                    newFacePixels[i].b = newFacePixels[i].b +
                        (oldFacePixels[i].b - newFacePixels[i].b) * ageDiff;
                }
            }
            newFaceTexture.SetPixels(0, 0, 256, 256, newFacePixels);
            newFaceTexture.Apply();
            pageDiff = ageDiff;
        }
        Debug.Log("Set skin tone...");
        pbs.playerOPC.faceBuffer = newFaceTexture.GetPixels();
        // Pixels with blue below 0.75 are scaled by skinToneLevelValue, so 0.8 at level 0.6
        // becomes 0.48. Pixels with more blue keep their color.
        for (int i = 0; i < 256 * 256; i++)
        {
            if (pbs.playerOPC.faceBuffer[i].b < 0.75f)
            {
                pbs.playerOPC.faceBuffer[i].r *= skinToneLevelValue; // dark to light , black to white
                pbs.playerOPC.faceBuffer[i].g *= skinToneLevelValue; // dark to light , black to white
                pbs.playerOPC.faceBuffer[i].b *= skinToneLevelValue; // dark to light , black to white
            }
        }
        // Records the baked level, so setSkinTone with the same value returns early.
        this.pSkinTone = skinToneLevelValue;
        newFaceTexture.SetPixels(pbs.playerOPC.faceBuffer);
        newFaceTexture.Apply();
        // The body is tinted at 90% of the level; for example, 0.7 gives a grey of 0.63.
        tone.r = skinToneLevelValue*0.9f;
        tone.g = skinToneLevelValue * 0.9f;
        tone.b = skinToneLevelValue * 0.9f;
        npcBody.GetComponent<Renderer>().materials[0].color = tone;
        npcBody.GetComponent<Renderer>().materials[1].color = tone;
        leyelid.GetComponent<Renderer>().material.color = tone;
        faceObject.GetComponent<Renderer>().material.mainTexture = newFaceTexture;
    }

    /// <summary>
    /// Recomputes the body shape at once. The aging pass inside reruns only if the whole age
    /// differs from page.
    /// </summary>
    public void resetAge()
    {
        pageDiff = 0;
        setBodyShape();
    }

    /// <summary>
    /// Copies the lower-left quarter of the active render target, half the screen width by half its
    /// height, into a new texture. ReadPixels reads whatever target is active, so this must run
    /// after the frame has rendered.
    /// </summary>
    public Texture2D grabPortrait()
    {
        screenBackdropCapture = new Texture2D((int)(Screen.width / 2), (int)(Screen.height / 2));
        screenBackdropCapture.ReadPixels(new Rect(0, 0, (int)(Screen.width / 2), (int)(Screen.height / 2)), 0, 0);
        screenBackdropCapture.Apply();
        return screenBackdropCapture;
    }

    byte[] screenShot;

    /// <summary>
    /// The last portrait capture. Each grabPortrait call replaces it with a newly allocated
    /// texture.
    /// </summary>
    Texture2D screenBackdropCapture;
}
