/*
 * Keeps a pool of up to 256 spawned ground objects, both litter and the mushroom, toadstool and
 * thistle types, in parallel arrays that hold each instance and its prefab index.
 * createRandomGarbage looks for open positions clear of other objects, plants and crops and hands
 * each one to spawnGarbage, which appends at totalGarbage; removeGarbage compacts the arrays.
 * Prefab indices 0–4 are litter and higher ones are the other types, a split that fiveOClockReset,
 * isNotGarbage and getTotalGarbage rely on. saveGarbage and restoreGarbage store the pool in
 * PreviewLabs.PlayerPrefs as a string of three characters per object.
 */
using UnityEngine;

public class GarbageControl : MonoBehaviour
{
    public PlayerBehaviourScript pbs;

    public enum garbageType
    {
        GARBAGE, MUSHROOMS, TOADSTOOLS, THISTLES
    };

    static int totalGarbageAllowed = 256;

    /// <summary>
    /// Prefabs indexed by id. Litter uses the first five, and the other types use 4 plus their enum
    /// value, giving 5, 6 and 7.
    /// </summary>
    public GameObject[] garbage;
    public int totalGarbage = 0;
    /// <summary>
    /// Live instances occupy slots 0 to totalGarbage-1, and garbageId holds each one's prefab index
    /// at the same slot.
    /// </summary>
    public GameObject[] garbageObjects = new GameObject[totalGarbageAllowed];
    int[] garbageId = new int[totalGarbageAllowed];

    // Use this for initialization
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update () 
	{
		
	}

    /// <summary>
    /// Each of the total objects gets up to 100 tries. A try fails when no open area is found, or
    /// when the grid-snapped spot is within 2 units of existing garbage or within 4 of a plant or
    /// crop; after 100 failures the object is placed at centralLocation.
    /// </summary>
    public void createRandomGarbage(garbageType gt, Vector3 centralLocation, int total, int dist)
    {
        int placed = 0;
        int i = 0;
        Vector3 posFind = Vector3.zero;
        bool goodPosition = false;
        Debug.Log("CREATE RANDOM GARBAGE = " + total);
        for (i = 0; i < total; i++)
        {
            goodPosition = false;
            for (int j = 100; !goodPosition && j > 0; j--)
            {
                goodPosition = true;
                posFind = pbs.findRandomOpenAreaPositionNoHardGround(centralLocation, dist);

                if (posFind == Vector3.zero)
                {
                    goodPosition = false;
                    Debug.Log("Could not find open area pos");
                }
                posFind = pbs.getGridPos(posFind);
                placed = 0;
                {
                    for (placed = 0; placed < totalGarbage; placed++)
                    {
                        if (Vector3.Distance(garbageObjects[placed].transform.position, posFind) < 2.0f)
                        {
                            goodPosition = false;
                        }
                    }
                    for (placed = 0; placed < (pbs.plantControl).totalPlants; placed++)
                    {
                        if (pbs.plantControl.plantObject[placed])
                        {
                            if ((Vector3.Distance(pbs.plantControl.plantObject[placed].transform.position, posFind) < 4.0f))
                            {
                                goodPosition = false;
                            }
                        }
                    }
                    for (placed = 0; placed < pbs.farmingControl.totalVeg; placed++)
                    {
                        if (pbs.farmingControl.vegObjects[placed])
                        {
                            if (Vector3.Distance(pbs.farmingControl.vegObjects[placed].transform.position, posFind) < 4.0f)
                            {
                                goodPosition = false;
                                break;
                            }
                        }
                    }
                }
            }
            if (!goodPosition)
            {
                posFind = centralLocation;
                Debug.Log("Could not find pos for garbage!!");
            }
            int id = 0;
            if (gt == garbageType.GARBAGE)
            {
                // Litter picks one of the first five prefabs at random.
                id = (int)(Random.value * 5.0f);
            }
            else
            {
                id = 4 + (int)gt;
            }
            spawnGarbage(id, posFind);
        }
    }

    /// <summary>
    /// Appends to the pool; once 256 objects exist, further spawns are dropped without notice.
    /// </summary>
    void spawnGarbage(int id, Vector3 pos)
    {
        if (totalGarbage >= totalGarbageAllowed)
        {
            return;
        }
        garbageId[totalGarbage] = id;
        garbageObjects[totalGarbage] = Instantiate(garbage[id]) as GameObject;
        garbageObjects[totalGarbage].SetActive(true);
        garbageObjects[totalGarbage].transform.position = pos;
        // Litter gets a random yaw; the other types are raised to height 1.
        if (id < 5)
        {
            pos.y = 0.5f;
            Quaternion emptyRot = garbageObjects[totalGarbage].transform.rotation;
            Vector3 emptyEuler = emptyRot.eulerAngles;
            emptyEuler.y = (Random.value * 360.0f);
            emptyRot.eulerAngles = emptyEuler;
            garbageObjects[totalGarbage].transform.rotation = emptyRot;
        }
        else if ((id == 5) || (id == 6))
        {
            pos.y = 1.0f;
            garbageObjects[totalGarbage].transform.position = pos;
        }
        else if (id == 7)
        {
            pos.y = 1.0f;
            garbageObjects[totalGarbage].transform.position = pos;
        }
        totalGarbage++;
    }

