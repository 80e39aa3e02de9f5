/*
 * Handles tile selection in the map editor. Touching a tile moves the outline highlight to it and
 * then either shows the road number or paints a tile type, depending on editIdx. Painting also
 * reapplies the editor's current elevation. A separate toggle lays pooled overlay sprites on
 * placeable tiles, colouring each one by whether it is occupied, and the off call returns them to
 * the pool. Other code reaches the one instance through the static Instance, which Awake sets.
 */
using obsavia;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using BitBenderGames;
using cakeslice;

public class MN_Touch : MonoBehaviour
{
    public static MN_Touch Instance = null;
  
    public CVS_UI           _CvsUI;
    public Outline          SelectOutline;
    public Transform        SelectTile;
    public FieldController  SelectField;
    public HTouchInputController HtouchInput;


    public Transform BatchTiles;

    /// <summary>
    /// Overlays currently taken from the pool, kept so OffBatchTiles can return every one.
    /// </summary>
    public List<GameObject> BatchTileList = new List<GameObject>();

    /// <summary>
    /// Keeps OnBatchTiles from laying a second set of overlays until OffBatchTiles resets it.
    /// </summary>
    public bool isBatchTile;

    /// <summary>
    /// In OnTouchOutlineGround, -2 ignores touches, -1 shows the road number, and any other value
    /// is the tile number to paint.
    /// </summary>
    public int editIdx;//-1강제아웃라인, -2???

    void Awake()
    {
        Instance = this;
    }

    public void OnTouchDragon(DragonGround ground)
    {
        _CvsUI.UpdateBottom(ground);
    }


    public void OffOutLine()
    {
        if( SelectOutline != null )
        {
            SelectOutline.enabled = false;
            SelectOutline = null;
        }

    }

    public void OnTouchOutlineGround( Transform tileTransform )
    {
        if (editIdx == -2)//-2 None
            return;

        // The earlier outline is turned off before the new one is lit, so only one tile appears
        // selected. The touched tile is expected to carry an Outline and a FieldController.
        if ( SelectOutline != null )
            SelectOutline.enabled = false;


        SelectTile                 = tileTransform;

        Outline outline = tileTransform.GetComponent<Outline>();

        SelectField = tileTransform.GetComponent<FieldController>();

        outline.enabled = true;
        SelectOutline = outline;

        if (editIdx == -1)
        {
            TileRoadNumberCheck();
        }
        else
        {
            ChangeSelectTile(editIdx);
        }
    }

    //도로 넘버 체크
    public void TileRoadNumberCheck()
    {
        // A tile that already has children shows "Remove". Otherwise the label shows the next road
        // number, so with 3 roads it reads 4.
        if (SelectTile.childCount != 0)
        {
            MN_Layer.Instance.CVS_MapEditor.Presenter.RoadCell.TXT_RoadCnt.text = "Remove";
            return;
        }

        MN_Layer.Instance.CVS_MapEditor.Presenter.RoadCell.TXT_RoadCnt.text = (MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Count + 1).ToString();
    }

    //에디터용
    public void ChangeSelectTile(int tileNo)
    {
        if (SelectTile != null)
        {
            SelectField.Field.TileNo = tileNo;
            MeshRenderer meshRenderer = SelectTile.GetComponent<MeshRenderer>();

            // The field's tile number is written even when there is no MeshRenderer. The material
            // and height change only when one exists.
            if (meshRenderer != null)
            {
                meshRenderer.material = MN_Res.Instance.GetTileMaterial(tileNo);


                ChangeTilePosY(MN_Layer.Instance.CVS_MapEditor.Presenter._posY);
            }
        }
    }

    public void ChangeTilePosY(int posYNo)
    {
        if (SelectTile != null)
        {
            SelectField.Field.PosYNo = posYNo;

            // Height is -0.6 plus 0.2 per step: step 0 gives -0.6 and step 3 gives 0.0.
            SelectTile.position = new Vector3(SelectTile.position.x,-0.6f + (posYNo * 0.2f), SelectTile.position.z);
        }
    }

    public void SelectObjectNull()
    {
        // The selection is cleared only while an outline is set. SelectOutline itself keeps its
        // reference.
        if( SelectOutline != null )
        {
            SelectOutline.enabled = false;
            SelectTile = null;
            SelectField = null;
        } 
    }

    public void OnBatchTiles()
    {
        if (isBatchTile == true)
        {
            return;
        }

        isBatchTile = true;

        for (int i = 0; i < MN_Layer.Instance.DragonGrounds.childCount; i++)
        {
            FieldController field = MN_Layer.Instance.DragonGrounds.GetChild(i).GetComponent<FieldController>();

            // Only tiles accepted by Util.IsBatchTile get an overlay.
            if (Util.IsBatchTile(field.Field.TileNo) == false)
            {
                continue;
            }


            DragonGround sourceGround = MN_Layer.Instance.DragonGrounds.GetChild(i).GetComponent<DragonGround>();

            GameObject targetGround = Singleton<MN_ObjectPool>.Instance.PopFromPool("BatchTile");

            targetGround.transform.SetParent   (BatchTiles);
            targetGround.transform.position    = sourceGround.transform.position;
            targetGround.gameObject.SetActive(true);

            if (sourceGround._targetDragon != null)
            {
                // Red at 30% alpha marks a tile that already holds a dragon, and green at 20%
                // marks a free one.
                targetGround.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 0.3f);
            }
            else
            {
                targetGround.GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 0f, 0.2f);
            }


            // Ground level sits at 0.11. Raised tiles sit at 0.225 per step, so step 2 gives 0.45.
            if (field.Field.PosYNo == 0)
                targetGround.transform.position = new Vector3(targetGround.transform.position.x, 0.11f, targetGround.transform.position.z);
            else
                targetGround.transform.position = new Vector3(targetGround.transform.position.x, field.Field.PosYNo * 0.225f, targetGround.transform.position.z);


            BatchTileList.Add(targetGround.gameObject);
        }
    }

    public void OffBatchTiles()
    {
        isBatchTile = false;

        for( int i = 0; i < BatchTileList.Count; i ++ )
        {
            // Each overlay goes back under the same "BatchTile" key it was popped with. The list
            // is then emptied so the next OnBatchTiles starts fresh.
            Singleton<MN_ObjectPool>.Instance.PushToPool("BatchTile", BatchTileList[i]);
        }

        BatchTileList.Clear();
    }
}
