/*
 * Shows a per-skill cooldown. OnCoolTime marks the skill unavailable, empties the cool image and
 * starts a once-per-second coroutine that tweens the fill toward elapsed/CoolTime and shows the
 * remaining time. OffCoolTime restores a full image and sets CoolTimeCheck back to true, either
 * when elapsed reaches CoolTime or when the object is disabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cell_Skill : MonoBehaviour
{
    public int _no;          //SkillNo랑 같게
    private int startTime;
    public int CoolTime;

    public Image IMG_Cool;
    public Text TXT_Time;

    public int NeedMana;

    public bool CoolTimeCheck;

    void Awake()
    {
        CoolTimeCheck = true;
    }

    void OnDisable()
    {
        // The coroutine was started by name, so it can be stopped by name here.
        this.StopCoroutine("UpdateTime");
        OffCoolTime();
    }

    public void OnCoolTime()
    {
        CoolTimeCheck = false;
        // Set to -1 so the coroutine's first increment starts the count at 0 seconds.
        startTime = -1;
        IMG_Cool.fillAmount = 0;
        TXT_Time.gameObject.SetActive(true);
        this.StartCoroutine("UpdateTime");
    }

    public void OffCoolTime()
    {
        DOTween.Kill("UpdateSkillColl");
        TXT_Time.gameObject.SetActive(false);
        IMG_Cool.fillAmount = 1;
        CoolTimeCheck = true;
    }

    IEnumerator UpdateTime()
    {
        while (true)
        {
            // Counts whole seconds from 0, the first tick at once; with CoolTime 10 the fill goes
            // 0, 0.1, 0.2, ... and ends ten seconds later.
            startTime++;
            UpdateCoolTime();
            if (startTime >= CoolTime)
            {
                this.StopCoroutine("UpdateTime");
                OffCoolTime();
            }
            yield return new WaitForSeconds(1);
        }
    }
    void UpdateCoolTime()
    {
        //a에서 b로 변환(To - float a,float b,float duration)로 런마다 자연스럽게 변한다

        float fillAmount = (float)startTime / CoolTime;
        // Each tick tweens linearly over one second to the new fraction, so the fill moves
        // smoothly between ticks. The text shows CoolTime minus elapsed: with CoolTime 10, after
        // three ticks elapsed is 2 and it shows 8.
        DOTween.To(() => IMG_Cool.fillAmount, x => IMG_Cool.fillAmount = x, fillAmount, 1).SetEase(Ease.Linear).SetId("UpdateSkillColl");
        TXT_Time.text = Util.GetReplaceSecondsToTime(CoolTime - startTime, eTimeRegular.CLONE_HMS);
    }
}
