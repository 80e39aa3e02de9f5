/*
 * Runs one pooled enemy along MN_Data.Instance._wavePoints, with slow, freeze, tornado and shield
 * states layered on its movement. Damage lowers _hp at once and queues the new value. _die
 * therefore flips right away, which lets attackers stop targeting it. HpUpdate later takes one
 * queued value to redraw the bar, and on reaching zero it drops gold and calls Die. Die removes
 * the enemy from the shared list, and ResetObject pools it, or destroys it for a boss. Init must
 * reset every field before each reuse.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using obsavia;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour
{
    public int _no;
    public int _hp_;
    public int _hp;
    public int _gold;
    public float _speed;
    public float _defence;
    private float slowSpeed;
    public Vector3 _target;
    private int _targetIndex;
    public MeshRenderer _hpRender;
    public Material[] _colorList;
    private float _thunderRange = 2f;
    private float _hpScale;
    public bool _die;
    public bool _die2;
    public GameObject thunderParticle;
    /// <summary>
    /// Holds the hp after each Damage call, in order, until HpUpdate takes it for the bar.
    /// </summary>
    public Queue<int> _queue = new Queue<int>();
    public GameObject ShieldEffect;
    private bool shieldActive;
    public Animator _ani;
    public bool Tonado;
    public Vector3 TonadoTarget;
    public bool isBoss;
    public GameObject SlowEffect;
    public GameObject Skill3Effect;
    public bool _freeze;
    private float _time;
    public SkinnedMeshRenderer _mesh;

    public void SetFreeze(bool freeze)
    {
        if (_freeze == freeze)
        {
            return;
        }

        _freeze = freeze;
        // Starting _time at 1 makes the first freeze tick fire on the next Update, since 1 ≥ 0.35.
        _time = 1f;
        Skill3Effect.SetActive(freeze);
    }
    
    public void SlowSpeed(bool check)
    {
        SlowEffect.SetActive(check);
        if (check)
        {
            // The factor multiplies into every movement step, so slowed enemies move at half
            // speed.
            slowSpeed = 0.5f;
        }
        else
        {
            slowSpeed = 1f;
        }
    }

    public void TonadoOff()
    {
        // The base speed is fixed here, so Init gives every enemy 1.5 whatever the inspector
        // holds.
        _speed = 1.5f;
        Tonado = false;
        TonadoTarget = Vector3.zero;
    }
    public void SetTonado(Vector3 Target)
    {
        _speed = 0.8f;
        Tonado = true;
        TonadoTarget = Target;
    }

    public void ShieldActive(bool active)
    {
        if (active)
        {
            shieldActive = true;
            ShieldEffect.SetActive(true);
            ShieldEffect.transform.localScale = Vector3.zero;
            // The shield grows from 0 to 0.3 over 0.5 s. Turning it off shrinks it first and only
            // then deactivates it.
            ShieldEffect.transform.DOScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f);
        }
        else if (ShieldEffect.activeSelf && shieldActive)
        {
            shieldActive = false;
            ShieldEffect.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                ShieldEffect.SetActive(false);
            });
        }
    }
    private void Awake()
    {
        _defence = 0.5f;
        slowSpeed = 1f;
        // The full-health bar width, captured once; HpUpdate scales it down by the hp fraction.
        _hpScale = _hpRender.transform.localScale.x;
    }

    private void Start()
    {
        thunderParticle = Resources.Load("ETF_M_Thunder") as GameObject;
    }
    public void Init()
    {
        if (_no != 99)
        {
            // Enemy 99 skips the walk animation here and the death animation in Die.
            _ani.SetBool("Init2",true); // 이동
        }
        SlowSpeed(false);
        TonadoOff();
        if (!isBoss)
        {
            // The material is chosen by stage band: stage 23 uses index 2.
            _mesh.material = MN_Res.Instance.GetEnemyMaterial(MN_Layer.Instance.CVS_UI._stage / 10);
        }
        _freeze = false;
        Skill3Effect.SetActive(false);
        _time = 0;
        _queue.Clear();
        _die2 = false;
        _die = false;
        tag = "Enemy";
        _targetIndex = 0;
        _hpRender.material = _colorList[2];
        _hpRender.gameObject.SetActive(true);
        _hpRender.transform.localScale = new Vector3(_hpScale,_hpRender.transform.localScale.y,_hpRender.transform.localScale.z);
        // The enemy starts on point 0 and targets it, so the first two arrivals target points 0
        // and 1 (see GetNextWavePoint).
        _target = MN_Data.Instance._wavePoints[_targetIndex].Pos;
        transform.position = MN_Data.Instance._wavePoints[0].Pos;
        if (isBoss)
        {
            ShieldActive(true);
        }
    }

    public void Damage(int ad)
    {
        _hp -= ad;
        _queue.Enqueue(_hp);
        if (_hp <=0)
        {
            // _die marks death at once; _die2 marks that the death has been processed.
            _die = true;
        }
    }

    public void HpUpdate(int ad, eParticle_Type adType)
    {
        if (_die2)
        {
            return;
        }
        if (_queue.Count <= 0)
        {
            return;
        }
        var value = _queue.Dequeue();
        // Colours change when the queued hp falls strictly between 30% and 60%, or below 30%, and
        // either change drops the shield. With _hp_ = 1000: 500 gives colour 0, 200 gives colour
        // 1, and exactly 600 changes nothing.
        if ((_hp_ * 0.6f > value && _hp_ * 0.3f < value) && _hpRender.sharedMaterial != _colorList[0])
        {
            ShieldActive(false);
            _hpRender.material = _colorList[0];
        }
        else if (_hp_ * 0.3f > value && _hpRender.sharedMaterial != _colorList[1])
        {
            ShieldActive(false);
            _hpRender.material = _colorList[1];
        }

        // The bar shrinks in proportion: 250 of 1000 leaves it a quarter wide.
        float amount = (float)value / _hp_;
        _hpRender.transform.localScale = new Vector3(_hpScale * amount,_hpRender.transform.localScale.y,_hpRender.transform.localScale.z);
        if (value <= 0)
        {
            // Setting _die2 first stops later queued values, and Update, from acting on the dead
            // enemy.
            _die2 = true;

            GameObject _goldObj = Singleton<MN_ObjectPool>.Instance.PopFromPool("CVS_Gold");
            CVS_Gold go = _goldObj.GetComponent<CVS_Gold>();
            go._dragonPos = transform;
            go._gold = _gold;
            go.MakeUI();
            Die();
        }
    }
    
    void Update()
    {
        if (_die2)
        {
            return;
        }
        if (_freeze)
        {
            _time += Time.deltaTime;
            if (_time >= 0.35f)
            {
                // A freeze tick deals 3% of max hp every 0.35 s: 30 for 1000 hp, or (int)7.5 = 7
                // for a boss.
                int damage = (int) (_hp_ * 0.03f);
                if (isBoss)
                {
                    damage = (int) (damage * 0.25f);
                }
                Damage(damage);
                HpUpdate(damage,eParticle_Type.Blue);
                
                GameObject CriGo = Singleton<MN_ObjectPool>.Instance.PopFromPool("CVS_Critical");
                CVS_Critical CriUi = CriGo.GetComponent<CVS_Critical>();
                CriUi._dragonPos = transform;
                CriUi._ad = damage;
                CriUi._adType = eParticle_Type.Blue;
                CriUi.MakeUI();
                _time = 0;
                // A tick that kills ends the enemy here: it neither moves on nor escapes.
                if (_die2)
                {
                    return;
                }
            }

            // While frozen the enemy moves at a fixed 0.5 times the slow factor, ignoring _speed.
            if (Tonado)
            {
                Vector3 dir = TonadoTarget - transform.position;
                transform.Translate(dir.normalized * (0.5f * slowSpeed) * Time.deltaTime, Space.World);
                
                Vector3 relativePos = _target - transform.position;
                Quaternion rotation = Quaternion.LookRotation(relativePos);
                var cur = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 10).eulerAngles; // eulerAngles 오일러각을 통해 Y 각도 바꿔주기
                transform.rotation = Quaternion.Euler(15, cur.y, 0);
            }
            else
            {
                Vector3 dir = _target - transform.position;
                transform.Translate(dir.normalized * (0.5f * slowSpeed) * Time.deltaTime, Space.World);
                
                Quaternion rotation = Quaternion.LookRotation(dir);
                Vector3 cur = Quaternion
                    .Lerp(transform.rotation, rotation, Time.deltaTime * 10)
                    .eulerAngles; // eulerAngles 오일러각을 통해 Y 각도 바꿔주기
                transform.rotation = Quaternion.Euler(15, cur.y, 0);
                // Waypoints advance only outside a tornado.
                if (Vector3.Distance(transform.position, _target) <= 0.1f)
                {
                    GetNextWavePoint();
                }
            }

            return;
        }
        
        
        // A tornado pulls the enemy toward TonadoTarget while it still faces its waypoint.
        // Waypoint progress pauses until TonadoOff.
        if (Tonado)
        {
            Vector3 dir = TonadoTarget - transform.position;
            transform.Translate(dir.normalized * (_speed * slowSpeed) * Time.deltaTime, Space.World);
            
            Vector3 relativePos = _target - transform.position;
            Quaternion rotation = Quaternion.LookRotation(relativePos);
            var cur = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 10).eulerAngles; // eulerAngles 오일러각을 통해 Y 각도 바꿔주기
            transform.rotation = Quaternion.Euler(15, cur.y, 0);
        }
        else
        {
            Vector3 dir = _target - transform.position;
            transform.Translate(dir.normalized * (_speed * slowSpeed) * Time.deltaTime, Space.World);
            
            Quaternion rotation = Quaternion.LookRotation(dir);
            Vector3 cur = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 10)
                .eulerAngles; // eulerAngles 오일러각을 통해 Y 각도 바꿔주기
            transform.rotation = Quaternion.Euler(15, cur.y, 0);
            if (Vector3.Distance(transform.position, _target) <= 0.1f)
            {
                GetNextWavePoint();
            }
        }

    }
    private void GetNextWavePoint()
    {
        // Reaching the last point leaves _targetIndex equal to Count, so the next arrival ends the
        // walk here.
        if (_targetIndex >= MN_Data.Instance._wavePoints.Count)
        {
            if (isBoss)
            {
                if (MN_Data.Instance._userHp > 0) // 보스가 도착하면 플레이어 체력 -5
                {
                    // A boss that escapes costs 5 player hp and other enemies cost 1, only while
                    // the player still has hp.
                    MN_Data.Instance.SetHp(-5);
                }
            }
            else
            {
                if (MN_Data.Instance._userHp > 0)
                {
                    MN_Data.Instance.SetHp(-1);
                }
            }
            Die(true);
            GameObject _goldObj = Singleton<MN_ObjectPool>.Instance.PopFromPool("CVS_Gold");
            CVS_Gold go = _goldObj.GetComponent<CVS_Gold>();
            go._dragonPos = transform;
            // An escape still pays a third of the gold, using integer division: 10 gives 3.
            go._gold = _gold / 3;
            go.MakeUI();
            
            return;
        }

        // The post-increment reads the current point, then advances the index.
        _target = MN_Data.Instance._wavePoints[_targetIndex++].Pos;
    }
    
    private void OnDrawGizmosSelected() {
 
         Gizmos.color = Color.red;
         Gizmos.DrawWireSphere(transform.position, _thunderRange);
     }

    public void Thunder(int damage, int idx, List<GameObject> chain, eParticle_Type type = eParticle_Type.White)
    {
        // Hop 4 only takes damage and stops. Starting from 0, the chain can reach at most five
        // enemies, each hop delayed by 0.05 s times its index.
        if (idx >= 4)
        {
            Damage(damage);
            HpUpdate(damage,type);
            return;
        }
        idx++;
        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(idx * 0.05f, () =>
        {
            Damage(damage);
            HpUpdate(damage,type);

            GameObject closestTarget = null;
            // The shared chain list grows across hops, so an enemy already hit is never hit twice
            // in one chain.
            List<GameObject> list = MN_Data.Instance._enemyList;
            float shortestDistance = Mathf.Infinity;

            // 가장 가까운 적 찾기
            foreach (GameObject item in list)
            {
                bool contain = false;
                foreach (GameObject hit in chain)
                {
                    if (hit == item)
                    {
                        contain = true;
                        break;
                    }
                }
                // The current enemy is excluded by reference because the caller need not have put
                // it in the chain.
                if ((item != null && item == this.gameObject) || contain)
                {
                    continue;
                }
                var distanceTo = Vector3.Distance(transform.position, item.transform.position);
                if (distanceTo < shortestDistance)
                {
                    shortestDistance = distanceTo;
                    closestTarget = item;
                }
            }

            // 적중
            if (closestTarget != null && shortestDistance <= _thunderRange)
            {
                chain.Add(closestTarget);
                GameObject bolt = Singleton<MN_ObjectPool>.Instance.PopFromPool(MN_Data.Instance.ReplaceParticleType(eParticle_Type.White));
                bolt.transform.position = this.transform.position;
                bolt.SetActive(true);

                Vector3 relativePos = closestTarget.transform.position - bolt.transform.position;
                Quaternion rotation = Quaternion.LookRotation(relativePos); // 타겟의 위치 결정
                bolt.transform.rotation = rotation;
                // The bolt's size scales with the gap: 4 units gives 1.4.
                bolt.GetComponent<ParticleSystem>().startSize = Vector3.Magnitude(relativePos) * 0.35f;
                closestTarget.GetComponent<Enemy>().Thunder(damage,idx,chain,type);
            }
        });
    }
    
    private void Die(bool Delay = false)
    {
        // Removing the enemy first takes it out of dragon and thunder searches. It also makes the
        // list count in ResetObject reflect this death.
        MN_Data.Instance._enemyList.Remove(this.gameObject);

        if (Delay)
        {
            // An escape skips every death effect and resets at once.
            ResetObject();
            return;
        }
        else
        {
            if (isBoss)
            {
                MN_Sound.Instance.PlayEffect("boom3");
                GameObject particle = Singleton<MN_ObjectPool>.Instance.PopFromPool("Blood_Particle");
                particle.transform.position = transform.position;
                particle.transform.localScale = Vector3.one;

                if (_no != 99)
                {
                    _ani.SetBool("Init2",false); // 이동
                    _ani.SetTrigger("Death");
                    // A boss sinks to y = 0 over 2 s before it resets.
                    transform.DOMoveY(0f, 2f).OnComplete(() =>
                    {
                        ResetObject();
                    });
                }
                else
                {
                    ResetObject();
                }

            }
            else
            {
                // Random.Range(1, 3) gives 1 or 2, so each death has an even chance of the sinking
                // animation or the blood burst.
                if (Random.Range(1, 3) == 1)
                {
                    if (_no != 99)
                    {
                        _ani.SetBool("Init2",false); // 이동
                        _ani.SetTrigger("Death");
                    }
                    MN_Sound.Instance.PlayEffect("boom2");
                    transform.DOMoveY(0f, 2f).OnComplete(() =>
                    {
                        ResetObject();
                    });
                }
                else
                {
                    MN_Sound.Instance.PlayEffect("boom");
                    GameObject particle = Singleton<MN_ObjectPool>.Instance.PopFromPool("Blood_Particle");
                    particle.transform.position = transform.position;
                    particle.transform.localScale = Vector3.one;
                    ResetObject();
                }
            }
        }
        // This runs after any reset, including the delayed ones, so the bar hides at once.
        _hpRender.gameObject.SetActive(false);
    }

    private void ResetObject()
    {
        // Untagging makes any dragon still holding this target drop it.
        tag = "Untagged";
        // The last enemy of stage 30, or of stage 100 on map index 2, opens that stage's panel.
        if (MN_Layer.Instance.CVS_UI._stage == 30 && MN_Data.Instance._enemyList.Count == 0)
        {
            MN_Layer.Instance.CVS_UI.OpenStage30(true);
        }

        if (MN_Layer.Instance.CVS_UI._stage == 100 && MN_Data.Instance._enemyList.Count == 0 && MN_Layer.Instance.CVS_UI._mapIdx == 2)
        {
            MN_Layer.Instance.CVS_UI.OpenStage100(true);
        }
        ShieldEffect.SetActive(false);
        MN_Data.Instance.AutoStageCheck();
        // Bosses are destroyed; the others go back to the "Enemy" pool for Init to reuse.
        if (isBoss)
        {
            Destroy(gameObject);
        }
        else
        {
            Singleton<MN_ObjectPool>.Instance.PushToPool("Enemy",this.gameObject);
        }
        this.gameObject.SetActive(false);
    }
}
