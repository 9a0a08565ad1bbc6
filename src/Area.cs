/*
 * Tracks creatures of the camps allowed by EffectCampMask while they are inside this object's
 * trigger collider. Every EffectProid seconds it passes each child Effect component, paired with
 * each tracked creature, to Effect.ActiveGeneral. It also counts LifeTime down, starts the
 * TweenDeath tweens near the end, and destroys the object when time runs out. Subclasses react
 * through OnCreatureEnter and OnCreatureLeave.
 */
using UnityEngine;
using System.Collections.Generic;

public class Area : MonoBehaviour
{
    /// <summary>
    /// 顶层贴图，支持动画片段
    /// </summary>
	public UISprite Body;

    /// <summary>
    /// 死亡前播放的调参器
    /// </summary>
    public UITweener[] TweenDeath;

    /// <summary>
    /// 时限失效
    /// </summary>
    public float LifeTime = float.MaxValue;
    /// <summary>
    /// Remaining seconds, set from LifeTime in Start. With the default float.MaxValue, subtracting
    /// a frame's deltaTime rounds back to the same value, so the area never expires.
    /// </summary>
    private float m_life_counter;

    /// <summary>
    /// 范围内能攺变的放置节操（包括对已在范围内的）
    /// </summary>
    public float EffectProid = 1;
    /// <summary>
    /// Seconds since the last effect tick. It is reset to 0 rather than reduced, so any overshoot
    /// past EffectProid is dropped.
    /// </summary>
    private float m_counter;

    /// <summary>
    /// 范围内能攺变的阵容节操
    /// </summary>
    public int EffectCampMask = 1;

    protected Dictionary<Creature, Member> m_members = new Dictionary<Creature, Member>();

	public virtual void Start()
    {
        m_life_counter = LifeTime;
    }

	public virtual void Update()
    {
        m_counter += Time.deltaTime;
        if (m_counter >= EffectProid)
        {
            m_counter = 0;

            foreach (var t in m_members.Keys)
            {
                foreach (var e in GetComponentsInChildren<Effect>())
                {
                    Effect.ActiveGeneral(e, null, t);
                }
            }
        }

        m_life_counter -= Time.deltaTime;

        // 调参器动画调入
        if (TweenDeath.Length > 0 && !TweenDeath[0].enabled && TweenDeath[0].duration > m_life_counter)
        {
            // Only the first tweener's enabled flag is checked, so the tweens start once rather
            // than every frame. With a 0.5 s duration and a 3 s LifeTime, they start about 2.5 s
            // in and end as the object is destroyed.
            foreach(var t in TweenDeath)
            {
                t.enabled = true;
                t.Reset();
                t.Play(true);
            }
        }

        // 死亡
        if (m_life_counter <= 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 某生物是否在此范围内
    /// </summary>
    public bool IsInArea(Creature crt)
    {
        return m_members.ContainsKey(crt);
    }

    private void OnTriggerEnter(Collider cld)
    {
        var crt = cld.gameObject.GetComponent<Creature>();

        // The camp number selects a bit in the mask. Camp 2 tests bit 4, so the default mask of 1
        // only admits camp 0.
        if (crt != null && (1 << crt.Camp & EffectCampMask) != 0)
        {
            m_members.Add(crt, new Member(crt));
            OnCreatureEnter(crt);
        }
    }
    private void OnTriggerExit(Collider cld)
    {
        var crt = cld.gameObject.GetComponent<Creature>();

        if (crt != null && m_members.ContainsKey(crt))
        {
            // The hook runs before removal, so an override still sees the creature in m_members
            // and IsInArea.
            OnCreatureLeave(crt);
            m_members.Remove(crt);
        }
    }

    public virtual void OnCreatureEnter(Creature crt) { }
    public virtual void OnCreatureLeave(Creature crt) { }

    protected class Member
    {
        public Creature Crt;

        public Member(Creature crt)
        {
            Crt = crt;
        }
    }
}
