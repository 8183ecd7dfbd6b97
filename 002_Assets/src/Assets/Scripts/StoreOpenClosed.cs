/*
 * Keeps a store sign's texture (index 0 closed, 1 open) and optional open-state objects matched to
 * pbs.isStoreOpen(), switching only when that state changes; a boarded-up boutique is always shut.
 */
using UnityEngine;

public class StoreOpenClosed : MonoBehaviour
{
	public GameObject sign;
	public PlayerBehaviourScript pbs;
	public GameObject openObjects;
	public bool isBoutique=false;
	public Texture[] openClosedTextures;
	/// <summary>
	/// The last applied state starts as false, so the open texture is set on the first ready frame
	/// the store is open.
	/// </summary>
	bool open=false;
	
	
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (!pbs.ready)
		{
			return;
		}
		
		// This check runs before the state test, so a boarded-up boutique hides its objects every
		// frame but leaves the sign texture untouched.
		if (isBoutique&&pbs.boutiqueBoardedUp)
		{
			open=false;
			openObjects.SetActive(false);
			return;
		}
		
		if (open)
		{
			if (!pbs.isStoreOpen())
			{
				sign.GetComponent<MeshRenderer>().material.SetTexture("_MainTex",openClosedTextures[0]);
				open=false;
				if (openObjects!=null)
				{
					openObjects.SetActive(false);
				}
			}
		}
		else
		{
			if (pbs.isStoreOpen())
			{
				sign.GetComponent<MeshRenderer>().material.SetTexture("_MainTex",openClosedTextures[1]);
				open=true;
				if (openObjects!=null)
				{
					openObjects.SetActive(true);
				}
			}
		}
	}
}
