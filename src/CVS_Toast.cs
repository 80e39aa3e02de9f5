/*
 * Shows a message and fades it in over half a second. After four seconds it slides the background
 * up 60 units while fading out, then resets the background and returns the toast to the pool.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class CVS_Toast : MonoBehaviour {

    public Text TXT_Msg;
    public Transform IMG_Bg;
    public Vector3 StartPos;
    public CanvasGroup CVS_Group;

    /// <summary>
    /// End lets ActEnd run EndToast once, so a toast ended early is not ended again when the Invoke
    /// fires.
    /// </summary>
    public bool End;
    void Awake()
    {
        StartPos = IMG_Bg.localPosition;
    }

    public void MakeToast(string msg)
    {
        End = false;
        TXT_Msg.text = msg;

        CVS_Group.alpha = 0;
        DOTween.To(() => CVS_Group.alpha, alpha => CVS_Group.alpha = alpha, 1.0f, 0.5f);
        Invoke("ActEnd", 4f);
    }

    public void ActEnd()
    {
        if (End == false)
        {
            End = true;
            EndToast();
        }
    }


    void EndToast()
    {
        // The toast leaves MN_Layer's ToastList at once, before its half-second exit animation.
        MN_Layer.Instance.ToastList.Remove(this);
        Sequence seq = DOTween.Sequence();
        IMG_Bg.DOLocalMoveY(StartPos.y + 60.0f, 0.5f).OnStepComplete

            (delegate ()
        {
            IMG_Bg.localPosition = StartPos;
            MN_ObjectPool.Instance.PushToPool("CVS_Toast", this.gameObject);
        });

        DOTween.To(() => CVS_Group.alpha, alpha => CVS_Group.alpha = alpha, 0.0f, 0.45f);
    }

}
