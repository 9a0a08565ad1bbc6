using UnityEngine;
using System;

/// <summary>
/// Base for timed or instant combat effects; ActiveGeneral applies the probability, resistance and
/// stacking rules before Active runs.
/// </summary>
public class Effect : MonoBehaviour {

    /// <summary>
    /// Together rules for a matching active effect (same type and Key) on the owner: Replace drops
    /// the old one, Overlying carries its stack count plus one, Mutex keeps the old one and
    /// discards the new, Refresh restarts the old one's life.
    /// </summary>
    public enum Result { Hit, CritHit, Parry, Dodge };
    public enum ActiveStageType {Prepare, Casting, Init};
    public enum ExistMode {Once, Owner, Target};
    public enum TogetherMode {Replace, Overlying, Mutex, Refresh};

    public delegate void DgtActive(Effect effect);
    public DgtActive OnActive;
    public static DgtActive OnStaticActive;
    public delegate void DgtInActive(Effect effect);
    public DgtInActive OnInActive;
    public static DgtActive OnStaticInActive;

    public ActiveStageType ActiveStage = ActiveStageType.Casting;
    public string Key;
    public ExistMode Exist;
    public TogetherMode Together;
    public int MaxOverlyCount = 5;
    private int m_overlying_count = 1;
    public float Probability = 1.0f;
    public float TriggerEffectRate = 1.0f;
    public int Level = 1;    
    /// <summary>
    /// A negative LifeTime means the effect never expires on its own.
    /// </summary>
    public float LifeTime = -1.0f;
    private Result m_ret;
    public bool IgnoreDeadState;
    public bool IgnoreTargetProbability;
    public float AntiTime;
    public float AntiTimeIncre;
    public GameObject FX_Target;
    public AudioClip AudioClipActive;
    private AttribModifier m_effect_bias = new AttribModifier(1.0f);//处理本effect参数的AttribModifier
    private bool m_is_effect_active;
    private float m_counter_life;    
    
    [HideInInspector]
    [SerializeField]
    public Creature Caster;//当Effect为Once类型时，外部(非Creature本身)不要设置，指向当前effect的拥有者
    [HideInInspector]
    [SerializeField]
    public Creature Target;//当Effect为Once类型时，外部(非Creature本身)不要设置，指向当前effect的拥有者
    
    public Result EffectResult
    {
        get { return m_ret; }
        set { m_ret = value; }
    }

    public bool IsEffectActive
    {
        get { return m_is_effect_active; }
        set { m_is_effect_active = value; }
    }

    public int OverlyingCount
    {
        get { return m_overlying_count; }
        // The stack count always stays within 1 to MaxOverlyCount, so going past the cap has no
        // further effect.
        set { m_overlying_count = Mathf.Clamp(value, 1, MaxOverlyCount); }
    }

    public AttribModifier EffectBias
    {
        get { return m_effect_bias; }
    }

    public void UpdateEfectBias(AttribModifier am)
    {
        am.CopyTo(ref m_effect_bias);
    }

    public static Effect ActiveGeneral(Effect prefab_effect, Creature caster, Creature target)
    {
        // Dead targets are skipped unless the effect is set to ignore death.
        if (target != null && (!prefab_effect.IgnoreDeadState && target.CurState == Creature.State.Dead) )
        {
            return null;
        }

        if (target != null)
        {
            if (!prefab_effect.CheckProbability(target.InfectionEffect))
            {
                return null;
            }

            // Resistance is tracked per effect class, so every Key of the same class shares one
            // resistance entry.
            string ckey = prefab_effect.GetType().ToString();
            Creature.Anti anti;
            target.Antis.TryGetValue(ckey, out anti);
            if (anti != null && anti.Enable)
            {
                return null;
            }

            // Each successful application makes the next resistance last longer: the first gives
            // AntiTime; afterwards RemainTime is AntiTime plus the accumulated AntiTimeIncre, e.g.
            // 2 + 1 + 1 = 4 on the third application.
            if (prefab_effect.AntiTime > 0.0f)
            {
                if (anti == null)
                {
                    target.Antis.Add(ckey, new Creature.Anti(ckey, prefab_effect.AntiTime));
                }
                else
                {
                    anti.IncreTime += prefab_effect.AntiTimeIncre;                                       
                    anti.RemainTime = anti.IncreTime + prefab_effect.AntiTime;                    
                    anti.Enable = true;
                }
            }
        }

        Effect effect = null;
        // Once effects run on the prefab itself, and nothing is instantiated or returned.
        if (prefab_effect.Exist == ExistMode.Once)
        {
            //make the effect in reality.
            prefab_effect.Active(caster, target);
        }
        else if ((prefab_effect.Exist == ExistMode.Owner && caster != null) || (prefab_effect.Exist == ExistMode.Target && target != null))
        {
            //looking for target effect componet.
            Creature owner = prefab_effect.Exist == ExistMode.Owner ? caster : target;
            Effect[] eff_array = owner.GetComponentsInChildren<Effect>();
            foreach (Effect eff in eff_array)
            {
                if (eff.IsEffectActive )     //if there has been a effect,deal with the superposition state of two effect.
                {
                    if (eff.GetType() == prefab_effect.GetType() && eff.Key == prefab_effect.Key)
                    {
                        switch (prefab_effect.Together)
                        {
                            case TogetherMode.Replace:
                                eff.Inactive();
                                GameObject.DestroyObject(eff.gameObject);
                                break;
                            case TogetherMode.Overlying:
                                if(effect == null)
                                    effect = GameObject.Instantiate(prefab_effect) as Effect;
                                // Several matching effects can each be removed here, and the count
                                // is taken from the last one visited.
                                effect.OverlyingCount = eff.OverlyingCount + 1;
                                eff.Inactive();
                                GameObject.DestroyObject(eff.gameObject);
                                break;
                            case TogetherMode.Mutex:
                                // Mutex and Refresh return before anything new is made, so the
                                // caller gets null in those cases.
                                return effect;
                            case TogetherMode.Refresh:
                                eff.Refresh();
                                return effect;
                        }                        
                    }
                }
            }

            //if not mutex
            if (effect == null)
            {
                effect = GameObject.Instantiate(prefab_effect) as Effect;
            }
            effect.UpdateEfectBias(prefab_effect.EffectBias);

            effect.transform.parent = owner.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            //make the effect in reality.
            effect.Active(caster, target);
        }

        return effect;
    }

