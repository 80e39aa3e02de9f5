/*
 * Drives a strip of draggable icons: an egg that becomes a dragon on a ground tile, and skill
 * icons. OnPointerDown picks the icon under the press into _selectObj. OnDrag moves it and, by
 * screen height, either previews a pooled egg on the field or shows a skill marker at the raycast
 * hit. OnEndDrag, or an app pause, settles the drop: it pays gold to hatch a dragon or mana to
 * cast skill 1 or 3, then clears the selection. Skill 2 and the batch-tile toggle work by click
 * instead of drag.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;


#region 드래그 적용
public class DragPick : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Icons hit-tested on each press, in order; index 0 is the egg icon, and _beforePosList holds
    /// each icon's rest position at the same index.
    /// </summary>
    public List<RectTransform> _pickList;
    public Transform _selectObj;
    /// <summary>
    /// Pooled egg preview shown over the field; it is kept between drags and set to null only once
    /// it hatches, so the next egg is popped fresh.
    /// </summary>
    GameObject _selectDragon;
    /// <summary>
    /// Press position, used to tell a click from a drag.
    /// </summary>
    Vector3 _beginPos;
    /// <summary>
    /// Ground under the visible egg preview; it is compared by object name to detect a move onto
    /// another ground.
    /// </summary>
    public Transform _selectGround;
    public Transform _TRS_Skill_1;
    public Transform _TRS_Skill_3;
    public Collider Coll_Skill;
    /// <summary>
    /// Egg price; only 100, 300 and 2700 map to a dragon tier in DragEndDragon.
    /// </summary>
    public int _needGold;
    /// <summary>
    /// The skill arrays share indexes: 0 is skill 1, 1 is skill 2, 2 is skill 3.
    /// </summary>
    public Cell_Skill[] _Cell_Skill;
    public RectTransform[] _RT_Skill;
    public CanvasGroup[] _CG_Skill;
    public Vector3[] _beforePosList;

    /// <summary>
    /// True from the first OnDrag with a selection until the drag ends; OnPointerClick ignores
    /// clicks while it is set.
    /// </summary>
    private bool _onDragObj;

    private void OnDisable()
    {
        _TRS_Skill_1.gameObject.SetActive(false);
        _TRS_Skill_3.gameObject.SetActive(false);
    }

    public void OnDrag(PointerEventData pos)
    {
        // The camera is told about every drag, even when no icon is selected.
        HCamera.Instance.OnDragSceneObject();
        if (_selectObj == null)
        {
            return;
        }
        _onDragObj = true;
        // Icons are told apart by name: any name containing "Egg" takes the dragon path and
        // everything else is a skill; the skill collider is on only while a skill is dragged.
        if (_selectObj.name.Contains("Egg"))
        {
            Coll_Skill.enabled = false;
            DragonDrag(pos);
        }
        else
        {
            Coll_Skill.enabled = true;
            SkillDrag(pos);
        }
    }

    void DragonDrag(PointerEventData pos)
    {
        // The icon follows the pointer in screen space, and y sets the mode. Below 90 the preview
        // is off. From 90 up to 120 the icon shrinks over the tray. Above 120 the egg is placed on
        // the field. At exactly 120 neither band runs and nothing changes.
        Vector3 screenPos = new Vector3(pos.position.x, pos.position.y, _selectObj.position.z);
        Cell_Drag cellDrag = _selectObj.GetComponent<Cell_Drag>();
        float endPos = 120;
        float originPos = 90;

        _selectObj.position = screenPos;

        if (screenPos.y < originPos && _selectDragon != null)
        {
            _selectDragon.SetActive(false);
            _selectObj.localScale = Vector3.one;
        }

        if (originPos <= screenPos.y && screenPos.y < endPos)
        {
            // Scale falls linearly with height: y 105 gives (120-105)/30 = 0.5, while y 115 gives
            // 0.17, which is clamped to 0.3.
            float scale = (endPos - screenPos.y)/ (endPos - originPos);
            if (scale < 0.3f) scale = 0.3f;
            _selectObj.localScale = new Vector3(scale, scale, scale);
            cellDrag.PN_Cell.SetActive(true);
            cellDrag.PN_Info.SetActive(false);
            if (_selectDragon != null)
            {
                _selectDragon.SetActive(false);
            }
        }
        else if (screenPos.y > endPos)
        {
            MN_Touch.Instance.OnBatchTiles();
            _selectObj.localScale = new Vector3(1, 1, 1);
            cellDrag.PN_Cell.SetActive(false);
            cellDrag.PN_Info.SetActive(true);
            // The info panel shows the price as a negative, for example "-100".
            cellDrag.TXT_Price.text = string.Format("-{0}", _needGold);

            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                DragonGround dragonGround = hit.transform.GetComponent<DragonGround>();
                // A hit without a FieldController returns at once, leaving the preview and
                // _selectGround as they were.
                if (hit.transform.GetComponent<FieldController>() == null)
                {
                    return;
                }
                Field field = hit.transform.GetComponent<FieldController>().Field;
                
                // Placement needs a DragonGrounds-tagged object with no dragon linked, on a field
                // tile that IsBatchTile accepts; any other hit hides the preview and forgets the
                // ground.
                if (hit.transform.CompareTag("DragonGrounds") && dragonGround._targetDragon == null && field.TileNo.IsBatchTile())
                {
                    // A hidden or missing preview is placed by OnEgg; a visible one moves only
                    // when the hit ground's name differs from _selectGround, which it then
                    // records.
                    if (_selectDragon == null || _selectDragon.activeSelf == false)
                    {
                        OnEgg(field);
                        
                    }
                    else if(_selectGround == null || _selectGround.name.CompareTo(hit.transform.name) != 0)
                    {
                        _selectDragon.SetActive(true);
                        _selectDragon.transform.SetParent(MN_Layer.Instance._dragons);
                        _selectDragon.transform.position = field.CfgField.Pos;
                        // Height is PosYNo * 0.2; for example, PosYNo 3 puts the egg at y 0.6.
                        _selectDragon.transform.position = new Vector3(_selectDragon.transform.position.x, field.PosYNo * 0.2f, _selectDragon.transform.position.z);
                        _selectGround = hit.transform;
                    }
                }
                else
                {
                    _selectGround = null;
                    cellDrag.PN_Info.SetActive(false);
                    if (_selectDragon != null)
                    {
                        _selectDragon.SetActive(false);
                    }
                }
            }
            else
            {
                // A ray that hits nothing hides the preview only when a preview exists.
                if(_selectDragon != null)
                {
                    _selectGround = null;
                    cellDrag.PN_Info.SetActive(false);
                    _selectDragon.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Spawns totem number totemNo on the field at three times its rest height and tweens it down
    /// over 1 s: PosYNo 2 falls from 1.2 to 0.4. It links to the DragonGround on _selectGround, so
    /// _selectGround must be set before the call.
    /// </summary>
    public void OnTotem(Field csField, int totemNo)
    {
        GameObject dragon = Instantiate(MN_Data.Instance.Totem[totemNo]); // 드래곤 생성

        dragon.transform.position = csField.CfgField.Pos;                                                
        dragon.transform.position = new Vector3(dragon.transform.position.x, csField.PosYNo * 0.2f * 3f, dragon.transform.position.z);
        dragon.transform.DOMoveY(csField.PosYNo * 0.2f, 1f);

        Dragon dragonEntity = dragon.GetComponent<Dragon>();
        DragonGround dragonGround = _selectGround.GetComponent<DragonGround>();

        dragonGround._targetDragon = dragonEntity;                                      //드래곤과 그라운드 연결
        dragonEntity.DragonGround = dragonGround;                                       //드래곤과 그라운드 연결

        MN_Data.Instance._myDragonList.Add(dragonEntity);                               //내 드래곤에 리스트

    }

    public void OnEgg(Field csField)
    {        

        // The pool is used once per egg; later calls reuse _selectDragon and only move and show
        // it.
        if (_selectDragon == null)
        {
            GameObject egg = Singleton<MN_ObjectPool>.Instance.PopFromPool("Egg", null);
            egg.GetComponent<Animator>().Play("Egg"); //알의 애니메이션 초기화
            _selectDragon = egg;
        }

        _selectDragon.SetActive(true);
        _selectDragon.transform.position = csField.CfgField.Pos;                                                     //위치 설정
        _selectDragon.transform.position = new Vector3(_selectDragon.transform.position.x, csField.PosYNo * 0.2f , _selectDragon.transform.position.z);
    }

    public void DragEndDragon() //알이 생성된 상태에서 땠을때
    {
        // Hatching needs a visible preview on a recorded ground. The ground must still be empty
        // and the gold must cover _needGold; otherwise a toast shows the price and the egg hides.
        if (_selectDragon != null && _selectGround != null && _selectDragon.activeSelf)
        {
            DragonGround dragonGround = _selectGround.GetComponent<DragonGround>();

            if (dragonGround._targetDragon == null && MN_Data.Instance._userGold >= _needGold)
            {
                GameObject dragonPrefab = null;
                // Price picks the dragon tier; any other _needGold leaves dragonPrefab null. Each tier
                // list must hold at least five entries, since Random.Range(0, 5) returns 0 to 4.
                if (_needGold == 100)
                {
                    dragonPrefab = MN_Data.Instance._dragon1List[UnityEngine.Random.Range(0, 5)];
                }
                else if (_needGold == 300)
                {
                    dragonPrefab = MN_Data.Instance._dragon2List[UnityEngine.Random.Range(0, 5)];
                }
                else if(_needGold == 2700)
                {
                    dragonPrefab = MN_Data.Instance._dragon4List[UnityEngine.Random.Range(0, 5)];
                }

                // The dragon spawns at the egg's spot, turned 90 degrees about y, under the
                // dragons layer.
                GameObject newDragon = Instantiate(dragonPrefab, _selectDragon.transform.position, Quaternion.Euler(0,90,0)); // 드래곤 생성
                newDragon.transform.SetParent(MN_Layer.Instance._dragons);

                Dragon dragon = newDragon.GetComponent<Dragon>();

                // Ground and dragon are linked both ways, so later drops onto this ground fail the
                // _targetDragon check.
                dragon.DragonGround = dragonGround;
                dragonGround._targetDragon = dragon; //드래곤과 그라운드 연결

                MN_Data.Instance._myDragonList.Add(dragon);

                MN_Data.Instance.MissionDragonAdd(dragon._no);

                MN_Data.Instance.SetGold(-_needGold);

                // The egg plays its Hatch trigger and is released from _selectDragon before
                // DragonMixCheck runs.
                _selectDragon.GetComponent<Animator>().SetTrigger("Hatch");

                _selectDragon = null;               
                MN_Data.Instance.DragonMixCheck(dragon._no);

            }
            else
            {
                MN_Layer.Instance.ShowToast(string.Format(MN_Data.Instance.GetLangText("drgon_price_desc"), _needGold));
                _selectDragon.SetActive(false);              
            }
        }
        else
        {
            if(_selectDragon)
                _selectDragon.SetActive(false);
        }
        
        
        // Whatever the outcome, the egg icon returns to its rest position, and both the selection
        // and the ground are cleared.
        if (_selectObj != null)
        {
            Cell_Drag cellDrag = _selectObj.GetComponent<Cell_Drag>();
            cellDrag.PN_Cell.SetActive(true);
            cellDrag.PN_Info.SetActive(false);
            _selectObj.position = _beforePosList[0];
            _selectObj = null;
        }
        _selectGround = null;
    }


    /// <summary>
    /// A Cell_Skill._no of 1 drives marker 1; any other number drives marker 3.
    /// </summary>
    private void SkillDrag(PointerEventData pos)
    {
        Vector3 screenPos = new Vector3(pos.position.x, pos.position.y, _selectObj.position.z);

        Transform skillObject;
        if (_selectObj.GetComponent<Cell_Skill>()._no == 1) skillObject = _TRS_Skill_1;
        else skillObject = _TRS_Skill_3;

        float endPos = 120;

        _selectObj.position = screenPos;

        // Above y 120 the icon hides and the marker stands in for it; below that, the reverse.
        if (screenPos.y > endPos)
        {
            _selectObj.gameObject.SetActive(false);
            skillObject.gameObject.SetActive(true);
        }
        else
        {
            _selectObj.gameObject.SetActive(true);
            skillObject.gameObject.SetActive(false);
        }
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit hit;

        // The marker follows the raycast hit; with no hit it keeps its last spot.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            skillObject.position = hit.point;
        }

    }

    /// <summary>
    /// Costs a fixed 40 mana and sets _speedx2 for the 15 s the bar takes to shrink to zero, while
    /// a 0.5 s fade-in shows the bar; the tween's completion clears the flag.
    /// </summary>
    public void OnSkill2()
    {
        if (MN_Data.Instance._userMana >= 40)
        {
            MN_Data.Instance.SetMana(-40);
            _Cell_Skill[1].OnCoolTime();
            _CG_Skill[1].alpha = 0;
            _RT_Skill[1].localScale = Vector3.one;
            DOTween.To(() => _CG_Skill[1].alpha, x => _CG_Skill[1].alpha = x, 1, 0.5f);
            _RT_Skill[1].DOScaleX(0, 15).SetEase(Ease.Linear).OnComplete(() =>
            {
                _CG_Skill[1].alpha = 0;
                MN_Data.Instance._speedx2 = false;
            });
            MN_Data.Instance._speedx2 = true;
        }
        else
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("need_mana"));
        }

        _selectObj = null;
    }

    /// <summary>
    /// Returns icon 1 to its rest spot at scale 1.1. With enough mana it casts only if the marker
    /// was shown, which means the drop was above y 120; with too little mana the marker hides and a
    /// toast shows.
    /// </summary>
    void OnSkill1()
    {
        _selectObj.gameObject.SetActive(true);
        _selectObj.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        _selectObj.position = _beforePosList[1];
        if (MN_Data.Instance._userMana >= _Cell_Skill[0].NeedMana)
        {
            if (_TRS_Skill_1.gameObject.activeSelf)
            {
                _TRS_Skill_1.GetComponent<Skill>().OnSkill();
                MN_Data.Instance.SetMana(-_Cell_Skill[0].NeedMana);
                _Cell_Skill[0].OnCoolTime();
                _CG_Skill[0].alpha = 0;
                _RT_Skill[0].localScale = Vector3.one;
                DOTween.To(() => _CG_Skill[0].alpha, x => _CG_Skill[0].alpha = x, 1, 0.5f);
                _RT_Skill[0].DOScaleX(0, 5).SetEase(Ease.Linear).OnComplete(()=> _CG_Skill[0].alpha = 0);
            }
        }
        else
        {
            _TRS_Skill_1.gameObject.SetActive(false);
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("need_mana"));
        }

        _selectObj = null;
    }

    /// <summary>
    /// Same flow as OnSkill1, but for skill 3: it uses index 2 and a 10 s bar instead of 5 s.
    /// </summary>
    void OnSkill3()
    {
        _selectObj.gameObject.SetActive(true);
        _selectObj.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        _selectObj.position = _beforePosList[2];

        if (MN_Data.Instance._userMana >= _Cell_Skill[2].NeedMana)
        {
            if (_TRS_Skill_3.gameObject.activeSelf)
            {
                _TRS_Skill_3.GetComponent<Skill>().OnSkill();
                MN_Data.Instance.SetMana(-_Cell_Skill[2].NeedMana);
                _Cell_Skill[2].OnCoolTime();
                _CG_Skill[2].alpha = 0;
                _RT_Skill[2].localScale = Vector3.one;
                DOTween.To(() => _CG_Skill[2].alpha, x => _CG_Skill[2].alpha = x, 1, 0.5f);
                _RT_Skill[2].DOScaleX(0, 10).SetEase(Ease.Linear).OnComplete(() => _CG_Skill[2].alpha = 0);

            }
        }
        else
        {
            _TRS_Skill_3.gameObject.SetActive(false);
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("need_mana"));
        }


        _selectObj = null;
    }

    public void OnEndDrag(PointerEventData data)
    {
        ObjectEndDrag();
    }

    /// <summary>
    /// Runs both on drag end and on pause; with no selection, only _onDragObj is reset.
    /// </summary>
    void ObjectEndDrag()
    {
        _onDragObj = false;
        if (_selectObj == null)
        {
            return;
        }
        Coll_Skill.enabled = false;
        MN_Touch.Instance.OffBatchTiles();

        if (_selectObj.name.Contains("Egg"))
        {
            // 0.8 matches the egg icon's rest scale set by OffBatchTiles.
            _selectObj.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            DragEndDragon();
        }
        else if (_selectObj.GetComponent<Cell_Skill>()._no == 1)
        {
            OnSkill1();
        }
        else
        {
            OnSkill3();
        }
    }

    /// <summary>
    /// Going to the background settles any drag as a drop, so a held egg or skill does not stay
    /// mid-drag.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus )
        {
            ObjectEndDrag();
        }
    }

    /// <summary>
    /// Hides both markers and snaps every icon back; _beforePosList needs at least as many entries
    /// as _pickList.
    /// </summary>
    void IconReset()
    {
        _TRS_Skill_1.gameObject.SetActive(false);
        _TRS_Skill_3.gameObject.SetActive(false);
        for (int i = 0; i < _pickList.Count; i++)
        {
            _pickList[i].position = _beforePosList[i];
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
    }

    public void OffBatchTiles()
    {
        MN_Touch.Instance.OffBatchTiles();
        // 0.8 is the egg icon's rest scale, and 0.9 marks the batch tiles as shown.
        _pickList[0].DOScale(new Vector3(0.8f,0.8f,0.8f), 0.2f);
    }

    public void OnPointerClick(PointerEventData data)
    {
        // A click counts only when no drag ran and the pointer moved at most 25 px since the
        // press.
        if(_onDragObj == true)
        {
            return;
        }
        if(Vector3.Distance(_beginPos, data.position) > 25)
        {
            return;
        }

        // Skill 2 casts on click when its cooldown allows.
        if (RectTransformUtility.RectangleContainsScreenPoint(_Cell_Skill[1].GetComponent<RectTransform>(), data.position) && _Cell_Skill[1] != null && _Cell_Skill[1].CoolTimeCheck)
        {
            OnSkill2();
        }

        // Clicking the egg icon toggles the batch tiles; clicking anywhere else hides them.
        if (RectTransformUtility.RectangleContainsScreenPoint(_pickList[0], data.position))
        {
            if(MN_Touch.Instance.isBatchTile == true)
            {
                OffBatchTiles();
            }
            else
            {
                MN_Touch.Instance.OnBatchTiles();
                _pickList[0].DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
            }

        }
        else
        {
            if(MN_Touch.Instance.isBatchTile == true)
            {
                OffBatchTiles();
            }
        }
    }

    /// <summary>
    /// Skill icons still cooling down, or lacking Cell_Skill, cannot be picked; the egg icon always
    /// can. A press on no pickable icon picks nothing.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        // Each press clears the previous selection first.
        _beginPos = data.position;
        _selectObj = null;

        foreach (RectTransform pick in _pickList)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(pick, data.position))
            {
                if (!pick.name.Contains("Egg"))
                {
                    Cell_Skill skill = pick.GetComponent<Cell_Skill>();
                    if (skill == null || skill.CoolTimeCheck == false) return;
                }
                MN_Sound.Instance.PlayEffect("DM-CGS-21");
                _selectObj = pick;
                break;
            }
        }
    }

}
#endregion
