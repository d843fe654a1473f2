/*
 * Objects register their transform by role on Awake for later static lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ParentRoot : MonoBehaviour {

    public RootType RT;

    public static Dictionary<RootType, Transform> RootDic = new Dictionary<RootType, Transform>();



    

    public enum RootType
    {
        Null,
        UIParentRoot,
        ExteralParentRoot,
        ExteralStaticParentRoot,
        ParentRoot3D,
        EndParentRoot,
        PopParentRoot,
        SongCardListParentRoot,
        SongDisplayParentRoot
    }

    void Awake()
    {
        // A later object with the same role replaces the earlier entry.
        RootDic[RT] = transform;
    }

    public static Transform FindParent(RootType _rt) {
        // Throws KeyNotFoundException if no object with this role has woken yet.
        return RootDic[_rt];
    }



}
