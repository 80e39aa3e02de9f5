/*
 * A board tile that holds at most one placed unit. On map index 2 it saves the unit's number in
 * ObscuredPrefs under "Tile_" plus the GameObject name, and recreates the unit from that key on
 * Start and on later re-enables. Writes go through the _targetDragon setter, so assigning or
 * clearing it keeps the saved slot in step. The tile also shows and hides a pooled merge indicator
 * that grows and then pulses with DOTween.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using obsavia;
using UnityEngine;

public class DragonGround : MonoBehaviour
{
    /// <summary>
    /// Unity runs OnEnable before Start, so -1 stops the first enable from creating the unit. Start
    /// then does that creation once.
    /// </summary>
    private int _tileNo = -1;
    public Dragon targetDragon;
    public GameObject CVS_MixUp;
    public Sequence seq;

    public Dragon _targetDragon
    {
        get => targetDragon;
        set
        {
            // Saving happens only on map index 2; on other maps the assignment is kept in memory
            // only.
            if (MN_Layer.Instance.CVS_UI._mapIdx == 2)
            {
                if (value == null)
                {
                    ObscuredPrefs.SetInt(string.Format("Tile_{0}", name), -1);
                }
                else
                {
                    ObscuredPrefs.SetInt(string.Format("Tile_{0}", name), value._no);
                }
            }

            targetDragon = value;
        }
    }

    private void OnEnable()
    {
        if (_tileNo != -1)
        {
            CreateDragon();
        }
    }

    private void CreateDragon()
    {
        if (MN_Layer.Instance.CVS_UI._mapIdx == 2)
        {
            int dragonNo = ObscuredPrefs.GetInt(string.Format("Tile_{0}", name), -1);
            if (dragonNo != -1) // 설치된 Dragon이 있을 경우
            {
                GameObject resDragon = null;
                // Numbers map onto four prefab lists of five each, and 60, 70 and 80 map onto
                // totems. For example, 8 falls in 6..10 and loads _dragon2List[2].
                if (dragonNo >= 1 && dragonNo < 6)
                {
                    resDragon = MN_Data.Instance._dragon1List[dragonNo - 1];
                }
                else if (dragonNo >= 6 && dragonNo < 11)
                {
                    resDragon = MN_Data.Instance._dragon2List[dragonNo - 6];
                }
                else if (dragonNo >= 11 && dragonNo < 16)
                {
                    resDragon = MN_Data.Instance._dragon3List[dragonNo - 11];
                }
                else if (dragonNo >= 16 && dragonNo < 21)
                {
                    resDragon = MN_Data.Instance._dragon4List[dragonNo - 16];
                }
                else if (dragonNo == 60)
                {
                    resDragon = MN_Data.Instance.Totem[1];
                }
                else if (dragonNo == 70)
                {
                    resDragon = MN_Data.Instance.Totem[0];
                }
                else if (dragonNo == 80)
                {
                    resDragon = MN_Data.Instance.Totem[2];
                }
                GameObject dragonObj = Instantiate(resDragon);
                dragonObj.transform.SetParent(MN_Layer.Instance._dragons);
                FieldController fieldController = GetComponent<FieldController>();
                // Height comes from the tile's field row: a PosYNo of 3 places the unit at y =
                // 0.6.
                dragonObj.transform.position = new Vector3(transform.position.x, fieldController.Field.PosYNo * 0.2f, transform.position.z);
                Dragon dragon = dragonObj.GetComponent<Dragon>();
                dragon.DragonGround = this; // ground 자신 연결;
                // Assigning through the property saves the same number back to the tile key.
                _targetDragon = dragon;// 설치된 Dragon 오브젝트 연결;
                MN_Data.Instance._myDragonList.Add(dragonObj.GetComponent<Dragon>());
            }
        }
    }

    private void Start()
    {
        // The GameObject name must parse as an integer, or Int32.Parse throws a FormatException.
        _tileNo = Int32.Parse(name);
        CreateDragon();
    }
    
    /// <summary>
    /// 머지 켜기
    /// </summary>
    public void OnMixUi()
    {
        // A second call while the indicator is showing does nothing.
        if (CVS_MixUp == null)
        {
            CVS_MixUp = MN_ObjectPool.Instance.PopFromPool("CVS_MixUp");
            CVS_MixUp.transform.position = new Vector3(transform.position.x,transform.position.y + 1,transform.position.z);
            CVS_MixUp.transform.localScale = Vector3.zero;
            // The grow tween uses this tile as its DOTween id, so OffMixUi can kill it with
            // DOTween.Kill(this).
            CVS_MixUp.transform.DOScale(new Vector3(0.005f, 0.005f, 0.005f), 0.7f).SetId(this).OnComplete(() =>
            {
                seq = DOTween.Sequence();
                // The loop count of -1 repeats forever: 0.005 to 0.01 and back, 1.4 s per cycle.
                seq.SetLoops(-1);
                seq.Append(CVS_MixUp.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f),0.7f));
                seq.Append(CVS_MixUp.transform.DOScale(new Vector3(0.005f, 0.005f, 0.005f),0.7f));
            });
        }
    }
    /// <summary>
    /// 머지 끄기
    /// </summary>
    public void OffMixUi()
    {
        if (CVS_MixUp != null)
        {
            MN_ObjectPool.Instance.PushToPool("CVS_MixUp",CVS_MixUp);
            // Killing the grow tween (without its callback) and the infinite loop before dropping
            // the reference stops them from tweening a pooled object.
            DOTween.Kill(this);
            // Kill(true) completes the pulse sequence before killing it.
            seq.Kill(true);
            CVS_MixUp = null;
        }
    }
}
