using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Skill marker on the field. Skill 1 pulls the enemies near it into a tornado for 5 s; skill 3
/// freezes them for 10 s (the enemies take their freeze damage themselves); then they are let go
/// and the marker hides.
/// </summary>
public class Skill : MonoBehaviour
{
    public int _no = 1;
    const float RANGE = 3f;

    public void OnSkill()
    {
        Vector3 center = transform.position;
        List<Enemy> caught = new List<Enemy>();

        foreach (GameObject item in MN_Data.Instance._enemyList)
        {
            Vector3 pos = item.transform.position;
            if (Vector3.Distance(new Vector3(pos.x, center.y, pos.z), center) > RANGE)
                continue;

            Enemy enemy = item.GetComponent<Enemy>();
            if (enemy._die)
                continue;

            if (_no == 1)
                enemy.SetTonado(new Vector3(center.x, pos.y, center.z));
            else
                enemy.SetFreeze(true);
            caught.Add(enemy);
        }

        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(_no == 1 ? 5f : 10f, () =>
        {
            foreach (Enemy enemy in caught)
            {
                if (enemy == null || !enemy.gameObject.activeSelf)
                    continue;
                if (_no == 1)
                    enemy.TonadoOff();
                else
                    enemy.SetFreeze(false);
            }
            gameObject.SetActive(false);
        });
    }
}