    /// <summary>
    /// Destroys the object and shifts every later entry down one slot, keeping their order, so any
    /// index held for a later entry is one too high afterwards.
    /// </summary>
    public void removeGarbage(int i)
    {
        Destroy(garbageObjects[i]);
        for (int j = i; j < totalGarbage - 1; j++)
        {
            garbageObjects[j] = garbageObjects[j + 1];
            garbageId[j] = garbageId[j + 1];
        }
        if (totalGarbage > 0)
        {
            totalGarbage--;
        }
    }

    /// <summary>
    /// Daily reset: removes every non-litter object, then, if fewer than 128 objects remain, adds
    /// pbs.totalNPCs litter items within 100 of (0, 0, -90).
    /// </summary>
    public void fiveOClockReset()
    {
        int i = 0;
        // Removing an entry shifts the next one into slot i, which the inner loop then passes
        // over; repeating the pass up to 32 times clears runs of adjacent matches.
        for (int j = 0; j < 32; j++)
        {
            for (i = 0; i < totalGarbage; i++)
            {
                if (garbageId[i] > 4)
                {
                    removeGarbage(i);
                }
            }
        }
        if (totalGarbage < 128)
        {
            createRandomGarbage(garbageType.GARBAGE, new Vector3(0, 0, -90.0f), pbs.totalNPCs, 100);
        }
    }

    /// <summary>
    /// True only for a valid index whose object is not litter; out-of-range indices give false.
    /// </summary>
    public bool isNotGarbage(int i)
    {
        if ((i < 0) || (i >= totalGarbage))
        {
            return false;
        }
        if (garbageId[i] > 4)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts litter only, meaning prefab indices 0–4.
    /// </summary>
    public int getTotalGarbage()
    {
        int i = 0;
        int count = 0;
        for (i = 0; i < totalGarbage; i++)
        {
            if (garbageId[i] <= 4)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Each object becomes three characters: its prefab index plus 1, then its truncated x and z,
    /// each offset so that no field is zero. Objects already destroyed are skipped, and two zero
    /// characters end the data. For example, x = 12 is stored as character 13, and x = -6 as 6 + 1
    /// + 1 = 8.
    /// </summary>
    public void saveGarbage()
    {
        int i = 0;
        int gIndex = 0;
        int j = -1;
        char[] buffer = new char[4096];
        for (i = 0; i < totalGarbage; i++)
        {
            if (garbageObjects[i] == null)
            {
                continue;
            }

            buffer[gIndex] = (char)(garbageId[i] + 1);
            int x = (int)(garbageObjects[i].transform.position.x);
            int z = (int)(garbageObjects[i].transform.position.z);

            if (x < 0)
            {
                buffer[gIndex + 1] = (char)((0 - x) + 1);
            }
            else
            {
                buffer[gIndex + 1] = (char)x;
            }
            buffer[gIndex + 1]++;

            if (z < 0)
            {
                buffer[gIndex + 2] = (char)((0 - z) + 1);
            }
            else
            {
                buffer[gIndex + 2] = (char)z;
            }
            buffer[gIndex + 2]++;

            gIndex += 3;
        }
        buffer[gIndex] = (char)0;
        buffer[gIndex + 1] = (char)0;

        string toSave = new string(buffer);
        PreviewLabs.PlayerPrefs.SetString("Garbage", toSave);
        Debug.Log("Save garbage " + toSave);
    }

    /// <summary>
    /// Resets the count to zero, then respawns objects at height 0 from the saved string until it
    /// reaches a zero id character or fewer than three characters remain. Each coordinate is the
    /// character minus 1, and an odd result means negative: character 8 gives 7, then -6, while
    /// character 13 gives 12.
    /// </summary>
    public void restoreGarbage()
    {
        int i = 0;
        int gIndex = 0;
        int x, z, id;
        long totalMoney = 0;
        char[] buffer = new char[4096];
        totalGarbage = 0;

        string load = PreviewLabs.PlayerPrefs.GetString("Garbage");
        Debug.Log("Restore garbage " + load);
        if (load != null)
        {
            buffer = load.ToCharArray();

            while (gIndex + 2 < buffer.Length)
            {
                if (buffer[gIndex] == 0)
                {
                    break;
                }
                totalMoney = 0;
                id = buffer[gIndex] - 1;
                x = buffer[gIndex + 1] - 1;
                if ((x & 1) == 1)
                {
                    x--;
                    x = 0 - x;
                }

                z = buffer[gIndex + 2] - 1;
                if ((z & 1) == 1)
                {
                    z--;
                    z = 0 - z;
                }


                spawnGarbage(id, new Vector3(x, 0, z));

                gIndex += 3;
            }
        }
    }

    /// <summary>
    /// Returns the index of the closest live object strictly within maxDistance (and under 9999),
    /// or -1 if there is none.
    /// </summary>
    public int getNearestGarbage(Vector3 point, float maxDistance)
    {
        int i = -1;
        float dist = 9999.0f;
        int d = -1;
        for (i = 0; i < totalGarbage; i++)
        {
            if (garbageObjects[i] != null)
            {
                float distCalc = Vector3.Distance(garbageObjects[i].transform.position, point);
                if ((distCalc < dist) && (distCalc < maxDistance))
                {
                    dist = distCalc;
                    d = i;
                }
            }
        }
        return d;
    }
}
