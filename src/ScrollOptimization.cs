using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The list view behind the screens' lists. MakeCell builds the cells afresh from the cell prefab
/// under the content, named by index, and raises onMakeCell for each so the screen fills it; a
/// cell's Button raises onClickCell with the cell and its index.
/// </summary>
public class ScrollOptimization : MonoBehaviour
{
    public GameObject cellPrefab;
    public Transform content;
    public UnityEvent<GameObject, int> onMakeCell = new UnityEvent<GameObject, int>();
    public UnityEvent<GameObject, int> onClickCell = new UnityEvent<GameObject, int>();
    public List<GameObject> cellList = new List<GameObject>();

    public void MakeCell(int count)
    {
        // Cells are made new each time, so nothing a screen set on a cell for another list stays.
        CellRemoves();
        for (int i = 0; i < count; i++)
        {
            GameObject cell = Instantiate(cellPrefab);
            cell.name = i.ToString();
            // Placed in the content as the prefab stands, not where the prefab lies in the world.
            cell.transform.SetParent(content, false);
            cell.SetActive(true);
            cellList.Add(cell);

            int idx = i;
            cell.GetComponent<Button>().onClick.AddListener(() => onClickCell.Invoke(cell, idx));

            onMakeCell.Invoke(cell, idx);
        }
    }

    public void CellRemoves()
    {
        foreach (GameObject cell in cellList)
        {
            // Taken out of the content at once, as Destroy may wait for the end of the frame.
            cell.SetActive(false);
            cell.transform.SetParent(null);
            Destroy(cell);
        }
        cellList.Clear();
    }
}
