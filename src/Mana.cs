using DG.Tweening;
using UnityEngine;

/// <summary>
/// Mana pickup from the "Mana" pool: appears over a random tile of the field, rises, gives its
/// mana and goes back to the pool.
/// </summary>
public class Mana : MonoBehaviour
{
    public int _mana = 10;
    public float _riseTime = 2f;

    public void Init()
    {
        Transform grounds = MN_Layer.Instance.DragonGrounds;
        Transform tile = grounds.GetChild(Random.Range(0, grounds.childCount));
        transform.position = new Vector3(tile.position.x, 1f, tile.position.z);

        transform.DOMoveY(3f, _riseTime).OnComplete(() =>
        {
            MN_Data.Instance.SetMana(_mana);
            MN_ObjectPool.Instance.PushToPool("Mana", gameObject);
        });
    }
}
