using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the screens and scene parents that the game reaches from everywhere, shows toasts and
/// turns the back key (Escape) into the OnClickBack event.
/// </summary>
public class MN_Layer : Singleton<MN_Layer>
{
    public CVS_UI CVS_UI;
    public CVS_MapSelect CVS_MapSelect;
    public CVS_MapEditor CVS_MapEditor;
    public CVS_Rank CVS_Rank;
    public CVS_MapShare CVS_MapShare;
    public CVS_BackGround CVS_BackGround;

    public Camera MainCamera;
    public Transform DragonGrounds;
    public Transform _dragons;
    public Text TXT_Test;

    /// <summary>
    /// Toasts now showing, oldest first; each removes itself when it starts to close.
    /// </summary>
    public List<CVS_Toast> ToastList = new List<CVS_Toast>();
    const float TOAST_GAP = 80f;

    public event Action OnClickBack;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && OnClickBack != null)
        {
            OnClickBack();
        }
    }

    public void ShowToast(string msg)
    {
        GameObject go = MN_ObjectPool.Instance.PopFromPool("CVS_Toast");
        CVS_Toast toast = go.GetComponent<CVS_Toast>();
        // A new toast sits one gap above each toast still showing.
        go.transform.localPosition = new Vector3(0, ToastList.Count * TOAST_GAP, 0);
        ToastList.Add(toast);
        toast.MakeToast(msg);
    }
}
