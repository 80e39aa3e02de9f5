/*
 * Holds the rank, score and nickname texts of one ranking row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell_Rank : MonoBehaviour 
{
    public Text TXT_Rank;
    public Text TXT_Score;
    public Text TXT_Nick;
}
