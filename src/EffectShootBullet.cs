using UnityEngine;

/// <summary>
/// Fires bullet volleys, optionally as combos spaced ShootComboInterval apart, in a fan aimed at
/// the target or as a parallel downward line.
/// </summary>
public class EffectShootBullet : Effect
{
    public delegate void DgtShoot();

    public enum PathMode
    {
        Fan,
        Line,
    }

    public DgtShoot OnShoot;

    public GameObject PrefabBullet;

    public Vector3 ShootPointOffset = Vector3.zero;

    public float ShootComboInterval = 0.1f;

    public float TargetDistance = 400;

    public bool AllowEmptyTarget = false;
    public PathMode PMode;

    float m_shoot_counter = 0;
    int m_shoot_combo_counter = 1;
    bool m_is_over = false;

    public int ReduceBulletCount = 0;
    int m_cur_reduce = 0;

    void Start()
    {
    }

    void Update()
    {
        if (!IsEffectActive || m_is_over)
        {
            return;
        }

        m_shoot_counter += Time.deltaTime;

        // Each later combo volley fires once the interval passes, and firing stops after the
        // bullet's ShootCombo volleys.
        if (m_shoot_counter > ShootComboInterval)
        {
            int combo = 0;
            Shoot(out combo);
            if (combo > m_shoot_combo_counter)
            {
                m_shoot_combo_counter++;
                m_shoot_counter = 0;
            }
            else
            {
                m_shoot_combo_counter = 1;
                m_shoot_counter = 0;
                m_is_over = true;
            }
        }
    }

    public override bool CanCast(Creature crt_caster, Creature crt_target)
    {
        if (!base.CanCast(crt_caster, crt_target))
        {
            return false;
        }

        return (AllowEmptyTarget && crt_target == null) || Vector3.Distance(crt_caster.transform.localPosition, crt_target.transform.localPosition) < TargetDistance;
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_shoot_counter = 0;
        m_is_over = false;

        // The reduction is applied to this cast only; ReduceBulletCount is then zeroed, so later
        // casts fire the full count unless it is set again.
        m_cur_reduce = ReduceBulletCount;
        int combo = 0;
        Shoot(out combo);
        if (combo > m_shoot_combo_counter)
        {
            m_shoot_combo_counter++;
            m_shoot_counter = 0;
        }
        else
        {
            m_shoot_combo_counter = 1;
            m_shoot_counter = 0;
            m_is_over = true;
        }
        ReduceBulletCount = 0;
    }

    public void Shoot(out int combo)
    {
        Vector3 src_point = CameraHandle.Instance.ToLocalPointFromWorld(base.transform.position);
        // Without a target, aim 1000 units straight up from the shoot point.
        Vector3 dst_point = Target == null ? src_point + Vector3.up * 1000 : Target.transform.localPosition;

        GameObject tobj = NewBullet();
        Bullet bullet = tobj.GetComponent<Bullet>();
        combo = bullet.ShootCombo;
        // If the reduction removes every bullet, the allocated bullet goes back to the pool and
        // nothing fires.
        int real_count = bullet.ShootCount - m_cur_reduce;
        if (real_count <= 0)
        {
            BulletPool.Instance.Free(bullet.gameObject);
            return;
        }
        if (real_count > 1)
        {
            int multi_index = 0;
            // Indices run symmetrically around 0; with an even count, 0 is skipped, so 4 bullets
            // use -2, -1, 1 and 2, and 3 bullets use -1, 0 and 1.
            for (int i = -real_count / 2; i <= real_count / 2; i++)
            {
                if (real_count % 2 == 0 && i == 0)
                {
                    continue;
                }
                // Ratio spans -1 to 1, so fan bullets are spread over plus or minus half of
                // ShootAngle; for 3 bullets at 30 degrees the angles are -15, 0 and 15.
                float ratio = (float)i / (float)(real_count / 2);
                // The first index reuses the bullet allocated for reading its settings.
                GameObject tmp = i == -real_count / 2 ? tobj : NewBullet();
                Vector3 new_src = src_point;
                Vector3 new_dst = Vector3.zero;
                if (PMode == PathMode.Line)
                {
                    // In line mode, ShootAngle is used as the horizontal spacing between parallel
                    // shots.
                    new_src = ShootPointOffset + Vector3.left * bullet.ShootAngle * i;
                    new_dst = new_src + Vector3.down * 1000;
                }
                else
                {
                    Matrix4x4 matrix;
                    matrix = new Matrix4x4();
                    matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, ratio * bullet.ShootAngle * 0.5f), Vector3.one);
                    new_src = src_point;
                    new_dst = src_point + matrix.MultiplyPoint(dst_point - src_point);
                }
                tmp.GetComponent<Bullet>().MultiIndex = multi_index++;
                // Only the centre bullet, which exists only for odd counts, homes onto the target.
                tmp.GetComponent<Bullet>().Shoot(Caster.gameObject, new_src, new_dst, i == 0 && Target != null ? Target.gameObject : null);
            }
        }
        else
        {
            Vector3 tmp_src = src_point;
            if (PMode == PathMode.Line)
            {
                tmp_src = ShootPointOffset;
            }
            if (Target == null)
            {
                tobj.GetComponent<Bullet>().Shoot(Caster.gameObject, tmp_src, Vector3.zero, null);
            }
            else
            {
                tobj.GetComponent<Bullet>().Shoot(Caster.gameObject, tmp_src, Target.transform.localPosition, Target.gameObject);
            }
        }
        if (OnShoot != null)
        {
            OnShoot();
        }
    }

    GameObject NewBullet()
    {
        return BulletPool.Instance.Alloc(PrefabBullet, null);
    }
}