    public bool CheckProbability(float target)
    {
        // Succeeds with chance target * Probability, e.g. infection 0.5 and Probability 0.8 gives
        // 40%.
        return this.IgnoreTargetProbability || UnityEngine.Random.Range(0.0f, 1.0f) < target * this.Probability;
    }

    public bool CheckTriggerEffect(float pow, Creature crt)
    {
        // The chance grows as the creature loses HP: with full HP it never triggers; with half HP,
        // pow 1 and TriggerEffectRate 1, it triggers about half the time.
        float value = 1.0f - Mathf.Clamp01(crt.RemainHP / crt.CurHP);
        value = Mathf.Pow(value, pow);
        if (UnityEngine.Random.Range(1.0f - Mathf.Clamp01(TriggerEffectRate), 1.0f) > value)
        {
            return false;
        }

        return true;
    }    

    public void OnDestroy()
    {
        // Destroying an active effect still runs Inactive, so modifiers and event handlers are
        // removed even when the object is not destroyed through Update.
        if (IsEffectActive)
        {
            Inactive();
        }
    }

    public virtual bool CanCast(Creature crt_caster, Creature crt_target)
    {
        return true;
    }

    public virtual void Active(Creature caster, Creature target)
    {
        this.Caster = caster;
        this.Target = target;
        this.IsEffectActive = true;

        if (AudioClipActive != null)
        {
            AudioManager.Instance.Play(AudioClipActive);
        }

        if (OnActive != null)
        {
            OnActive(this);
        }
        
        if (OnStaticActive != null)
        {
            OnStaticActive(this);
        }
    }

    public virtual void Inactive()
    {
        // Resistance starts counting down only after the effect ends.
        if (Target != null && Target.Antis.ContainsKey(GetType().ToString()))
        {
            Target.Antis[GetType().ToString()].EnableTimer = true; 
        }        

        this.Caster = null;
        this.Target = null;
        this.IsEffectActive = false;

        if (OnInActive != null)
        {
            OnInActive(this);
        }

        if (OnStaticInActive != null)
        {
            OnStaticInActive(this);
        }
    }

    public virtual void EffectUpdate()
    {

    }

    void Update()
    {
        if (!IsEffectActive)
        {
            return;
        }

        EffectUpdate();

        m_counter_life += Time.deltaTime;
        if (LifeTime >= 0.0f && m_counter_life >= LifeTime)
        {            
            // Inactive runs before destroy; OnDestroy then sees the effect as inactive and skips a
            // second call.
            Inactive();
            GameObject.DestroyObject(this.gameObject);
        }
    }

    public void Refresh()
    {
        m_counter_life = 0.0f;
    }

    public GameObject EnableTargetFX(Creature target)
    {
        if (FX_Target != null && target != null)
        {
            GameObject fx = GameObject.Instantiate(FX_Target) as GameObject;
            fx.transform.parent = target.Handle.transform;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = new Vector3(target.ScaleBiasFX, target.ScaleBiasFX, 1.0f);
            return fx;
        }        

        return null;
    }
}
