/*
 * Holds a number label and its field number, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
public class CVS_RoadNumber : MonoBehaviour
{
    public Text TXT_Number;
    public int CfgFieldNo;
}
