/*
 * Exposes the scroll list and height slider that P_MapEditor drives.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Security.Cryptography;

public class V_MapEditor : MonoBehaviour {
	public ScrollOptimization 	ScrollOpti;
	public Slider 				SliderHeight;	
}
