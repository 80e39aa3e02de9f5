/*
 * Pooled projectile that flies toward _target and reports a hit through Enemy.HpUpdate. It then
 * shrinks its shot and returns to the pool under a key derived from _type. Seek sets the target
 * and sizes the shot by _star. DestroyParticle restores the scale OnEnable captured.
 */
using DG.Tweening;
using obsavia;
using UnityEngine;
using UnityEngine.UI;

public class Fire : MonoBehaviour
{
    public float _speed = 9f;
    public Transform _target;
    public GameObject _shot;
    private bool _end;
    public eParticle_Type _type;
    public int _ad;
    public int _star;

    private Vector3 shotScale;
    
    
    public void Seek(Transform target)
    {
        _target = target;
        // Stars 1 and 2 both use 0.3, 3 uses 0.4 and 4 uses 0.45; any other value keeps the
        // current scale.
        switch (_star)
        {
            case 1:
                _shot.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                break;
            case 2:
                _shot.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                break;
            case 3:
                _shot.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                break;
            case 4:
                _shot.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
                break;
        }
    }

    private void OnEnable()
    {
        shotScale = _shot.transform.localScale;
    }


    private void Update()
    {
        // _end stops movement and any second hit while the shot shrinks.
        if (_end)
        {
            return;
        }
        if (_target == null)
        {
            DestroyParticle();
            return;
        }

        Vector3 dir = _target.position - transform.position;
        float distancePerFrame = _speed * Time.deltaTime;

        // A hit counts once the gap is within one frame's step, which prevents overshoot. At speed
        // 9 and 0.02 s, any gap up to 0.18 hits.
        if (dir.magnitude <= distancePerFrame)
        {
            HitTarget();
            return;
        }

        transform.Translate(dir.normalized * distancePerFrame, Space.World);
    }

    private void HitTarget()
    {
        if (_target == null)
        {
            DestroyParticle();
            return;
        }

        _end = true;
        _target.GetComponent<Enemy>().HpUpdate(_ad, _type);
        _shot.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
        {
            DestroyParticle();
        });
    }

    private void DestroyParticle()
    {
        _end = false;
        _target = null;
        transform.position = Vector3.zero;
        // Restoring the captured scale undoes both the Seek size and the shrink to zero before
        // reuse.
        _shot.transform.localScale = shotScale;
        MN_ObjectPool.Instance.PushToPool(MN_Data.Instance.ReplaceParticleType(_type), this.gameObject);
    }
}
