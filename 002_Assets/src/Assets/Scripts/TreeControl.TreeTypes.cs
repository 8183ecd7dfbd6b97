using UnityEngine;

public partial class TreeControl : MonoBehaviour {
	// tree types as saved and planted (seeds 25..28 give 0..3, fruit seeds 30..32 give 3..5); 3 and up bear fruit
	public static int TREE1TOWN = 0;
	/// <summary>
	/// These values are saved, so renumbering them changes trees already planted.
	/// </summary>
	public static int TREE2TOWN = 1;
	public static int TREE3TOWN = 2;
	public static int TREEAPPLETOWN = 3;
}
