/*
 * Scales and raises one grass object according to how long ago it was planted, counted in whole
 * UTC seconds, until it reaches full size after grassGrowTime. Update does its work only once
 * until done is cleared again, which setGrassCut does when fully grown grass is cut, moving the
 * planting time back to half growth.
 */
using UnityEngine;
using System;

public class GrassGrowing : MonoBehaviour
{

    public float growthScale = 1.0f;

    public int plantType;
    public long plantedTime;
    long systemTime;
    public bool growthComplete;
    public int grassState;
    float rotation;

    float pi180;

    public PlayerBehaviourScript pbs;


    private float growthScaleRandom = 1.0f;

    private Renderer[] subGrasses;
    public bool done = false;

    /// <summary>
    /// 16 hours in seconds (57600), the same unit as plantedTime and systemTime.
    /// </summary>
    public static long grassGrowTime = 60*60*16;

    public long grassCutDelay = 0;

    // Use this for initialization
    void Start()
    {
        

    }


    // Update is called once per frame
    void Update()
    {
        if (done)
            return;

        done = true;

        if (!growthComplete && plantedTime >= 0)
        {
            systemTime = DateTime.UtcNow.Ticks / 10000000;
            // Grows linearly from 0.1 at planting to 1.0 after grassGrowTime; for example, 28800 s
            // elapsed gives 0.1 + 0.5 * 0.9 = 0.55.
            growthScale = 0.1f + (float)(systemTime - plantedTime) / (float)grassGrowTime * 0.9f;
            if (growthScale >= 1.0f)
            {
                growthScale = 1.0f;
                growthComplete = true;
                grassState = 0;
            }

            Vector3 gs = new Vector3(growthScale * growthScaleRandom, growthScale * growthScaleRandom, growthScale * growthScaleRandom);
            Vector3 gp = transform.position;
            if (pbs.overviewOn)
            {
                gs = new Vector3(1f, 2f, 1.0f);               
            }

            transform.localScale =gs;
            // Smaller grass sits lower: scale 1.0 puts it at y 0.1 and scale 0.1 at y -0.35.
            gp.y = growthScale / 2f - 0.4f;
            transform.position = gp;

        }

    }

    public void setGrassCut()
    {
        if (grassState == 0)
        {
            systemTime = DateTime.UtcNow.Ticks / 10000000;
            long ttmdif = systemTime - plantedTime;

            if (ttmdif > grassGrowTime)
                ttmdif = grassGrowTime;

            // Backdating by half the grow time makes the next Update compute scale 0.55.
            plantedTime = systemTime - grassGrowTime / 2;
            done = false;
            growthComplete = false;
        }

        grassState+=1;

    
        // systemTime is refreshed only in the branch above; otherwise this uses the time from the
        // last growing Update or cut.
        grassCutDelay = systemTime + 1;
    



    }


}
