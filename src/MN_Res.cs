using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared art set in the inspector: tile materials and thumbnails by tile type, enemy materials
/// and boss prefabs.
/// </summary>
public class MN_Res : Singleton<MN_Res>
{
    public List<Material> TileMaterialList = new List<Material>();
    public List<Sprite> TileThumSpriteList = new List<Sprite>();
    public List<Material> EnemyMaterialList = new List<Material>();
    /// <summary>
    /// Boss n uses entry n-1; later bosses reuse the last one.
    /// </summary>
    public List<GameObject> EnemyObjectList = new List<GameObject>();
    public GameObject SpecialBoss;

    public Material GetTileMaterial(int no)
    {
        return TileMaterialList[no];
    }

    public Sprite GetTileThumSprite(int no)
    {
        return TileThumSpriteList[no];
    }

    public Color GetTileColor(int no)
    {
        return GetTileMaterial(no).color;
    }

    public Material GetEnemyMaterial(int i)
    {
        // Endless stages go past the list; they keep the last material.
        return EnemyMaterialList[Mathf.Clamp(i, 0, EnemyMaterialList.Count - 1)];
    }

    public GameObject GetEnemyObject(int no)
    {
        if (no == 99)
            return SpecialBoss;
        return EnemyObjectList[Mathf.Clamp(no - 1, 0, EnemyObjectList.Count - 1)];
    }
}
