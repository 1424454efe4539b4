/*
 * Builds the art for road segments by placing one upper, one mid and one lower piece on each
 * segment, reusing idle instances where it can. Idle instances sit in three pools, one per layer;
 * each pool is a list of lists with one inner list per prefab index. RestartPool must run first,
 * because it builds the inner lists that SetPieces and PoolRoad index into. SetArtPieces or
 * SetIntersectionArtPieces choose the prefab lists and the indices, and SetPieces takes a piece
 * from the pool, parents it to the segment and records the index on the RoadUnion. PoolRoad later
 * reads those indices back to return each piece to the inner list it came from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoadArtBase : MonoBehaviour
{
    [SerializeField] private Transform poolParent;
    /// <summary>
    /// Percent chance, from 0 to 100, that a random segment uses intersection art. It is compared
    /// against a roll of 0 to 99.
    /// </summary>
    [SerializeField] [Range(0, 100)] private int possibilityRandomIntersection;
    [SerializeField] private List<GameObject> upperPieces;
    [SerializeField] private List<GameObject> midPieces;
    [SerializeField] private List<GameObject> lowPieces;

    [SerializeField] private List<GameObject> upperIntersectionPieces;
    [SerializeField] private List<GameObject> midIntersectionPieces;
    [SerializeField] private List<GameObject> lowIntersectionPieces;

    /// <summary>
    /// When set, both SetArtPieces methods and RestartPool use the experimental lists in place of
    /// the normal and intersection lists.
    /// </summary>
    [SerializeField] private bool experimental;
    [SerializeField] private List<GameObject> upperExperimental;
    [SerializeField] private List<GameObject> midExperimental;
    [SerializeField] private List<GameObject> lowExperimental;

    /// <summary>
    /// The outer index matches the prefab index in the chosen piece list. Each inner list holds
    /// instances that are parked under poolParent and free to reuse.
    /// </summary>
    private List<List<GameObject>> upperPool = new List<List<GameObject>>();
    private List<List<GameObject>> midPool = new List<List<GameObject>>();
    private List<List<GameObject>> lowerPool = new List<List<GameObject>>();

    /// <summary>
    /// Last chosen prefab index per layer, which SetPieces passes on to the RoadUnion.
    /// </summary>
    private int upperN;
    private int midN;
    private int lowN;

    List<GameObject> usedUpper;
    List<GameObject> usedMid;
    List<GameObject> usedLow;

    private GameObject upperGO;
    private GameObject midGO;
    private GameObject lowerGO;

    private Transform artParent;

    /// <summary>
    /// The inner lists are normally empty at this point, so the real setup happens in RestartPool.
    /// </summary>
    private void Start ()
    {
        for (int i = 0; i < upperPool.Count; i++)
        {
            upperPool[i].Clear();
        }
        for (int i = 0; i < midPool.Count; i++)
        {
            midPool[i].Clear();
        }
        for (int i = 0; i < lowerPool.Count; i++)
        {
            lowerPool[i].Clear();
        }

        RestartPool();
    }

    /// <summary>
    /// Destroys every pooled instance and rebuilds the three pools from the current prefab lists.
    /// Pieces that are still attached to a segment are not in the pools, so they are not destroyed
    /// here.
    /// </summary>
    public void RestartPool()
    {
        foreach ( List<GameObject> pool in upperPool)
        {
            foreach ( GameObject road in pool)
            {
                Destroy(road);
            }
        }
        foreach (List<GameObject> pool in midPool)
        {
            foreach (GameObject road in pool)
            {
                Destroy(road);
            }
        }
        foreach (List<GameObject> pool in lowerPool)
        {
            foreach (GameObject road in pool)
            {
                Destroy(road);
            }
        }
        for (int i = 0; i < upperPool.Count; i++)
        {
            upperPool[i].Clear();
        }
        
        for (int i = 0; i < midPool.Count; i++)
        {
            midPool[i].Clear();
        }

        for (int i = 0; i < lowerPool.Count; i++)
        {
            lowerPool[i].Clear();
        }
        upperPool.Clear();
        midPool.Clear();
        lowerPool.Clear();

        // If any normal piece list is empty, the method returns with all three pools empty, and
        // any later SetPieces or PoolRoad call that indexes a pool fails.
        if (upperPieces.Count <= 0 || midPieces.Count <= 0 || lowPieces.Count <= 0 )
        {
            return;
        }

        usedUpper = upperPieces;
        usedMid = midPieces;
        usedLow = lowPieces;

        if (experimental)
        {
            usedUpper = upperExperimental;
            usedMid = midExperimental;
            usedLow = lowExperimental;
        }

        // Each inner list is filled through CreateOrGetRoadFromPool with forceInsertPull set, so
        // the instance it returns stays in the pool and is not handed out.
        for (int i = 0; i < usedUpper.Count; i++)
        {
            upperPool.Add(new List<GameObject>());
            
            for ( int j = 0; j < 15; j++)
            {
                CreateOrGetRoadFromPool( upperPool[i], usedUpper[i], poolParent, true );
            }
        }
        
        for (int i = 0; i < usedMid.Count; i++)
        {
            midPool.Add(new List<GameObject>());
            
            for ( int j = 0; j < 15; j++)
            {
                CreateOrGetRoadFromPool( midPool[i], usedMid[i], poolParent, true );
            }
        }
        
        for (int i = 0; i < usedLow.Count; i++)
        {
            lowerPool.Add(new List<GameObject>());
            
            for ( int j = 0; j < 15; j++)
            {
                CreateOrGetRoadFromPool( lowerPool[i], usedLow[i], poolParent, true );
            }
        }

        // SPECIAL INTERSECTION ROADS
        
        upperPool.Add(new List<GameObject>());
            
        // Three extra inner lists follow the regular ones, at indices Count, Count+1 and Count+2,
        // for intersection prefabs 0, 1 and 2. This requires each intersection list to have at
        // least three entries.
        CreateOrGetRoadFromPool( upperPool[usedUpper.Count], upperIntersectionPieces[0], poolParent, true );
        upperPool.Add(new List<GameObject>());
        CreateOrGetRoadFromPool( upperPool[usedUpper.Count + 1], upperIntersectionPieces[1], poolParent, true );
        upperPool.Add(new List<GameObject>());
        for ( int j = 0; j < 15; j++)
        {
            CreateOrGetRoadFromPool( upperPool[usedUpper.Count + 2], upperIntersectionPieces[2], poolParent, true );
        }
        
        midPool.Add(new List<GameObject>());
            
        CreateOrGetRoadFromPool( midPool[usedMid.Count], midIntersectionPieces[0], poolParent, true );
        midPool.Add(new List<GameObject>());
        CreateOrGetRoadFromPool( midPool[usedMid.Count + 1], midIntersectionPieces[1], poolParent, true );
        midPool.Add(new List<GameObject>());
        for ( int j = 0; j < 15; j++)
        {
            CreateOrGetRoadFromPool( midPool[usedMid.Count + 2], midIntersectionPieces[2], poolParent, true );
        }
        
        lowerPool.Add(new List<GameObject>());
        CreateOrGetRoadFromPool( lowerPool[usedLow.Count], lowIntersectionPieces[0], poolParent, true );
        lowerPool.Add(new List<GameObject>());
        CreateOrGetRoadFromPool( lowerPool[usedLow.Count + 1], lowIntersectionPieces[1], poolParent, true );
        lowerPool.Add(new List<GameObject>());
        for ( int j = 0; j < 15; j++)
        {
            CreateOrGetRoadFromPool( lowerPool[usedLow.Count + 2], lowIntersectionPieces[2], poolParent, true );
        }
    }

    /// <summary>
    /// When experimental is off and randomN is true, intersection art is used by chance. With
    /// possibilityRandomIntersection at 30, rolls 0 to 29 pick intersections, 0 never does and 100
    /// always does. When randomN is false, the normal pieces are always used.
    /// </summary>
    public void SetArtPieces(RoadUnion roadUnion , bool randomN = true, int up = 0, int mid = 0, int low = 0  )
    {
        if (experimental)
        {
            SetPieces(roadUnion, randomN, up, mid, low,
                upperExperimental, midExperimental, lowExperimental);   
        }
        else
        {
            if ( randomN )
            {
                if (UnityEngine.Random.Range(0, 100) < possibilityRandomIntersection )
                {
                    SetPieces(roadUnion, randomN, up, mid, low,
                        upperIntersectionPieces, midIntersectionPieces, lowIntersectionPieces, true);
                }
                else
                {
                    SetPieces(roadUnion, randomN, up, mid, low,
                        upperPieces, midPieces, lowPieces);
                }
            }
            else
            {
                SetPieces(roadUnion, randomN, up, mid, low,
                    upperPieces, midPieces, lowPieces);
            }
        }
    }

    /// <summary>
    /// Unlike the random path in SetArtPieces, this does not pass exclude12, so a random pick here
    /// can land on index 0 or 1.
    /// </summary>
    public void SetIntersectionArtPieces(RoadUnion roadUnion , bool randomN = true, int up = 0, int mid = 0, int low = 0  )
    {
        if (experimental)
        {
            SetPieces(roadUnion, randomN, up, mid, low,
                upperExperimental, midExperimental, lowExperimental);   
        }
        else
        {
            SetPieces(roadUnion, randomN, up, mid, low,
                upperIntersectionPieces, midIntersectionPieces, lowIntersectionPieces);
        }
    }

    /// <summary>
    /// Does nothing unless all three lists are non-empty. It picks one index per layer, places the
    /// matching pieces under the segment's road transform, hands them to the RoadUnion, and then
    /// hides the road.
    /// </summary>
    private void SetPieces (RoadUnion roadUnion, bool randomN, int up, int mid, int low, 
        List<GameObject> uP, List<GameObject> mP, List<GameObject> lP, 
        bool exclude12 = false)
    {
        if (uP.Count > 0 && mP.Count > 0 && lP.Count > 0)
        {
            artParent = roadUnion.road.transform;

            if (randomN)
            {
                int excludeN = 0;
                if ( exclude12 )
                {
                    // Random.Range with int arguments excludes its upper bound. With Count 5,
                    // indices 2 to 4 are possible and indices 0 and 1 never are.
                    excludeN = 2;
                }
                upperN = UnityEngine.Random.Range(excludeN, uP.Count);
                midN = UnityEngine.Random.Range(excludeN, mP.Count);
                lowN = UnityEngine.Random.Range(excludeN, lP.Count);
            }
            else
            {
                // Requested indices are clamped to the last valid index. For example, up = 7 with
                // 3 pieces gives 2.
                upperN = Mathf.Min(up, uP.Count - 1);
                midN = Mathf.Min(mid, mP.Count - 1);
                lowN = Mathf.Min(low, lP.Count - 1);
            }

            // The inner list is chosen by index, but reuse depends on a name match. If that inner
            // list holds nothing with this prefab's name, a new instance is created.
            upperGO =
                CreateOrGetRoadFromPool(upperPool[upperN], uP[upperN], artParent);
            midGO =
                CreateOrGetRoadFromPool(midPool[midN], mP[midN], artParent);
            lowerGO =
                CreateOrGetRoadFromPool(lowerPool[lowN], lP[lowN], artParent);

            roadUnion.SetPieces(upperGO, upperN, midGO, midN, lowerGO, lowN);

            // The segment is left inactive, so whoever activates the road later reveals the art.
            artParent.gameObject.SetActive(false);
        }
    }

    private GameObject findRoadOnPool;
    private GameObject road;

    /// <summary>
    /// Returns an instance of piece, placed at the origin of artParent. It reuses one from pool
    /// when the names match and otherwise creates one. Without forceInsertPull, a reused instance
    /// is removed from the pool, so it cannot be handed out twice until PoolRoad returns it.
    /// </summary>
    private GameObject CreateOrGetRoadFromPool(List<GameObject> pool, GameObject piece, Transform artParent, bool forceInsertPull = false)
    {
        findRoadOnPool = pool.Find(findRoad => findRoad.name == piece.name);
        if (findRoadOnPool != null)
        {
            road = findRoadOnPool;
            pool.Remove(findRoadOnPool);
        }
        else
        {
            road = Instantiate(piece, artParent);
            // Instantiate appends "(Clone)" to the name, so stripping it makes the instance name
            // equal the prefab name, which is what the Find above compares against.
            road.name = road.name.Substring(0, road.name.IndexOf("(Clone)"));
        }
        
        // Reused instances still hang under poolParent, so they must be re-parented. Resetting
        // localPosition aligns every piece with its new parent.
        road.transform.parent = artParent;
        road.transform.localPosition = Vector3.zero;
        
        if (forceInsertPull)
        {
            pool.Add(road);
        }

        return road;
    }

    private GameObject up;
    private GameObject mid;
    private GameObject low;

    /// <summary>
    /// Reads the RoadUnion on road and parks each layer piece under poolParent. Each piece goes
    /// into the inner list at the index the union recorded, so later requests for the same prefab
    /// can reuse it. Missing pieces are skipped.
    /// </summary>
    public void PoolRoad(GameObject road)
    {
        roadUnion = road.GetComponent<RoadUnion>();

        up = roadUnion.GetUpper();
        if (up != null)
        {
            up.transform.parent = poolParent;
            upperPool[roadUnion.GetUpperN()].Add(up);
        }

        mid = roadUnion.GetMid();
        if (mid != null)
        {
            mid.transform.parent = poolParent;
            midPool[roadUnion.GetMidN()].Add(mid);
        }

        low = roadUnion.GetLower();
        if (low != null)
        {
            low.transform.parent = poolParent;
            lowerPool[roadUnion.GetLowerN()].Add(low);
        }

    }

    private RoadUnion roadUnion;

}
