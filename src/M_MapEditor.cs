/*
 * On Awake, appends every tile material held by MN_Res to this component's list, keeping any
 * existing entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class M_MapEditor : MonoBehaviour
{
    public List<Material> TileMaterialList = new List<Material>();

    private void Awake()
    {
        for (int i = 0; i < MN_Res.Instance.TileMaterialList.Count; i++)
        {
            TileMaterialList.Add(MN_Res.Instance.TileMaterialList[i]);
        }
    }
}
