/*
 * Dresses a male dummy from one index that runs through cg's combo lists in turn: tops, bottoms,
 * suits, footwear, then glasses. Each combo supplies a mesh index and a texture index, which
 * pbs.townFeatureUI.getMaleTexture turns into the texture applied with a white tint. initClothes
 * then destroys every top and bottom mesh left inactive. initFootwear and initGlasses refresh cg
 * from pbs.playerOPC.cg and only switch meshes on and off.
 */
using UnityEngine;

public class MaleDummyControl : MonoBehaviour 
{
	public PlayerBehaviourScript pbs;
	public CharacterGeneration cg;
	
	public GameObject[] maleClothingTopMeshes;
	public GameObject[] maleClothingBottomMeshes;
	public GameObject[] maleFootwear;
	public GameObject[] maleGlasses;
	
	Color clothingColor = new Color(1,1,1);
	
	void Start () 
	{

	}
	
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Ranges are tested in order by subtracting each list's length: with 10 top combos, type 12
	/// becomes bottom combo 2. Combos are read at type*3, or at type*5 for suits.
	/// </summary>
	public void initClothes(int type)
	{
		// Only tops and bottoms are hidden first; footwear and glasses keep their current state
		// here.
		for(int i = 0; i < maleClothingTopMeshes.Length; i++)
		{
			maleClothingTopMeshes[i].SetActive(false);
		}
		
		for(int i = 0; i < maleClothingBottomMeshes.Length; i++)
		{
			maleClothingBottomMeshes[i].SetActive(false);
		}
		
		byte[] getValues = new byte[8];
		if(type < cg.getMaleTopCombosLength())
		{
			int howToGetCombo = type * 3;
			getValues = cg.getMaleTopCombos(howToGetCombo);
			maleClothingTopMeshes[getValues[0]].SetActive(true);
			maleClothingTopMeshes[getValues[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
			maleClothingTopMeshes[getValues[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
		}
		else
		{
			type -= cg.getMaleTopCombosLength();
			
			int howToGetCombo = type * 3;
			getValues = cg.getMaleBottomCombos(howToGetCombo);
			
			if(type < cg.getMaleBottomCombosLength())
			{
				maleClothingBottomMeshes[getValues[0]].SetActive(true);
				maleClothingBottomMeshes[getValues[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
				maleClothingBottomMeshes[getValues[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
			}
			else
			{
				type -= cg.getMaleBottomCombosLength();
				
				if(type < cg.getMaleSuitCombosLength())
				{
					// Suit combos hold a top in bytes 0–1 and a bottom in bytes 2–3; 255 in a mesh
					// byte leaves that part off.
					howToGetCombo = type * 5;
					getValues = cg.getMaleSuitCombos(howToGetCombo);
					
					if(getValues[0] != 255)
					{
						maleClothingTopMeshes[getValues[0]].SetActive(true);
						maleClothingTopMeshes[getValues[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
						maleClothingTopMeshes[getValues[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
					}
					
					if(getValues[2] != 255)
					{
						maleClothingBottomMeshes[getValues[2]].SetActive(true);
						maleClothingBottomMeshes[getValues[2]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[3]));
						maleClothingBottomMeshes[getValues[2]].GetComponent<Renderer>().materials[0].color = clothingColor;
					}
				}
				else
				{
					type -= cg.getMaleSuitCombosLength();
					
					if(type < cg.getMaleFootwearCombosLength())
					{
						howToGetCombo = type * 3;
						getValues = cg.getMaleFootwearCombos(howToGetCombo);
						
						maleFootwear[getValues[0]].SetActive(true);
						maleFootwear[getValues[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
						maleFootwear[getValues[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
					}
					else
					{
						// Any index past the footwear range is treated as glasses.
						type -= cg.getMaleFootwearCombosLength();
						
						howToGetCombo = type * 3;
						getValues = cg.getMaleGlassesCombos(howToGetCombo);
						
						maleGlasses[getValues[0]].SetActive(true);
						// Glasses may have several child renderers, and each one is retextured.
						MeshRenderer[] glassMeshes = maleGlasses[getValues[0]].GetComponentsInChildren<MeshRenderer>();
						
						for(int i = 0; i < glassMeshes.Length; i++)
						{
							glassMeshes[i].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
							glassMeshes[i].materials[0].color = clothingColor;
						}
					}
				}
			}
		}
		
		// Every top and bottom mesh left inactive is destroyed, so only the chosen garment remains
		// on the dummy.
		for(int i = 0; i < maleClothingTopMeshes.Length; i++)
		{
			if(!maleClothingTopMeshes[i].activeSelf)
			{
				Destroy(maleClothingTopMeshes[i]);
			}
		}
		
		for(int i = 0; i < maleClothingBottomMeshes.Length; i++)
		{
			if(!maleClothingBottomMeshes[i].activeSelf)
			{
				Destroy(maleClothingBottomMeshes[i]);
			}
		}
	}
	
	/// <summary>
	/// Shows only the footwear combo read at type*3, hiding the others without destroying them.
	/// </summary>
	public void initFootwear(int type)
	{
		cg = pbs.playerOPC.cg;
		
		for(int i = 0; i < maleFootwear.Length; i++)
		{
			maleFootwear[i].SetActive(false);
		}
		
		byte[] getValues = new byte[8];
		
		int howToGetCombo = type * 3;
		getValues = cg.getMaleFootwearCombos(howToGetCombo);
		
		maleFootwear[getValues[0]].SetActive(true);
		maleFootwear[getValues[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
		maleFootwear[getValues[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
	}
	
	/// <summary>
	/// Does the same for glasses, retexturing every child renderer of the chosen frame.
	/// </summary>
	public void initGlasses(int type)
	{
		cg = pbs.playerOPC.cg;
		
		for(int i = 0; i < maleGlasses.Length; i++)
		{
			maleGlasses[i].SetActive(false);
		}
		
		byte[] getValues = new byte[8];
		
		int howToGetCombo = type * 3;
		getValues = cg.getMaleGlassesCombos(howToGetCombo);
		
		maleGlasses[getValues[0]].SetActive(true);
		MeshRenderer[] glassMeshes = maleGlasses[getValues[0]].GetComponentsInChildren<MeshRenderer>();
		
		for(int i = 0; i < glassMeshes.Length; i++)
		{
			glassMeshes[i].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getMaleTexture(getValues[1]));
			glassMeshes[i].materials[0].color = clothingColor;
		}
	}
}
