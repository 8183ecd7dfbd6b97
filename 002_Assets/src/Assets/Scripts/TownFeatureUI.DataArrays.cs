/*
 * Holds the fixed data tables and layout buffers for the town feature and store UI. It covers
 * prices, rarities, names and scales for town features, furniture, misc items, artworks,
 * wallpaper, flooring, footwear, glasses and clothing, plus overlay sizes and world positions for
 * store displays. There are no methods here, only arrays read by item index, so entry i of a name,
 * cost, rarity or scale list describes one item. Rarity entries use the class constants COMMON,
 * UNCOMMON and RARE, and MAXITEMS sets the second dimension of the per-category grids.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Town feature UI.
/// </summary>
public partial class TownFeatureUI : MonoBehaviour
{

    #region Data Containers

    //Data containers for the different categories and their items
    private int totalFeatures = 43;
    /// <summary>
    /// The feature total of 43 just above matches the 43 entries each in featureScales,
    /// featureYPos, featureNameRequest and featureCost.
    /// </summary>
    private int totalStoreItems = 50;
    /// <summary>
    /// Five, the same as the number of category_ index lists for features and the first dimension
    /// of categorytots and the categoryItem grids.
    /// </summary>
    private int totalCategories = 5;


    #endregion

    #region Global Arrays
    //Global arrays used

    private float[] uiBoxXPos = new float[3];
    /// <summary>
    /// Public, so Unity serializes these three discounts and shows them in the Inspector, where a
    /// value saved in the scene replaces the default of 100 set here.
    /// </summary>
    public int featureDiscount = 100;
    public int storeDiscount = 100;
    public int houseDiscount = 100;

    //Clothing purchasing
    private int tryingClothesOnCat = -1;
    /// <summary>
    /// Both start at -1, which is not a valid index into any array, and hold nothing usable until
    /// assigned.
    /// </summary>
    private int tryingClothesOnType = -1;

    //Stores UI overlay elements
    private int[] uiBoxID = new int[16];

    //Stores the original size of the items on the product overlay UI to prevent stacking the size increases
    private float[] featureOriginalScales = new float[64];

    //Used to display Features, seating, statues, etc.
    private float globalScale = 0.5f;
    /// <summary>
    /// Eight colour names, index 0 White through 7 Yellow; reading an index outside 0–7 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string[] colorStrings = new string[] { "White", "Red", "Orange", "Blue", "Green", "Pink", "Light Blue", "Yellow" };
    /// <summary>
    /// Five ascending values spaced four apart, so entry k is 1 + 4k; entry 2 is 9.
    /// </summary>
    private int[] tiers = new int[] { 1, 5, 9, 13, 17 };

    //Cost and rarity of interior furniture sets
    private int[] furniture_items_cost = new int[] { 3125, 1650, 3150, 4395, 5195, 6150, 4850, 3165, 2760, 1995, 2195, 1300, //12 Gothic Items
		1095, 250, 450, 1100, 2115, 975, 1995, 795, 750, 425, 600, 1125, 100, 325, 45, 145, 635, 300, 255, 250, 155, 165, 30, 2656, 871, 1827, 2885, 4415, 3527, 3272, 1610, 2528, 845, 1865, 740,
		350, 350, 350, 350, 350, 350,
		1350, 1350, 1350, 950, 950, 950,
		1350, 3650, 2650, 2950, 2650, 3650, 2650, 2950, 2650, 3650, 3650, 2650, 2950, 2650,
		1695, 1695, 1659, 2695, 2695, 2965, 1695, 1695, 1695, 2295, 2295, 2295, 2695,
		1350, 1350, 1350, 350, 350, 350, 350, 350, 350, 950, 950, 950, 1350,
		3625, 3625, 3625, 1625, 1625, 1625, 2225, 2225, 2225, 1625, 1625, 1625, 3625,
		3080, 3080, 3080, 1080, 1080, 1080, 1780, 1780, 1780, 1080, 1080, 1080, 3080,
		1450, 1100, 750, 1000, 850, 400, 1025, 2195, 1250, 8500, 1700, 2650, 11100, 19590, 3550, 860, 1200, 1000, 1800, 250, 950, 50, 235, 1200, 54, 4200/*26 Spare furniture items*/};

    /// <summary>
    /// Rarity per furniture item by index; the first 12 entries, like the first 12 costs above and
    /// the first 12 of furnitureItemsName, are the Gothic set, all RARE, priced from 1300 (Gothic
    /// Stool) to 6150 (Gothic Dinner Table).
    /// </summary>
    private int[] furniture_items_rarity = new int[] { RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, //12  Gothic Items
        COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON,
        COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON,
        COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON,
        COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON,
        COMMON,
		RARE, RARE, RARE, UNCOMMON, UNCOMMON, UNCOMMON, RARE, RARE, COMMON, UNCOMMON,
		COMMON, RARE, COMMON, UNCOMMON, COMMON, RARE, RARE, COMMON, UNCOMMON, COMMON,
		COMMON, COMMON, COMMON, RARE, RARE, RARE, COMMON, COMMON, COMMON, UNCOMMON,
		UNCOMMON, UNCOMMON, RARE, RARE, RARE, RARE, COMMON, COMMON, COMMON, COMMON,
		COMMON, COMMON, UNCOMMON, UNCOMMON, UNCOMMON, RARE, RARE, RARE, RARE, COMMON,
		COMMON, COMMON, UNCOMMON, UNCOMMON, UNCOMMON, COMMON, COMMON, COMMON, RARE, RARE,
		RARE, RARE, COMMON, COMMON, COMMON, UNCOMMON, UNCOMMON, UNCOMMON, COMMON, COMMON,
		COMMON, RARE, COMMON, UNCOMMON, UNCOMMON, COMMON, UNCOMMON, RARE, UNCOMMON, RARE,
		UNCOMMON, RARE, UNCOMMON, UNCOMMON, RARE, RARE, UNCOMMON, COMMON, COMMON, UNCOMMON,
		UNCOMMON, COMMON, UNCOMMON, COMMON, UNCOMMON, COMMON, UNCOMMON, RARE};
    /// <summary>
    /// Read by the same index as the furniture cost list: after the 12 Gothic names come 13 Modern,
    /// 10 Country and 12 Chic pieces, which the 35 values on the second cost line price in the same
    /// order, e.g. Country Stool at 30.
    /// </summary>
    private string[] furnitureItemsName = new string[] {"Gothic Bookshelf", "Gothic Chair", "Gothic Coffee Table", "Gothic Couch", "Gothic Credenza", "Gothic Dinner Table", "Gothic Double Bed", "Gothic Dresser", "Gothic Mirror", "Gothic Nightstand","Gothic Single Bed", "Gothic Stool", //12  Gothic Items
    "Modern Bookshelf", "Modern Chair", "Modern Coffee Table", "Modern Couch", "Modern Credenza", "Modern Dinner Table", "Modern Double Bed", "Modern Dresser", "Modern File Cabinet", "Modern Mirror", "Modern Nightstand", "Modern Single Bed", "Modern Stool",
		"Country Bookshelf", "Country Chair", "Country Coffee Table", "Country Credenza", "Country Dinner Table", "Country Double Bed", "Country Dresser", "Country Nightstand", "Country Single Bed", "Country Stool",
		"Chic Bookshelf", "Chic Chair", "Chic Coffee Table", "Chic Couch", "Chic Credenza", "Chic Dinner Table", "Chic Double Bed", "Chic Dresser", "Chic Sofa", "Chic Nightstand", "Chic Single Bed", "Chic Stool",
		"Red Stripe Armchair", "Yellow Stripe Armchair", "Blue Stripe Armchair", "Blue Dot Armchair", "Yellow Dot Armchair", "Red Dot Armchair", "Red Rose Armchair", "Yellow Rose Armchair", "Blue Rose Armchair", "Blue Check Armchair", "Yellow Check Armchair", "Red Check Armchair", "Zebra Armchair", "Blue Rose Double Bed", "Blue Dot Double Bed", "Yellow Rose Double Bed", "Red Stripe Double Bed", "Zebra Double Bed", "Yellow Stripe Double Bed", "Red Check Double Bed", "Yellow Dot Double Bed", "Yellow Rose Double Bed", "Red Rose Double Bed", "Red Dot Double Bed", "Blue Check Double Bed", "Blue Stripe Double Bed", "Blue Dot Single Bed", "Red Dot Single Bed", "Yellow Dot Single Bed", "Red Rose Single Bed", "Yellow Rose Single Bed", "Blue Rose Single Bed", "Red Stripe Single Bed", "Blue Stripe Single Bed", "Yellow Stripe Single Bed", "Yellow Check Single Bed", "Blue Check Single Bed", "Yellow Check Single Bed", "Zebra Single Bed", "Blue Rose Chair", "Red Rose Chair", "Yellow Rose Chair", "Yellow Stripe Chair", "Red Stripe Chair", "Blue Stripe Chair", "Blue Dot Chair", "Red Dot Chair", "Yellow Dot Chair", "Yellow Check Chair", "Red Check Chair", "Blue Check Chair", "Zebra Chair", "Yellow Rose Couch", "Red Rose Couch", "Blue Rose Couch", "Blue Stripe Couch", "Red Stripe Couch", "Yellow Stripe Couch", "Yellow Check Couch", "Red Check Couch", "Blue Check Couch", "Blue Dot Couch", "Red Dot Couch", "Yellow Dot Couch", "Zebra Couch", "Yellow Rose Sofa", "Red Rose Sofa", "Blue Rose Sofa", "Blue Stripe Sofa", "Red Stripe Sofa", "Yellow Stripe Sofa", "Yellow Check Sofa", "Red Check Sofa", "Blue Check Sofa", "Blue Dot Sofa", "Red Dot Sofa", "Yellow Dot Sofa", "Zebra Sofa",
		"Louis IV Dresser", "Air Conditioner", "Basketball Hoop", "Bath", "Barbeque", "Small Barbeque", "Dishwasher", "Drumset", "Fusball", "GrandFather Clock", "Guitar", "JukeBox", "Piano", "Grand Piano", "Pinball Machine", "Popcorn Machine", "Safe", "Shower", "Violin", "Wallclock", "Washer Dryer", "Waste Basket", "Water Cooler", "Vending Machine", "Yoga Ball", "Pachinko"/*Spare furniture items*/};
    /// <summary>
    /// Covers only the first 25 furniture items, 12 Gothic then 13 Modern; e.g. Modern Double Bed
    /// at index 18 gets .15.
    /// </summary>
    private float[] variousItemsScale = new float[] { .05f, .045f, .025f, .025f, .025f, .025f, .03f, .025f, .025f, .05f, .025f, .025f, //12  Gothic Items
        .025f, .025f, .1f, .05f, .02f, .07f, .15f, .025f, .05f, .03f, .02f, .05f, .05f};

    //Cost and rarity of misc items
    private string[] miscItemsName = new string[] {"Banker's Lamp", "Gondola Keepsake", "Trophy", "Pisa Tower", "Telescope", "Sword", "Sushi Plate", "Snow Globe", "Scale", "Rocket", "Pizza", "Piggy Bank", "Picnic basket", "Microscope", "Iron", "Hourglass", "Golf Bag", "Genie's Lamp", "Encyclopedia", "Eiffel Tower", "Miniature House", "Desk Flag", "Bucket", "Ship in a Bottle", "Birthday Cake", "Bath Mat", "Golden Gate", "Compass", "Candles", "Pyramid", "Rubix Cube", "Candy Machine", "BasketBall", "Box of Chocolates", "Coffee Grinder", "Coffee Machine", "Desk Lamp", "Espresso Machine", "Ice Maker", "Jewellery Box", "Juicer", "Laptop", "Letter Set", "Microwave", "Printer", "Retro Computer", "Retro Radio", "Router", "Sewing Machine", "Soccer Ball", "Tissue Box", "TV", "Ipad"};
    /// <summary>
    /// 71 titles; some repeat (Flowers, Lagoon), so two artworks with the same title are told apart
    /// only by index.
    /// </summary>
    private string[] artworksName = new string[] { "Dog", "Fat Cat", "Gazelle", "Giraffe", "Horse", "Lion", "Rhino", "Zebra", "Angel", "Bathing Woman", "Big Wave", "Busy Port", "Carousel", "Day at the Beach", "Flowers", "Fruit", "Jungle", "Lagoon", "Man with Big Nose", "Sunday by the lake", "Tall Tower", "The Elephant", "Thinking about you", "Tired Dancers", "Woman by Sea", "Woman in White", "Dark Haired Woman", "Woman in Red", "Man and Horse", "Blue Rose", "Clouds", "Storm Faces", "Flowers", "Sunset Foliage", "Lagoon", "Orange Sunset", "Sunrise", "Pacific Sunset", "Symmetry", "Banyon", "Island of Isola", "Seeds of Pacific", "Family Portrait", "Feet of the Forest", "First Child", "Girl at Sunset", "Going To College", "Man Without Mask", "Baby", "Bench", "Embrace", "Moon", "Wedding", "War", "Woods", "Cats Eyes", "Dots", "Grass", "Lines", "Pink Sky", "Rain", "Rectangles", "Flying Fish", "Flora", "Marina and Flora", "Three Fish", "Two Fish", "Arthur", "Generations", "Keyboardist", "Painter" };
    /// <summary>
    /// One cost per artwork in the order of artworksName, 71 entries; the eight animal pictures at
    /// indices 0–7 all cost 350, and the highest price, 9800, is Dark Haired Woman at index 26.
    /// </summary>
    private int[] artworksCost = new int[] { 350, 350, 350, 350, 350, 350, 350, 350, 4150, 4555, 3178, 5454, 2250, 1565, 2110, 975, 375, 980, 975, 4211, 5675, 3455, 7670, 6500, 2475, 6500, 9800, 8600, 100, 435, 544, 450, 250, 375, 980, 780, 980, 870, 500, 1200, 2195, 370, 1200, 375, 400, 560, 100, 760, 350, 450, 657, 350, 570, 1860, 780, 1200, 1150, 1450, 1260, 1245, 1350, 1670, 560, 100, 540, 800, 780, 1000, 1200, 320, 340 };
	/// <summary>
	/// Rarity by the same index: the animal pictures (0–7) are COMMON, and the run from Angel (8)
	/// to Man and Horse (28) is all RARE.
	/// </summary>
	private int[] artworksRarity = new int[] { COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, RARE, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON };
    /// <summary>
    /// 53 costs lined up with the 53 names in miscItemsName; e.g. index 41 is Laptop at 2975, the
    /// highest misc price.
    /// </summary>
    private int[] miscItemsCost = new int[] { 145, 125, 250, 333, 950, 1350, 45, 450, 130, 65, 58, 40, 85, 575, 95, 125, 1150, 440, 900, 75, 475, 95, 25, 1195, 45, 75, 45, 54, 65, 40, 25, 100, 65, 25, 95, 175, 375, 465, 560, 695, 125, 2975, 186, 765, 450, 50, 850, 125, 690, 95, 40, 1350, 650};
    /// <summary>
    /// Display scale by the same index: indices 0–30 (Banker's Lamp to Rubix Cube) share .3, and
    /// from Candy Machine (31) on each item has its own smaller value, down to .04 for TV (51).
    /// </summary>
    private float[] miscItemsScale = new float[]{ .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f,.3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .3f, .08f, .08f, .16f, .16f, .08f, .06f, .16f, .05f, .16f, .08f, .16f, .16f, .12f, .16f, .08f, .08f, .16f, .08f, .16f, .12f, .04f, .08f};
    /// <summary>
    /// Rarity per misc item, 53 entries in the same order, so Laptop (41) is RARE next to its 2975
    /// cost and .16 scale.
    /// </summary>
    private int[] miscItemsRarity = new int[]{ COMMON, RARE, RARE, UNCOMMON, RARE, RARE, UNCOMMON, RARE, COMMON, RARE, COMMON, RARE, COMMON, RARE, COMMON, UNCOMMON, UNCOMMON, RARE, COMMON, UNCOMMON, RARE, RARE, COMMON, RARE, RARE, COMMON, RARE, UNCOMMON, COMMON, COMMON, RARE, COMMON, COMMON, UNCOMMON, COMMON, UNCOMMON, UNCOMMON, RARE, RARE, RARE, COMMON, RARE, UNCOMMON, UNCOMMON, COMMON, COMMON, RARE, COMMON, UNCOMMON, COMMON, COMMON, RARE, UNCOMMON};

    //Cost and rarity of wallpaper styles
    private string[] wallpaperName = new string[] { "Wood Panel", "Rock Wall", "Flowers 1", "Flowers 2", "Flowers 3", "Stripes 1", "Stripes 2", "Computer Squares", "Polka Dots", "Plaid", "Snowflakes", "Clouds", "Mountain", "Stars", "Galaxy", "Words", "Baby Letters", "Toile de Joie", "Florence", "Animals", "Green", "Blue", "Acqua", "Yellow", "Pink", "Dark Blue", "Violet"};
    /// <summary>
    /// 27 costs in the order of wallpaperName; the last seven, the plain colours from Green to
    /// Violet, cost only 150 or 195.
    /// </summary>
    private int[] wallpaperCost = new int[] { 100, 695, 599, 599, 599, 195, 195, 750, 650, 1195, 2975, 2850, 3295, 850, 2895, 3295, 695, 550, 1295, 2995, 150, 150, 195, 150, 150, 195, 195};
    /// <summary>
    /// Rarity in the same order; the plain colours at the end are all COMMON, while the dearest
    /// patterns, Mountain and Words at 3295, are RARE.
    /// </summary>
    private int[] wallpaperRarity = new int[] { COMMON, UNCOMMON, UNCOMMON, UNCOMMON, UNCOMMON, COMMON, COMMON, UNCOMMON, UNCOMMON, RARE, RARE, RARE, RARE, UNCOMMON, RARE, RARE, UNCOMMON, UNCOMMON, RARE, RARE, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON};

    //Cost and rarity of flooring styles
    private string[] flooringName = new string[] { "Wood Floor", "Parquet", "Red Geo Flowers", "Blue Chess", "Green Chess", "Small Squares", "Beehive", "Linoleum", "Carpet", "Seventies", "Concrete", "Las Vegas", "Roses", "Arabic", "Pink Flowers", "Pink/White Flowers", "Patchwork", "Circles", "Pink Leopard", "Pink Giraffe", "Grey Stripes", "Blue Stripes", "Jigsaw", "Interior Lawn", "Padded Cells" };
    /// <summary>
    /// 25 costs in the order of flooringName, ranging from Linoleum at 100 to Interior Lawn and
    /// Padded Cells at 3500.
    /// </summary>
    private int[] flooringCost = new int[] { 150, 500, 600, 210, 210, 225, 1100, 100, 120, 1150, 1200, 2250, 1200, 2250, 275, 300, 750, 650, 3200, 3250, 275, 275, 2750, 3500, 3500 };
    /// <summary>
    /// Read by the same index as flooringName and flooringCost; e.g. Beehive (6) is RARE at 1100.
    /// </summary>
    private int[] flooringRarity = new int[] { COMMON, UNCOMMON, UNCOMMON, COMMON, COMMON, COMMON, RARE, COMMON, COMMON, RARE, RARE, RARE, RARE, RARE, COMMON, COMMON, UNCOMMON, UNCOMMON, RARE, RARE, COMMON, COMMON, RARE, RARE, RARE, COMMON, COMMON, COMMON };

    //Cost and rarity of footwear styles
    private string[] maleFootwearItemsName = new string[] { "Flip Flops", "Flip Flops", "Flip Flops", "Sneakers", "Sneakers", "Sneakers", "Sneakers", "Shoes" };
    /// <summary>
    /// Eight costs of 100, one per name in maleFootwearItemsName; repeated names such as the three
    /// Flip Flops are separate items told apart only by index.
    /// </summary>
    private int[] maleFootwearItemsCost = new int[] {100,100,100,100,100,100,100,100 };
    /// <summary>
    /// Every male footwear item is COMMON, so rarity does not separate items within this set.
    /// </summary>
    private int[] maleFootwearItemsRarity = new int[] { COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON };

    /// <summary>
    /// Ten names: the eight of the male list in the same order, plus two Ballet Shoes at indices 8
    /// and 9.
    /// </summary>
    private string[] femaleFootwearItemsName = new string[] { "Flip Flops", "Flip Flops", "Flip Flops", "Sneakers", "Sneakers", "Sneakers", "Sneakers", "Shoes", "Ballet Shoes", "Ballet Shoes" };
    /// <summary>
    /// Ten costs of 100 and, below, ten COMMON rarities, one per female footwear name.
    /// </summary>
    private int[] femaleFootwearItemsCost = new int[] { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
    private int[] femaleFootwearItemsRarity = new int[] { COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON };

    //Cost and rarity of male glasses styles
    private string[] maleGlassesItemsName = new string[] { "Glasses", "Glasses", "Glasses", "Glasses", "Glasses", "Glasses", "Glasses", "Glasses", "Glasses", "Sunglasses" };
    /// <summary>
    /// Ten costs of 100, matching the nine Glasses and the one Sunglasses name above by index.
    /// </summary>
    private int[] maleGlassesItemsCost = new int[] { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
    /// <summary>
    /// All COMMON, with the same length of ten as the name and cost arrays.
    /// </summary>
    private int[] maleGlassesItemsRarity = new int[] { COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON, COMMON };

    //Cost and rarity of male clothing styles
    private int[] maleClothingItemsCost = new int[]{ 329,329,110,139,319,129,119,119,119,339,339,339,349,119,119,319,319,849,865,129,129,129,329,829,999,129,799,
	    799,325,825,325,325,125,125,119,119,819,825,110,110,110,799,849,349,349,339,339,339,319,329,325,879,799,
	    995,399,110,319,319,319,849,865,899,110,995,315,110,899,110,319,329,849,//male shirts
	    110,799,319,799,799,125,125,125,799,//male bottom 1
	    110,110,110,105,105,129,129,125,299,125,299,299,//male bottom 2
	    799,799,319,129,349,349,849,299,299,349,849,849,139,139,295,139,825,139,139,295,139,825,879,139,139,139,139,829,829,325,325,139,1025,1029,1299,399,399,//male bottom 4
	    1049,1029,399,899,849,129,129,129,129,//male bottom 5
	    1000,129,129,129,//male bottom 6
	    229,229,229,229,//male bottom 7
	    449,//male bottom Christmas
	    195,195,195,349,349,349,349,349,349,799};//male bottom 8

    /// <summary>
    /// Rarity for male clothing, read by the same index as maleClothingItemsCost, whose trailing
    /// comments mark where the shirt and bottom groups end; e.g. index 0 costs 329 and is UNCOMMON,
    /// index 2 costs 110 and is COMMON, and index 17 costs 849 and is RARE.
    /// </summary>
    private int[] maleClothingItemsRarity = new int[]{ UNCOMMON,UNCOMMON,COMMON,COMMON,UNCOMMON,COMMON,COMMON,COMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,COMMON,COMMON,UNCOMMON,UNCOMMON,RARE,RARE,COMMON,COMMON,COMMON,UNCOMMON,RARE,RARE,COMMON,RARE,
	    RARE,UNCOMMON,RARE,UNCOMMON,UNCOMMON,COMMON,COMMON,COMMON,COMMON,RARE,RARE,COMMON,COMMON,COMMON,RARE,RARE,
	    UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,RARE,UNCOMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,RARE,COMMON,RARE,UNCOMMON,COMMON,RARE,COMMON,UNCOMMON,UNCOMMON,RARE,COMMON,RARE,UNCOMMON,RARE,RARE,//male shirts
	    COMMON,COMMON,COMMON,RARE,COMMON,COMMON,COMMON,COMMON,COMMON,
	    COMMON,COMMON,COMMON,UNCOMMON,COMMON,UNCOMMON,UNCOMMON,RARE,RARE,UNCOMMON,COMMON,UNCOMMON,UNCOMMON,RARE,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,COMMON,COMMON,UNCOMMON,COMMON,RARE,COMMON,COMMON,UNCOMMON,COMMON,RARE,RARE,COMMON,COMMON,COMMON,COMMON,RARE,RARE,UNCOMMON,UNCOMMON,
	    COMMON,RARE,RARE,RARE,UNCOMMON,UNCOMMON,RARE,RARE,UNCOMMON,RARE,RARE,
	    COMMON,COMMON,COMMON,COMMON,RARE,
	    COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,
	    UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE};//male bottom 8

    //Cost and rarity of female clothing styles
    private int[] femaleClothingItemsCost = new int[]{ 119,119,839,315,315,869,119,119,149,149,849,869,
	    119,119,119,325,329,925,//female shirts
	    119,799,799,849,825,315,149,119,119,119,119,119,
	    119,119,119,119,119,119,1019,1125,999,1025,1099,325,339,325,829,915,120,125,125,865,899,175,825,835,129,128,325,325,335,875,799,925,345,120,325,320,320,799,829,879,135,925,325,
	    130,925,125,329,335,845,135,339,329,259,259,129,299,129,825,130,125,135,325,120,//female shirts
	    110,110,110,110,110,328,110,1025,1045,925,1045,999,929,310,349,325,129,329,129,129,129,129,345,349,349,1019,329,899,329,1199,310,1099,1099,1150,//female bottom 1
	    109,109,109,305,109,109,309,319,309,309,349,899,109,329,109,349,899,825,129,129,349,349,849,849,329,329,899,325,349,799,349,129,129,129,//female bottom 2
	    1099,1199,349,1099,899,349,349,799,349,129,349,399,399,899,899,129,349,129,129,349,1019,1025,329,329,1199,339,349,899,129,129,129,229,229,229,229,449,339,339,//female bottom 3
	    195,195,195,345,345,345,345,345,345,799};//female bottom 8

    /// <summary>
    /// Rarity for female clothing, read by the same index as femaleClothingItemsCost; e.g. index 0
    /// costs 119 and is COMMON, index 2 costs 839 and is RARE, and index 3 costs 315 and is
    /// UNCOMMON.
    /// </summary>
    private int[] femaleClothingItemsRarity = new int[]{ COMMON,COMMON,RARE,UNCOMMON,UNCOMMON,RARE,COMMON,COMMON,RARE,RARE,RARE,RARE,COMMON,COMMON,COMMON,UNCOMMON,UNCOMMON,RARE,
	    COMMON,RARE,RARE,RARE,RARE,UNCOMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,//female shirts
	    RARE,RARE,RARE,RARE,RARE,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,COMMON,COMMON,COMMON,
	    RARE,RARE,COMMON,RARE,RARE,COMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,RARE,RARE,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,RARE,COMMON,RARE,UNCOMMON,
	    COMMON,RARE,COMMON,UNCOMMON,UNCOMMON,RARE,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,COMMON,UNCOMMON,COMMON,RARE,COMMON,COMMON,COMMON,UNCOMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,UNCOMMON,COMMON,RARE,RARE,RARE,RARE,RARE,RARE,
	    UNCOMMON,UNCOMMON,UNCOMMON,COMMON,UNCOMMON,COMMON,COMMON,COMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,UNCOMMON,RARE,UNCOMMON,RARE,UNCOMMON,RARE,RARE,RARE,COMMON,COMMON,COMMON,UNCOMMON,COMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,//female shirts
	    COMMON,UNCOMMON,COMMON,UNCOMMON,RARE,RARE,COMMON,COMMON,UNCOMMON,UNCOMMON,RARE,RARE,UNCOMMON,UNCOMMON,RARE,UNCOMMON,UNCOMMON,RARE,UNCOMMON,COMMON,COMMON,COMMON,RARE,RARE,UNCOMMON,RARE,RARE,UNCOMMON,UNCOMMON,RARE,UNCOMMON,COMMON,UNCOMMON,UNCOMMON,UNCOMMON,RARE,RARE,COMMON,UNCOMMON,COMMON,COMMON,UNCOMMON,RARE,RARE,UNCOMMON,UNCOMMON,RARE,UNCOMMON,UNCOMMON,RARE,
	    COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,
	    COMMON,COMMON,COMMON,COMMON,COMMON,COMMON,COMMON};//female bottom 8
    #endregion

    #region Item Name Arrays

    //List of features
    private float[] featureScales = new float[]{ 3f, .1f, .1f, .08f, .03f, .04f, .1f, .03f, .03f, .08f, .06f, .06f, .1f, .06f, .1f, .06f, .06f, .06f, .06f, .06f, .06f, .06f, .02f, .02f, .02f, 3f, 3f, .1f, .06f, .06f, .02f, .08f, .08f,  .05f, .05f, .05f, .05f, .05f, .05f, .05f, .05f, .03f, .03f};
    /// <summary>
    /// Vertical offset per feature in the same 43-entry order as featureScales; most are -.4, and
    /// the 3 Tier Fountain at index 0 sits at -.35 with scale 3.
    /// </summary>
    private float[] featureYPos = new float[] { -.35f, -.4f, -.4f, -.4f, -.45f, -.42f, -.4f, -.4f, -.4f, -.46f, -.43f, -.43f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.4f, -.35f, -.35f, -.4f, -.4f, -.4f, -.4f, -.42f, -.42f, -.42f, -.42f, -.42f, -.42f, -.42f, -.42f, -.42f, -.42f, -.32f, -.35f};
    /// <summary>
    /// Each name carries its own article (a, an, some); duplicates such as the four Fat Buddha
    /// Statue entries (33–36) and the four Large Vase entries (37–40) differ only by index.
    /// </summary>
    private string[] featureNameRequest = new string[] { "a 3 Tier Fountain", "a Large Flower Pot", "a Bin", "some Binoculars", "a Bird House", "a Clock Post", "a Red Fire Hydrant", "a Metal Chair", "a Metal Table", "a Scarecrow", "a Butterfly Sign", "a Well", "a Flower Wheelbarrow", "a Wooden Arch", "a Wooden Bin", "a Horse Statue", "an Owl Statue", "a Cube Statue", "a Disc Statue", "a Fat Baby Statue", "a Triangle Statue", "a Wolf Statue", "a Huge Coit Landmark", "a Huge Pyramid Landmark", "a Huge Tower Landmark", "a 2 Tier Fountain", "a 1 Tier Fountain", "a Yellow Fire Hydrant", "a Spider Sign", "a Water Sign", "a Metal Bench", "a Round Streetlamp", "a Square Streetlamp", "a Fat Buddha Statue", "a Fat Buddha Statue", "a Fat Buddha Statue", "a Fat Buddha Statue", "a Large Vase", "a Large Vase", "a Large Vase", "a Large Vase", "a Spikey Statue", "a Spikey Fountain" };
    /// <summary>
    /// Price per feature by the same index; e.g. the 3 Tier Fountain (0) costs 2400 and the Spikey
    /// Fountain (42) costs 2500, the highest.
    /// </summary>
    private int[] featureCost = new int[] { 2400, 250, 650, 1120, 750, 1450, 450, 600, 1150, 850, 350, 1400, 645, 1700, 350, 1400, 1150, 600, 400, 1200, 500, 1400, 950, 950, 750, 1600, 600, 450, 350, 350, 550, 1000, 1000, 1200, 1200, 1200, 1200, 600, 600, 600, 600, 1500, 2500};

    /// <summary>
    /// 32 slots created without an initializer, so every entry is null until assigned.
    /// </summary>
    private string[] houseDesignName = new string[32];
    /// <summary>
    /// 14 upgrade prices; index 0 costs 0, and indices 11, 12 and 13 all cost 25000.
    /// </summary>
    private int[] houseUpgradeCost = new int[] { 0, 500, 1000, 2000, 3000, 5000, 8000, 15000, 18000, 20000, 22000, 25000, 25000, 25000 };
    /// <summary>
    /// 18 entries repeating 100, 300, 1000, so the price depends only on index mod 3: index 4 gives
    /// 4 mod 3 = 1 and costs 300.
    /// </summary>
    private int[] toolCost = new int[] { 100, 300, 1000, 100, 300, 1000, 100, 300, 1000, 100, 300, 1000, 100, 300, 1000, 100, 300, 1000 };

    //Other variables used for features, clothing shop
    private Vector3[] featureGridOffset = new Vector3[]{ new Vector3(1,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0),
	    new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0),
	    new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0),
	    new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0) };

    #endregion

    #region Item Category Arrays

    //--------------------Feature Categories--------------------
    private int[] category_statues = new int[] { 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 33, 34, 35, 36, 41 };
    /// <summary>
    /// Values in these five lists are indices into the feature arrays; together they cover every
    /// index 0–42 exactly once (15 statues, 4 water features, 7 seating, 3 lighting and clocks, 14
    /// misc), so each feature lands in one category. Water features are the three tiered fountains
    /// (0, 25, 26) and the Spikey Fountain (42).
    /// </summary>
    private int[] category_waterFeatures = new int[] { 0, 25, 26, 42 };
    /// <summary>
    /// Holds the Metal Chair, Metal Table and Metal Bench (7, 8, 30) and the four Large Vase
    /// entries (37–40).
    /// </summary>
    private int[] category_seating = new int[] { 7, 8, 30, 37, 38, 39, 40 };
    /// <summary>
    /// The Clock Post (5) and the Round and Square Streetlamps (31, 32).
    /// </summary>
    private int[] category_lightingClocks = new int[] { 5, 31, 32 };
    /// <summary>
    /// The remaining features, including both fire hydrants (6, 27) and the Butterfly, Spider and
    /// Water signs (10, 28, 29).
    /// </summary>
    private int[] category_misc = new int[] {1, 2, 3, 4,6,9,10,11,12,13,14,27,28,29};

    #endregion
    //--------------------------Draw UI Overlay----------------------------------

    //UI overlay items
    private float uiWidth = 665.6f;
    /// <summary>
    /// Together with uiWidth just above, the overlay box measures 665.6 by 527.15.
    /// </summary>
    private float uiHeight = 527.14999f;
    /// <summary>
    /// The title box measures 250.9 by 54.6.
    /// </summary>
    private float uiTitleWidth = 250.9f;
    private float uiTitleHeight = 54.6f;
    /// <summary>
    /// Category boxes begin at x 78 and y 390.
    /// </summary>
    private float uiCategoryXStart = 78.0f;
    private float uiCategoryYStart = 390;
    /// <summary>
    /// Category boxes are square, 83.2 on each side.
    /// </summary>
    private float uiCategoryWidth = 83.2f;
    private float uiCategoryHeight = 83.2f;
    /// <summary>
    /// The spacing of 104 is 20.8 more than the 83.2 box width.
    /// </summary>
    private float uiCategoryXSpace = 104.0f;  //Space between items
    private float fontSizeAdjust = 1; //Text inside of each box can scale to make better use of space

    /// <summary>
    /// Seven 16-slot item lists, the same length as uiBoxID, so each holds at most 16 entries;
    /// unfilled slots stay 0.
    /// </summary>
    private int[] miscItemsList = new int[16];
    private int[] furnItemsList = new int[16];
    private int[] travellerItemsList = new int[16];
    private int[] wallpaperItemsList = new int[16];
    private int[] artworkItemsList = new int[16];
    private int[] flooringItemsList = new int[16];
    private int[] clothingItemsList = new int[16];
    /// <summary>
    /// Both start as empty strings rather than null.
    /// </summary>
    private string bankCat0Text = string.Empty;
    private string bankCat1Text = string.Empty;

    //--------------Item UI overlay arrays--------------

    //Number of stores and features
	private int[] categorytots = new int[5];
    /// <summary>
    /// Grids indexed [category, slot], with first dimension 5 like categorytots and second
    /// dimension MAXITEMS; the ID, Type and Col grids and the GameObject grid share this shape, so
    /// one (category, slot) pair addresses all four.
    /// </summary>
    private int[,] categoryItemID = new int[5, MAXITEMS];
    private int[,] categoryItemType = new int[5, MAXITEMS];
    private int[,] categoryItemCol = new int[5, MAXITEMS];
    /// <summary>
    /// GameObject references start null until assigned.
    /// </summary>
    private GameObject[,] categoryItems = new GameObject[5, MAXITEMS];

    //Space for 4 or 5 items, can layout walls, shelf, or floor display
    private Vector3[] storeFloorDisplayPositions = new Vector3[]{new Vector3(188,0,218), new Vector3(177,0,218), new Vector3(177,0,223), new Vector3(188,0,223), new Vector3(182.5f,0,218), new Vector3(182.5f,0,223) };
    /// <summary>
    /// Same six x/z slots as storeFloorDisplayPositions on the line above, each moved 5 down in z,
    /// e.g. (188,0,218) becomes (188,0,213); both use x 177, 182.5 (midway) and 188 in two rows.
    /// </summary>
    private Vector3[] tentFloorDisplayPositions = new Vector3[] { new Vector3(188, 0, 213), new Vector3(177, 0, 213), new Vector3(177, 0, 218), new Vector3(188, 0, 218), new Vector3(182.5f, 0, 213), new Vector3(182.5f, 0, 218) };
    /// <summary>
    /// Six slots alternating between x 174 and x 190.5, at z 214, 219 and 224.
    /// </summary>
    private Vector3[] storeFloorEdgeDisplayPositions = new Vector3[]{new Vector3(174,0,214), new Vector3(190.5f,0,224), new Vector3(174,0,219), new Vector3(190.5f,0,214), new Vector3(174,0,224), new Vector3(190.5f,0,219) };
    /// <summary>
    /// Nine slots along z 214, with x from 175 to 191 in steps of 2, listed out of order starting
    /// at 185.
    /// </summary>
    private Vector3[] storeBackWallDisplayPositions = new Vector3[] { new Vector3(185, 0, 214), new Vector3(177, 0, 214), new Vector3(187, 0, 214), new Vector3(179, 0, 214), new Vector3(183, 0, 214), new Vector3(181, 0, 214), new Vector3(189, 0, 214), new Vector3(191, 0, 214), new Vector3(175, 0, 214) };
    /// <summary>
    /// Eight slots at height 5, on x 173 or 192, with z from 210 to 222 in steps of 4.
    /// </summary>
    private Vector3[] storeShelfDisplayPositions = new Vector3[]{new Vector3(173,5,210), new Vector3(173,5,214), new Vector3(173,5,218), new Vector3(192,5,210),
	new Vector3(192,5,214), new Vector3(192,5,218), new Vector3(192,5,222), new Vector3(173,5,222)};
    /// <summary>
    /// Eight raised slots packed at z 223 and 224, at x 172, 173, 192 and 193.
    /// </summary>
    private Vector3[] storeShelfDisplayBackPositions = new Vector3[]{new Vector3(172,5,224), new Vector3(173,5,224), new Vector3(192,5,224),
	new Vector3(193,5,224), new Vector3(172,5,223), new Vector3(173,5,223), new Vector3(192,5,223), new Vector3(193,5,223) };

    /// <summary>
    /// 64 slots, the same capacity as featureOriginalScales; entries start null.
    /// </summary>
    private GameObject[] storeCopies = new GameObject[64];
    /// <summary>
    /// Public four-int array, so Unity serializes it and shows it in the Inspector.
    /// </summary>
    public int[] interiorRoomLayout = new int[4];
    private int[] rcf = new int[3];
}
