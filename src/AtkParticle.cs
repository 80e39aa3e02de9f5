/*
 * Resolves one attack from a dragon on its current target, choosing effects by the dragon's
 * particle type. AtkParticleOn is the entry point: Hidden runs the White, Red and Yello branches
 * in turn, while Blue and Green fire one projectile. Atk and the YellowAtk coroutine share one
 * damage formula, which adds a random bonus to the dragon's attack and scales the sum by the
 * enemy's defence. Visual effects come from the shared object pool, and each sound's volume is
 * scaled by the stored effect volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AtkParticle : MonoBehaviour
{
    public Transform _firePoint;
    public Transform _fireList;
    public Dragon _dragon;
    public Transform _target;
    public float _speed = 0.15f;
    /// <summary>
    /// Particle attractor that YellowAtk points at the current target on each tick, or clears when
    /// there is no target.
    /// </summary>
    public particleAttractorLinear _yellowParticle;


    /// <summary>
    /// Set when YellowAtk starts and never cleared in this class, so later Yello or Hidden attacks
    /// start no second coroutine.
    /// </summary>
    bool yellowAtkIng = false;


    public void AtkParticleOn()
    {
        // With no target nothing happens at all, including sound.
        if (_target != null)
        {
            if (_dragon._type == eParticle_Type.White || _dragon._type == eParticle_Type.Hidden)
            {

                AudioClip clip = Resources.Load<AudioClip>("sound/thunder");
                _dragon._audio.volume = 0.5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", 0.5f);
                _dragon._audio.PlayOneShot(clip);

                Enemy _e = _target.GetComponent<Enemy>();
                List<GameObject> chain = new List<GameObject>();
                chain.Add(_target.gameObject);

                // Bonus lies between 0 and a tenth of the attack and is truncated to an int. For
                // example, attack 100 and a roll of 7.8 give 107; with defence 0.8 that is 85.6,
                // cast to 85.
                float _perPower = Random.Range(0f, _dragon._ad * 0.1f);
                int dmg = (int)((_dragon._ad + (int)_perPower) * _e._defence);

                // The chain list begins with the first target and is handed to Thunder along with
                // the damage.
                _e.Thunder(dmg, 0, chain, _dragon._type);

                GameObject obj = Singleton<MN_ObjectPool>.Instance.PopFromPool(MN_Data.Instance.ReplaceParticleType(eParticle_Type.White));

                obj.transform.position = this.transform.position;
                obj.SetActive(true);

                Vector3 relativePos = _target.position - obj.transform.position;

                Quaternion rotation = Quaternion.LookRotation(relativePos);

                obj.transform.rotation = rotation;
                // The effect's size grows with the distance to the target: 10 units away gives a
                // start size of 3.5.
                obj.GetComponent<ParticleSystem>().startSize = Vector3.Magnitude(relativePos) * 0.35f;
            }
            if (_dragon._type == eParticle_Type.Red || _dragon._type == eParticle_Type.Hidden)
            {
                AudioClip clip = Resources.Load<AudioClip>("sound/fire");
                _dragon._audio.volume = 0.5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", 0.5f);
                _dragon._audio.PlayOneShot(clip);

                for (int i = 0; i < 4; i++)
                {
                    // Schedules four projectiles at 0, 0.15, 0.3 and 0.45 seconds. Each Atk call
                    // rechecks _target, so shots after the target is lost do nothing.
                    Invoke("Atk", i * 0.15f);
                }
            }
            if (_dragon._type == eParticle_Type.Yello || _dragon._type == eParticle_Type.Hidden)
            {
                AudioClip clip = Resources.Load<AudioClip>("sound/boxDrop");
                _dragon._audio.volume = 0.5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", 0.5f);
                _dragon._audio.PlayOneShot(clip);

                if (yellowAtkIng == false)
                {
                    yellowAtkIng = true;
                    StartCoroutine("YellowAtk");
                }
            }

            if (_dragon._type == eParticle_Type.Blue || _dragon._type == eParticle_Type.Green)
            {
                AudioClip clip = Resources.Load<AudioClip>("sound/fire");
                _dragon._audio.volume = 0.5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", 0.5f);
                _dragon._audio.PlayOneShot(clip);
                Atk();
            }
        }
    }

    IEnumerator YellowAtk()//무한도뎀
    {
        while (true)
        {
            // A deactivated target is dropped from both this component and the dragon, so the loop
            // stops damaging it.
            if (_dragon._target != null && !_dragon._target.gameObject.activeSelf)
            {
                _target = null;
                _dragon._target = null;
                _yellowParticle.target = null;
            }

            if (_dragon._target != null && !this.gameObject.activeSelf)
            {
                _yellowParticle.target = null;
                _dragon._target = null;
            }

            if (_dragon._target != null)  
            {
                // Uses the dragon's target rather than _target, so it follows whatever the dragon
                // is aiming at now. It deals damage every _speed seconds (0.15 by default).
                Enemy e = _dragon._target.GetComponent<Enemy>();
                float _perPower = Random.Range(0f, _dragon._ad * 0.1f);
                int dmg = (int)((_dragon._ad + (int)_perPower) * e._defence);

                e.Damage(dmg);
                e.HpUpdate(dmg, _dragon._type);
                _yellowParticle.target = _dragon._target;
            }
            else
            {
                _yellowParticle.target = null;
            }

            yield return new WaitForSeconds(_speed);
        }

    }

    void Atk()
    {
        if (_target != null)
        {
            float _perPower = Random.Range(0f, _dragon._ad * 0.1f);
            Enemy e = _target.GetComponent<Enemy>();
            int dmg = (int)((_dragon._ad + (int)_perPower) * e._defence);
            e.Damage(dmg);

            // The projectile comes from the pool under the dragon's own particle type. Damage has
            // already been applied by the line above, and the projectile also carries the same
            // value.
            GameObject obj = Singleton<MN_ObjectPool>.Instance.PopFromPool(MN_Data.Instance.ReplaceParticleType(_dragon._type));
            obj.SetActive(true);

            obj.transform.SetParent(_firePoint);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // It is first placed at the fire point with zero offset and unit scale, then moved
            // under _fireList while keeping its world position.
            obj.transform.SetParent(_fireList);

            Fire _fire = obj.GetComponent<Fire>();

            _fire._ad = dmg;
            _fire._star = _dragon._star;

            _fire.Seek(_target);

        }
    }
}
