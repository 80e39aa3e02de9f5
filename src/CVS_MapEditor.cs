/*
 * Forwards map-editor UI events to its Presenter and switches the outline effect, its animation
 * and the outline camera on or off together. Unity calls Awake, then OnEnable, then Start. Awake
 * finds the outline camera. Each enable turns the three outline parts on and resets CustomUrl and
 * _uuid. Start registers this canvas with MN_Layer and has the Presenter build the tile list.
 */
using UnityEngine;
using cakeslice;


public class CVS_MapEditor : MonoBehaviour
{
    // MVP
    public V_MapEditor View;
    public P_MapEditor Presenter;

    public string CustomUrl;
    public OutlineEffect outline;
    public OutlineAnimation outlineAni;
    public Camera outlineCamera;

    public int _uuid;
    
    private void OnEnable()
    {
        outline.enabled = true;
        outlineAni.enabled = true;
        outlineCamera.enabled = true;

        // CustomUrl is set to the text "null", not to a null reference, and _uuid to -1 on every
        // enable.
        CustomUrl = "null";
        _uuid = -1;
    }

    public void OutLineActive(bool active)
    {
        if(outlineCamera == null)
        {
            // The outline camera is the main camera's first child; this lookup covers an
            // unassigned or destroyed reference, the same way Awake does.
            outlineCamera = Camera.main.transform.GetChild(0).GetComponent<Camera>();
        }

        outline.enabled = active;
        outlineAni.enabled = active;
        outlineCamera.enabled = active;
    }

    private void OnDisable()
    {
        outline.enabled = false;
        outlineAni.enabled = false;
        outlineCamera.enabled = false;
    }

    private void Awake()
    {
        outlineCamera = Camera.main.transform.GetChild(0).GetComponent<Camera>();
        CustomUrl = "null";
    }

    void Start()
    {
        MN_Layer.Instance.CVS_MapEditor = this;
        Presenter.MakeTileList();
    }

    public void OnCellMake(GameObject cell, int idx)
    {
        Presenter.OnMakeCell(cell, idx);
    }

    public void OnClickCell(GameObject cell, int idx)
    {
        Presenter.OnClickCell(cell, idx);
    }

    public void OnValueChange()
    {
        Presenter.OnValueChange();
    }

    public void OnClickCloseBtn()
    {
        // Init runs once the map-select canvas is active again; deactivating this editor
        // afterwards fires OnDisable, which switches the outline off.
        MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(true);
        MN_Layer.Instance.CVS_MapSelect.Init();
        MN_Layer.Instance.CVS_MapEditor.gameObject.SetActive(false);
    }
}
