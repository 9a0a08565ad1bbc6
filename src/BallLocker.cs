/*
 * Attached to a summoned creature, it picks a ball from Vehicle, shows the ball's mode icon and
 * draws a line back to the summoner. Its HP is scaled by the summoner's level. When the summoner's
 * current active skill is cast while this creature is alive, the ball is locked. When that cast
 * ends, this creature dies. OnDestroy undoes the event subscriptions made in Start.
 */
using UnityEngine;

public class BallLocker : MonoBehaviour
{
    public GameObject PrefabLine;
    public UISprite   UISpriteBG;
    public UISprite   UISpriteIcon;

    private Ball m_ball;
    private Creature m_owner;
    private Creature m_caster;
    private GameObject m_obj_line;
    private Skill m_caster_skill;

    /// <summary>
    /// Shared by all lockers. A value of -1 means a random start is picked. Each Start
    /// post-increments it, so lockers created together take consecutive balls, wrapping by count.
    /// Any OnDestroy resets it.
    /// </summary>
    private static int s_index_ball = -1;

    private void Start()
    {
        if (s_index_ball == -1)
        {
            s_index_ball = Random.Range(0, Vehicle.Instance.Balls.Count);
        }

        m_owner = GetComponent<Creature>();
        m_caster = m_owner.Summoner;

        m_owner.OnDead += OnDead;

        // Level 4 gives a multiplier of 12. RemainHP is copied afterwards so the creature starts
        // at its scaled full HP.
        m_owner.AttribModifierHP.SetMul("BallLocker", m_caster.Level * 3);
        m_owner.RemainHP = m_owner.CurHP;

        m_caster_skill = m_caster.CurActiveSkill;

        m_caster_skill.OnCastOver += OnCastOver;
        m_caster_skill.OnCastSkill += OnCastSkill;

        m_ball = Vehicle.Instance.Balls[s_index_ball++ % Vehicle.Instance.Balls.Count].GetComponent<Ball>();

        // The handlers are already subscribed at this point, which matches the unsubscribes in
        // OnDestroy. The shared index has still advanced.
        if (m_ball.Mode == Ball.BallMode.Lock)
        {
            Destroy(gameObject);
            return;
        }

        UISpriteBG.spriteName = m_ball.Mode == Ball.BallMode.Item ?
                                "lock_bg_item" : "lock_bg_effect";
        UISpriteIcon.spriteName = m_ball.Mode == Ball.BallMode.Item ?
                                 ((Ball.ItemBallType)m_ball.ModeSubType).ToString() : ((Ball.EffectBallType)m_ball.ModeSubType).ToString();

        UISpriteIcon.MakePixelPerfect();

        // 构建线条

        m_obj_line = Common.CreateObject(PrefabLine, gameObject);

        // Vector3.Angle is unsigned, so it is negated when x > 0. For example, v = (1,1,0) gives
        // -45. The y scale divides the distance by the sprite's y scale: 200 / 10 = 20.
        var v = transform.localPosition - m_caster.transform.localPosition;
        var n = v.normalized;
        var a = Vector3.Angle(n, Vector3.up);

        if (n.x > 0)
        {
            a = -a;
        }

        m_obj_line.transform.localEulerAngles = new Vector3(0, 0, a);
        m_obj_line.transform.localScale = new Vector3(1, v.magnitude / m_obj_line.GetComponentInChildren<UISprite>().transform.localScale.y, 1);
    }

    private void OnDestroy()
    {
        s_index_ball = -1;
        m_owner.OnDead -= OnDead;
        m_caster_skill.OnCastOver -= OnCastOver;
        m_caster_skill.OnCastSkill -= OnCastSkill;
    }

    private void Update()
    {

    }

    void OnDead(Creature crt)
    {

    }

    void OnCastSkill(Skill sk)
    {
        if (m_owner != null && m_owner.CurState != Creature.State.Dead)
        {
            m_ball.Locked = true;
            m_ball.LockedTime = 10;
        }
    }

    void OnCastOver(Skill sk)
    {
        // Ending the cast always kills this creature, whether or not the lock was applied.
        m_owner.Dead();
    }
}
