/*
 * Dresses a store mannequin with one catalogue entry chosen by index. initClothes treats type as
 * an index into the top, bottom, suit, footwear and glasses combo tables from CharacterGeneration
 * laid end to end, subtracting each table's length in turn. Each combo's bytes give a mesh slot
 * and a texture index, which is resolved through townFeatureUI. Top and bottom meshes left
 * inactive are then destroyed. initFootwear and initGlasses show one entry from their own table,
 * first taking cg from the player's controller.
 */
#define UNITY 
using UnityEngine; 

public class StoreDummyControl : MonoBehaviour 
{

  public  PlayerBehaviourScript pbs;
  public CharacterGeneration cg;

  public GameObject[] femaleClothingTopMeshes;

  
  public GameObject[] femaleClothingBottomMeshes;
  
  public GameObject[] femaleFootwear;

  
  public GameObject[] femaleGlasses;
  
    /// <summary>
    /// A white tint leaves the texture colours unchanged.
    /// </summary>
    private Color clothingColor = new Color(1f,1f,1f);
     
    // Use this for initialization
    void Start () {
    
     }
    
    // Update is called once per frame
    void Update () {
    }
    
    /// <summary>
    /// Entries are 3 bytes for tops, bottoms, footwear and glasses and 5 for suits; byte 0 is the
    /// mesh slot and byte 1 the texture. With 10 tops and 8 bottoms, type 12 becomes bottom entry 2
    /// at byte offset 6.
    /// </summary>
    public void initClothes(int type) {
    
    
    int cnt = 0,tc = 0;
    byte[] nbytes = new byte[8]; 
    // Everything is hidden first so that only the chosen pieces end up active.
    for(cnt = 0; cnt < femaleClothingTopMeshes.Length; cnt++){
      femaleClothingTopMeshes[cnt].SetActive(false);
    }
    for(cnt = 0; cnt < femaleClothingBottomMeshes.Length; cnt++){
      femaleClothingBottomMeshes[cnt].SetActive(false);
    }
    if (type<cg.getFemaleTopCombosLength()) {
    tc = (type*3);
    nbytes = cg.getFemaleTopCombos(tc);
      femaleClothingTopMeshes[nbytes[0]].SetActive(true);  
      femaleClothingTopMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      femaleClothingTopMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
    }else {
    type-=cg.getFemaleTopCombosLength();
    tc = (type*3);
    nbytes = cg.getFemaleBottomCombos(tc);
     if (type<cg.getFemaleBottomCombosLength()) {
         femaleClothingBottomMeshes[nbytes[0]].SetActive(true);
      femaleClothingBottomMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      femaleClothingBottomMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
    } else {
    
    type-=cg.getFemaleBottomCombosLength();
    if (type<cg.getFemaleSuitCombosLength()) {
    tc = (type*5);
    nbytes = cg.getFemaleSuitCombos(tc);
    femaleClothingTopMeshes[nbytes[0]].SetActive(true); 
      femaleClothingTopMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      femaleClothingTopMeshes[nbytes[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
      // In a suit, byte 2 is the bottom slot and byte 3 its texture; 255 in byte 2 means the suit
      // has no bottom piece.
      if (nbytes[2]!=255) {
      femaleClothingBottomMeshes[nbytes[2]].SetActive(true); 
      femaleClothingBottomMeshes[nbytes[2]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[3])); 
      femaleClothingBottomMeshes[nbytes[2]].GetComponent<Renderer>().materials[0].color = clothingColor;
      }
    }else {
    type-=cg.getFemaleSuitCombosLength();
    if (type<cg.getFemaleFootwearCombosLength()) {
    tc = (type*3);
    nbytes = cg.getFemaleFootwearCombos(tc);
        femaleFootwear[nbytes[0]].SetActive(true);
      femaleFootwear[nbytes[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      femaleFootwear[nbytes[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
    }else { 
     type-=cg.getFemaleFootwearCombosLength();
     tc = (type*3);
    nbytes = cg.getFemaleGlassesCombos(tc);
      femaleGlasses[nbytes[0]].SetActive(true);
      // apply to all child objects
      
      MeshRenderer[] components = femaleGlasses[nbytes[0]].GetComponentsInChildren<MeshRenderer>();
      for (cnt=0; cnt<components.Length; cnt++)
      {
      components[cnt].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      components[cnt].materials[0].color = clothingColor;
      }
    }
    
    }
    
    }
    }
    
    
    // Only tops and bottoms are destroyed; footwear and glasses stay in place, hidden.
    for(cnt = 0; cnt < femaleClothingTopMeshes.Length; cnt++){
      if (!femaleClothingTopMeshes[cnt].activeSelf) Destroy(femaleClothingTopMeshes[cnt]);
    }
    for(cnt = 0; cnt < femaleClothingBottomMeshes.Length; cnt++){
      if (!femaleClothingBottomMeshes[cnt].activeSelf) Destroy(femaleClothingBottomMeshes[cnt]);
    }
      
  }     
    
    
    public void initFootwear(int type) {
    // similar to above but simoly for 1 slot, since we just want to see footwear flesh/length
    int cnt = 0,tc = 0;
    byte[] nbytes = new byte[8]; 
     // cg is taken from the player's controller rather than the assigned field.
     cg=pbs.playerOPC.cg;
   for(cnt = 0; cnt < femaleFootwear.Length; cnt++){
      femaleFootwear[cnt].SetActive(false);
    }
   // Converts the entry number to a byte offset at 3 bytes per footwear entry.
   type*=3;
      nbytes = cg.getFemaleFootwearCombos(type);
        femaleFootwear[nbytes[0]].SetActive(true);
      femaleFootwear[nbytes[0]].GetComponent<Renderer>().materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
          femaleFootwear[nbytes[0]].GetComponent<Renderer>().materials[0].color = clothingColor;
    }
     public void initGlasses(int type) {
    int cnt = 0,tc = 0;
    byte[] nbytes = new byte[8]; 
    cg=pbs.playerOPC.cg;
    for(cnt = 0; cnt < femaleGlasses.Length; cnt++){
      femaleGlasses[cnt].SetActive(false);
    }
   // Converts the entry number to a byte offset at 3 bytes per glasses entry.
   type*=3;
      nbytes = cg.getFemaleGlassesCombos(type);
      femaleGlasses[nbytes[0]].SetActive(true);
      // apply to all child objects
      
      MeshRenderer[] components = femaleGlasses[nbytes[0]].GetComponentsInChildren<MeshRenderer>();
      for (cnt=0; cnt<components.Length; cnt++)
      {
      components[cnt].materials[0].SetTexture("_MainTex", pbs.townFeatureUI.getFemaleTexture(nbytes[1]));
      components[cnt].materials[0].color = clothingColor;
      }
    }
}
