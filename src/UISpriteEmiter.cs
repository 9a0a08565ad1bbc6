/*
 * Plays a particle effect made from child UISprites. Init collects and hides them. Active gives
 * each one a random life, speed, alpha and rotation and places it at the emitter's origin. Update
 * then moves, fades and optionally scales each sprite along curves of its normalized age and hides
 * it when its life runs out. Init must run before Active; Active calls it if no members were
 * collected yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISpriteEmiter : MonoBehaviour
{
    /// <summary>
    /// Half the spread in degrees, around EmitDir about the Z axis. Each member gets an angle in
    /// -EmitAngle..EmitAngle.
    /// </summary>
    public float EmitAngle = 360;
    public Vector3 EmitDir = Vector3.up;
    /// <summary>
    /// The first this many members, in child order, have their speed multiplied by
    /// SpriteSpeedFireBias.
    /// </summary>
    public int SpriteSpeedFireCount;

    // 寿命相关

    public Vector2 SpriteLife = new Vector2(1, 1);

    // 速度相关

    public Vector2 SpriteSpeed = new Vector2(100, 100);

    /// <summary>
    /// Multiplies the initial velocity by normalized age 0..1. The default rises from 0 to 1.
    /// </summary>
    public AnimationCurve SpriteSpeedScale = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));

    public float SpriteSpeedFireBias = 2f;

    // 缩放相关

    public AnimationCurve SpriteScaleScaleX = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    public AnimationCurve SpriteScaleScaleY = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    public bool EnableScale;

    // 旋转相关

    public Vector2 SpriteRotation = new Vector2(0, 0);

    // 透明相关

    public Vector2 SpriteAlpha = new Vector2(1, 1);

    public AnimationCurve SpriteAlphaScale = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));

    // 作用力相关

    public Vector3 EmitForce = Vector3.down;

    /// <summary>
    /// Scales EmitForce over normalized age. The default is 0 at both ends.
    /// </summary>
    public AnimationCurve SpriteForceScale = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 0, 1, 0));

    // 成员相关

    private List<Member> m_members = new List<Member>();

    /// <summary>
    /// 当在喷射器内部有变换后，必须先更新初始化即Init()
    /// </summary>
    public void Init()
    {
        m_members.Clear();

        // Passing true includes inactive sprites, so sprites already hidden by an earlier run are
        // collected again.
        foreach (var sp in GetComponentsInChildren<UISprite>(true))
        {
            var m = new Member();
            m.Sprite = sp;
            m.OrigScale = sp.transform.localScale;
            m_members.Add(m);
            sp.gameObject.SetActive(false);
        }

        // 特效可能会有个时间限制

        m_fxb = GetComponent<FxBase>();
        // The FxBase and GameObjectKiller lifetimes are set to the longest possible member life,
        // so the object lasts as long as any member can.
        if (m_fxb != null)
        {
            m_fxb.LifeTime = SpriteLife.y;
        }

        if (GetComponent<GameObjectKiller>() != null)
        {
            GetComponent<GameObjectKiller>().LifeTime = SpriteLife.y;
        }
    }

    private FxBase m_fxb;
    private bool m_is_active = false;

    /// <summary>
    /// 内部元素已经全部投放完，但是有可能还没有播放完，：AllMemberIsLive 判断是否完成。
    /// 必须调用了其中一次之后才能判断喷射是否完成。
    /// </summary>
    public void Active()
    {
        // 先进行自动初始化，如果意外失败的话

        if (m_members.Count == 0) Init();

        // 重新初始化所有内部成员（免疫多次投放问题）

        for (int i = 0; i < m_members.Count; i++)
        {
            var m = m_members[i];

            // 寿命随机
            m.Life = m.RemainLife = Random.Range(SpriteLife.x, SpriteLife.y);
            // 透明随机
            m.InitAlpha = Random.Range(SpriteAlpha.x, SpriteAlpha.y);
            // 旋转随机
            m.InitSpeed = Quaternion.AngleAxis(Random.Range(-EmitAngle, EmitAngle), Vector3.forward) * EmitDir;
            // The direction is rotated first and then scaled by a random speed in
            // SpriteSpeed.x..y; the x and y of these Vector2 ranges are the minimum and maximum.
            m.InitSpeed *= Random.Range(SpriteSpeed.x, SpriteSpeed.y);
            // 射速加速
            if (i < SpriteSpeedFireCount)
            {
                m.InitSpeed *= SpriteSpeedFireBias;
            }
            // 缩放相同
            m.InitScale.x = m.OrigScale.x;
            m.InitScale.y = m.OrigScale.y;

            m.InitRotation = Random.Range(SpriteRotation.x, SpriteRotation.y);

            // Every member restarts at the origin, so calling Active during a run restarts the
            // whole emission.
            m.Sprite.gameObject.SetActive(true);
            m.Sprite.transform.localPosition = Vector3.zero;
        }

        m_is_active = true;
    }

    /// <summary>
    /// 检测万事俱备否
    /// </summary>
    public bool AllMemberIsLive
    {
        get
        {
            return m_is_active;
        }
    }

    private void Update()
    {
        if (!AllMemberIsLive) return;

        bool death = true;

        foreach (var m in m_members)
        {
            // 寿命

            m.RemainLife = Mathf.Clamp(m.RemainLife - Time.deltaTime, 0, m.Life);

            // Normalized age: with Life 2 and RemainLife 0.5, t is 0.75.
            float t = 1.0f - m.RemainLife / m.Life;

            // 速度

            m.Sprite.transform.localPosition += m.InitSpeed * SpriteSpeedScale.Evaluate(t) * Time.deltaTime;

            // 作用力

            m.Sprite.transform.localPosition += EmitForce * SpriteForceScale.Evaluate(t) * Time.deltaTime;

            // 旋转

            m.Sprite.transform.localEulerAngles = new Vector3(0, 0, m.InitRotation);

            // 透明0～1

            m.Sprite.alpha = m.InitAlpha * SpriteAlphaScale.Evaluate(t);

            // 缩放

            if (EnableScale)
            {
                // Scale is taken from the OrigScale stored by Init, not from the sprite's current
                // scale. With EnableScale off the sprite keeps its current scale.
                m.Sprite.transform.localScale = new Vector3(m.OrigScale.x * SpriteScaleScaleX.Evaluate(t),
                                                            m.OrigScale.y * SpriteScaleScaleY.Evaluate(t),
                                                            1);
            }

            // 死亡

            if (m.RemainLife > 0)
            {
                death = false;
            }
            else
            {
                // An expired member is hidden. It stays in the list and is shown again by the next
                // Active.
                m.Sprite.gameObject.SetActive(false);
            }
        }

        // The emitter stops updating only when every member has reached zero remaining life.
        m_is_active = !death;
    }

    /// <summary>
    /// Per-sprite state. Active fills it and Update advances it.
    /// </summary>
    public class Member
    {
        public UISprite Sprite;
        public Vector2 OrigScale;
        public float Life;
        public float RemainLife;
        public Vector3 InitSpeed;
        public float InitAlpha;
        public Vector2 InitScale;
        public float InitRotation;
    }
}
