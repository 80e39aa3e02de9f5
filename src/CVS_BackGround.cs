/*
 * Records the starting positions of three cloud transforms and swaps in the daytime sprite at
 * scale 20 from 7:00 to 17:59 local time. It then loops each cloud's slide towards x = 8 without
 * end.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;


public class CVS_BackGround : MonoBehaviour
{
    public Transform[] Clouds;
    public Sprite texture2D;
    public SpriteRenderer sprite;
    public Vector3[] biginPos;
    public void ActClouds()
	{
		for (int i = 0; i < biginPos.Length; ++i)
			Clouds[i].position = biginPos[i];

		for (int i = 0; i < Clouds.Length; ++i)
		{
			Transform tran = Clouds[i];

			Sequence seq = DOTween.Sequence();
			seq.SetLoops(-1);
			// Each cloud gets its own duration from the int overload of Range, so 30 to 39 whole
			// seconds, because the upper bound is excluded.
			seq.Append(tran.DOMoveX(8f, UnityEngine.Random.Range(30, 40)).SetEase(Ease.Linear));
		}
	}

	void Start ()
	{
        biginPos = new Vector3[3];

		for (int i = 0; i < biginPos.Length; ++i)
			biginPos [i] = Clouds [i].position;

        int hour = System.DateTime.Now.Hour;
        // hour > 6 and hour < 18 covers hours 7 through 17.
        if (hour < 18 && hour > 6)
        {
            sprite.sprite = texture2D;
            sprite.transform.localScale = new Vector3(20, 20, 20);
        }
			
		ActClouds ();
	}
}
