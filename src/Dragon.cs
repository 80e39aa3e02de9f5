/*
 * Drives one placed attacker. Start seeds the cached transform, a 0.05 s tick and the animator,
 * and returns early when _no is above 50. UpdateTarget needs that state, and Init starts it as an
 * endless coroutine. Each tick it rebuilds _ad from _ad_, the upgrade level for _type and
 * _totemAd. It then keeps or replaces _target from MN_Data.Instance._enemyList and yaw-turns
 * toward it. Atk hands the target to _atkParticle and raises the "AtkIng" animator flag.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

public class Dragon : MonoBehaviour
{
    public int _no;
    public int _ad;
    public int _ad_;
    public float _totemAd;
    public int _star;
    public float _range;
    public float _speed;
    public Transform _target;
    public eParticle_Type _type;
    private float _time;
    public AtkParticle _atkParticle;
    public Animator _ani;
    public AudioSource _audio;
    private bool _init;
    private float _frameTime;
    private Transform _transform;
    public DragonGround DragonGround;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();
        // The stored effect volume is halved: with the default 0.5 the source plays at 0.25.
        _audio.volume = 0.5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", 0.5f);
        // The sound plays only while the UI canvas is active; otherwise it stays silent.
        if (MN_Layer.Instance.CVS_UI.gameObject.activeSelf)
        {
            _audio.Play();
        }
    }

    public void GroundCheck()
    {
        if (DragonGround != null)
        {
            DragonGround.OffMixUi();
        }
    }

    public void OnDragonDestroy()
    {
        // Going through the DragonGround setter also writes -1 to that tile's saved slot on map
        // index 2. DragonGround must be set here, because this line does not check for null as
        // GroundCheck does.
        DragonGround._targetDragon = null;
        Destroy(gameObject);
    }
    
    public void SetSpeed(float speed)
    {
        // Returning early when the animator already has this speed avoids resetting the particle
        // speed every tick.
        if (_ani.GetFloat("speed") == speed)
        {
            return;
        }
        
        _ani.SetFloat("speed", speed);
        // At the base speed the particle gets 0.2. Any other value, such as the +0.5 passed in
        // double-speed mode, gets 0.1.
        if (speed == _speed)
        {
            _atkParticle._speed = 0.2f;
        }
        else
        {
            _atkParticle._speed = 0.1f;
        }
    }
    private void Start()
    {
        // Units numbered above 50 skip this setup, so _transform and _frameTime stay unset for
        // them.
        if (_no > 50)
        {
            return;
        }
        
        _ad_ = _ad;
        _transform = transform;
        // This is the coroutine's tick length, and it also sets the turning step below.
        _frameTime = 0.05f;
        _ani.SetTrigger("Init");
        _totemAd = 1f;
        _ani.SetFloat("speed", _speed);
    }

    public void Init()
    {
        // UpdateTarget reads _transform, _frameTime and _ad_, which Start sets, so Start must
        // already have run.
        StartCoroutine(nameof(UpdateTarget));
    }

    private IEnumerator UpdateTarget()
    {
        while (true)
        {
            if (MN_Data.Instance._speedx2)
            {
                SetSpeed(_speed + 0.5f);
            }
            else
            {
                SetSpeed(_speed);
            }

            
            int upgrade = MN_Data.Instance.DragonUpgradeData[(int) _type];
            if (upgrade == 0)
            {
                // _ad is rebuilt from _ad_ every tick, so neither the upgrade nor the totem
                // multiplier compounds.
                _ad = _ad_;
            }
            else
            {
                // The bonus is truncated before it is multiplied. For _ad_ = 100 and upgrade 3:
                // (int)5 * 3 = 15, giving 115. For _ad_ = 19 the bonus is (int)0.95 = 0, so
                // upgrades add nothing.
                _ad = _ad_ + (int) (_ad_ * 0.05f) * upgrade;
            }

            _ad = (int)(_ad * _totemAd);
            // A target is dropped once it is deactivated or untagged; Enemy.ResetObject untags it
            // when it leaves play.
            if ((_target != null && !_target.gameObject.activeSelf) || (_target != null && _target.tag == "Untagged"))
            {
                _target = null;
            }

            _time += _frameTime;
            float shortestDistance = Mathf.Infinity;
            GameObject nearestEnemy = null;
            // This scan always runs, so nearestEnemy and shortestDistance are ready for whichever
            // branch needs a replacement.
            foreach (GameObject item in MN_Data.Instance._enemyList)
            {
                float distanceTo = Vector3.Distance(_transform.position, item.transform.position);
                if (distanceTo < shortestDistance)
                {
                    shortestDistance = distanceTo;
                    nearestEnemy = item;
                }
            }

            // A live current target is kept while it stays within _range. Otherwise the nearest
            // enemy in range replaces it, or attacking stops.
            if (_target != null && !_target.GetComponent<Enemy>()._die)
            {
                float dist = Vector3.Distance(_transform.position, _target.transform.position);
                if (dist < Mathf.Infinity)
                {
                    if (dist <= _range)
                    {
                        Atk();
                        Vector3 relativePos = _target.position - _transform.position;
                        Quaternion rotation = Quaternion.LookRotation(relativePos);
                        // The lerp factor is _frameTime * 10 = 0.5, so each tick turns halfway
                        // toward the target. Only the yaw is kept.
                        var cur = Quaternion.Lerp(transform.rotation, rotation, _frameTime * 10).eulerAngles;
                        _transform.rotation = Quaternion.Euler(0, cur.y, 0);
                    }
                    else if (nearestEnemy != null && shortestDistance <= _range)
                    {
                        _target = nearestEnemy.transform;
                        Atk();
                        Vector3 relativePos = _target.position - _transform.position;
                        Quaternion rotation = Quaternion.LookRotation(relativePos);
                        var cur = Quaternion.Lerp(transform.rotation, rotation, _frameTime * 10).eulerAngles;
                        _transform.rotation = Quaternion.Euler(0, cur.y, 0);
                    }
                    else
                    {
                        _target = null;
                        _ani.SetBool("AtkIng", false);
                    }
                }
            }
            else if (nearestEnemy != null && shortestDistance <= _range && _target == null)
            {
                _target = nearestEnemy.transform;
                Atk();
                Vector3 relativePos = _target.position - _transform.position;
                Quaternion rotation = Quaternion.LookRotation(relativePos);
                var cur = Quaternion.Lerp(transform.rotation, rotation, _frameTime * 10).eulerAngles;
                _transform.rotation = Quaternion.Euler(0, cur.y, 0);
            }
            else
            {
                _target = null;
                _ani.SetBool("AtkIng", false);
            }

            // The loop never exits; it ends only when the coroutine is stopped or the object is
            // destroyed.
            yield return new WaitForSeconds(_frameTime);
        }
    }
    private void Atk()
    {
        if (_target != null)
        {
            var enemy = _target.GetComponent<Enemy>();
            // A target that is already marked dead gets no particle and no attack flag.
            if (enemy._die)
            {
                return;
            }

            _atkParticle._target = _target;
            _ani.SetBool("AtkIng", true);
        }
    }

    private void OnDrawGizmosSelected() {
 
         Gizmos.color = Color.red;
         // Draws the attack radius in the editor when the object is selected.
         Gizmos.DrawWireSphere(transform.position, _range);
     }
}
