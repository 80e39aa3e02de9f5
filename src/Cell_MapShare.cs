/*
 * Holds the labels and minimap images of a shared-map cell. Awake fills IMG_MiniTile so that each
 * image sits at the index given by its child's name; for example, a child named 12 goes to slot
 * 12.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell_MapShare : MonoBehaviour
{
    public Text TXT_MapId;
    public Text TXT_MapName;
    public Text TXT_PlayCnt;
    public Text TXT_Nick;

    public Text LB_PlayCnt;
    public Text LB_Nick;

    public Image[] IMG_MiniTile;
    public Transform IMG_MiniMap;

    void Awake()
    {
        SetTileColor();
    }

    public void SetTileColor()
    {
        
        IMG_MiniTile = new Image[IMG_MiniMap.childCount];
        for (int i = 0; i < IMG_MiniMap.childCount; i++)
        {
            // A name that is not a number makes int.Parse throw, and a number at or above
            // childCount falls outside the array.
            int number = int.Parse(IMG_MiniMap.GetChild(i).name);
            IMG_MiniTile[number] = IMG_MiniMap.GetChild(i).GetComponent<Image>();
        }
    }
}
