/*
 * Holds references to an info panel, a cell panel and a price label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Cell_Drag : MonoBehaviour {
	public GameObject PN_Info;
	public GameObject PN_Cell;

	public Text TXT_Price;
}
