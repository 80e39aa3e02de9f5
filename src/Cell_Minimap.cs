/*
 * Holds a map-list cell's minimap. Awake indexes its tile images by child name, so CVS_MapSelect
 * can colour tile n through IMG_MiniTile[n]. Scale tweens mark selection: a 0.1 s pop to 1.1 and
 * back to 1 when the cell is chosen, and a shrink to 0.9 over 0.15 s when it is deselected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Cell_Minimap : MonoBehaviour
{
    public Transform IMG_MiniMapBg;
    public Transform IMG_MiniMap;
    public Image[] IMG_MiniTile;

    public Text TXT_Memo;
    public Text TXT_MapId;

    public void ActScaleUP()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(IMG_MiniMapBg.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
        seq.Append(IMG_MiniMapBg.DOScale(Vector3.one, 0.1f));
    }

    public void ActScaleDown()
    {
        IMG_MiniMapBg.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.15f);
    }

    void Awake()
    {
        SetTileColor();
    }

    public void SetTileColor()
    {
        
        IMG_MiniTile = new Image[IMG_MiniMap.childCount];
        for (int i = 0; i < IMG_MiniMap.childCount; i++)
        {
            // Children must be named 0 to childCount-1. A child named 5 goes to slot 5 wherever it
            // sits in the hierarchy.
            int number = int.Parse(IMG_MiniMap.GetChild(i).name);
            IMG_MiniTile[number] = IMG_MiniMap.GetChild(i).GetComponent<Image>();
        }
    }
}
