using DG.Tweening;
using UnityEngine;

/// <summary>
/// Mana pickup from the "Mana" pool: appears over a random tile of the field, rises, gives its
/// mana and goes back to the pool.
/// </summary>
public class Mana : MonoBehaviour
{
    const int MANA = 10;
    const float RISE_TIME = 2f;

    public void Init()
    {
        Transform grounds = MN_Layer.Instance.DragonGrounds;
        Transform tile = grounds.GetChild(Random.Range(0, grounds.childCount));
        transform.position = new Vector3(tile.position.x, 1f, tile.position.z);

        transform.DOMoveY(3f, RISE_TIME).OnComplete(() =>
        {
            MN_Data.Instance.SetMana(MANA);
            MN_ObjectPool.Instance.PushToPool("Mana", gameObject);
        });
    }
}
