/*
 * Tracks five bullet-based achievements. Each is a component that subscribes to static game events
 * while active and raises the Param counter inherited from AchieveBase when its condition is met.
 * The shot-based trackers hook Gun.OnStaticShoot and keep only shots whose bullet prefab name
 * contains the ItemBall enum name. They then attach hit and over handlers to each bullet and
 * detach them again in the over handler. The kill-based trackers hook Bullet.OnStaticKillCreature
 * and filter on BulletKey instead. After each increment every tracker scans CountTable and sets
 * FinishStage to the 1-based index of an entry equal to the new Param.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achieve_BulletAllHit : AchieveBase
{
    public Ball.ItemBallType ItemBall;
    public int QualifiedCount { get { return Param; } }
    /// <summary>
    /// Each set holds one shot's bullets that have not yet hit a creature. A set that becomes empty
    /// means every bullet of that shot hit.
    /// </summary>
    List<HashSet<Bullet>> m_units = new List<HashSet<Bullet>>();

    public override void Active()
    {
        base.Active();
        // This is a static event, so calling Active twice without Inactive in between would
        // register the handler twice and count every event twice.
        Gun.OnStaticShoot += OnGunShoot;
    }

    public override void Inactive()
    {
        Gun.OnStaticShoot -= OnGunShoot;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnGunShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        // Only shots whose current bullet prefab name contains the ball type name are tracked. For
        // example, an ItemBall of LineMulti matches any prefab name holding "LineMulti".
        if (!gun.CurPrefabBullet.name.Contains(ItemBall.ToString()))
            return;
        var lst = new HashSet<Bullet>();
        m_units.Add(lst);
        for (int i = 0; i < multi_blts.Length; ++i)
        {
            lst.Add(multi_blts[i]);
            multi_blts[i].OnHitCreature += OnBulletHit;
            multi_blts[i].OnOver += OnBulletOver;
        }
    }

    void OnBulletHit(Bullet blt, List<GameObject> objs)
    {
        for (int i = 0; i < m_units.Count; ++i)
        {
            if (m_units[i].Contains(blt))
            {
                // The bullet is removed on its first hit, so later hits by the same bullet are
                // ignored. The stage check runs only when the last outstanding bullet of a group
                // lands.
                m_units[i].Remove(blt);
                if (m_units[i].Count == 0)
                {
                    Param++;
                    // The match must be exact. With a CountTable of {1000, 4000, 12000}, Param
                    // reaching 4000 sets FinishStage to 2, while values between entries leave it
                    // unchanged.
                    for (int j = 0; j < CountTable.Length; ++j)
                    {
                        if (CountTable[j] == Param)
                            FinishStage = j + 1;
                    }
                }
            }
        }
    }

    void OnBulletOver(Bullet blt)
    {
        // Detaches this bullet's handlers so it stops calling back into this tracker.
        blt.OnHitCreature -= OnBulletHit;
        blt.OnOver -= OnBulletOver;
        // Drops every group whose bullets all report IsOver. A group already emptied by hits has
        // nothing to iterate, so over_all stays true and that group is dropped too.
        for (int i = 0; i < m_units.Count; ++i)
        {
            bool over_all = true;
            foreach (var blt_it in m_units[i])
            {
                if (!blt_it.IsOver)
                {
                    over_all = false;
                    break;
                }
            }
            if (over_all)
            {
                m_units.RemoveAt(i);
                // Steps back after RemoveAt so the element shifted into index i is not skipped.
                --i;
            }
        }
    }
}

public class Achieve_BulletBackHit : AchieveBase
{
    public Ball.ItemBallType ItemBall;
    public int QualifiedCount { get { return Param; } }
    /// <summary>
    /// Keys are the tracked bullets of matching shots. Each entry lives from the shot until that
    /// bullet's OnOver.
    /// </summary>
    Dictionary<Bullet, int> m_units = new Dictionary<Bullet, int>();

    public override void Active()
    {
        base.Active();
        Gun.OnStaticShoot += OnGunShoot;
    }

    public override void Inactive()
    {
        Gun.OnStaticShoot -= OnGunShoot;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnGunShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        if (!gun.CurPrefabBullet.name.Contains(ItemBall.ToString()))
            return;
        for (int i = 0; i < multi_blts.Length; ++i)
        {
            m_units[multi_blts[i]] = 0;
            multi_blts[i].OnHitCreature += OnBulletHit;
            multi_blts[i].OnOver += OnBulletOver;
        }
    }

    void OnBulletHit(Bullet blt, List<GameObject> objs)
    {
        if (!m_units.ContainsKey(blt))
            return;

        // For each hit object, looks for another camp 0 creature under the camera handle with a
        // lower local y. The first object that has one scores, and the break after scoring limits
        // one hit event to a single increment.
        for (int i = 0; i < objs.Count; ++i)
        {
            bool back = false;
            foreach (var cp in CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>())
            {
                if (cp.gameObject == objs[i])
                    continue;
                if (cp.Camp != 0)
                    continue;
                if (cp.transform.localPosition.y < objs[i].transform.localPosition.y)
                {
                    back = true;
                    break;
                }
            }
            if (back)
            {
                Param++;
                for (int j = 0; j < CountTable.Length; ++j)
                {
                    if (CountTable[j] == Param)
                        FinishStage = j + 1;
                }
                break;
            }
        }
    }

    void OnBulletOver(Bullet blt)
    {
        blt.OnHitCreature -= OnBulletHit;
        blt.OnOver -= OnBulletOver;
        if (m_units.ContainsKey(blt))
            m_units.Remove(blt);
    }
}

public class Achieve_BulletBackKill : AchieveBase
{
    public Ball.ItemBallType ItemBall;
    public string BulletKey;
    public int QualifiedCount { get { return Param; } }

    public override void Active()
    {
        base.Active();
        Bullet.OnStaticKillCreature += OnKillCreature;
    }

    public override void Inactive()
    {
        Bullet.OnStaticKillCreature -= OnKillCreature;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnKillCreature(Bullet blt, GameObject obj)
    {
        // Filters on the killing bullet's own object name rather than the gun prefab, so BulletKey
        // must be a substring of bullet names.
        if (!blt.name.Contains(BulletKey))
            return;

        bool back = false;
        // Uses the same test as Achieve_BulletBackHit: the kill counts when some other camp 0
        // creature under the camera handle sits at a lower local y than the killed object.
        foreach (var cp in CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>())
        {
            if (cp.gameObject == obj)
                continue;
            if (cp.Camp != 0)
                continue;
            if (cp.transform.localPosition.y < obj.transform.localPosition.y)
            {
                back = true;
                break;
            }
        }
        if (back)
        {
            Param++;
            for (int j = 0; j < CountTable.Length; ++j)
            {
                if (CountTable[j] == Param)
                    FinishStage = j + 1;
            }
        }
    }
}

public class Achieve_BulletKill : AchieveBase
{
    public string BulletKey;
    public int QualifiedCount { get { return Param; } }

    public override void Active()
    {
        base.Active();
        Bullet.OnStaticKillCreature += OnKillCreature;
    }

    public override void Inactive()
    {
        Bullet.OnStaticKillCreature -= OnKillCreature;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnKillCreature(Bullet blt, GameObject obj)
    {
        if (!blt.name.Contains(BulletKey))
            return;

        // Every kill by a matching bullet counts once, with no further condition.
        Param++;
        for (int j = 0; j < CountTable.Length; ++j)
        {
            if (CountTable[j] == Param)
                FinishStage = j + 1;
        }
    }
}

public class Achieve_BulletPenetrateHit : AchieveBase
{
    public Ball.ItemBallType ItemBall;
    public int QualifiedCount { get { return Param; } }
    /// <summary>
    /// The total number of creatures one bullet must hit, summed over all its hit events, before it
    /// scores.
    /// </summary>
    public int UpperCount = 10;
    Dictionary<Bullet, int> m_units = new Dictionary<Bullet, int>();

    public override void Active()
    {
        base.Active();
        Gun.OnStaticShoot += OnGunShoot;
    }

    public override void Inactive()
    {
        Gun.OnStaticShoot -= OnGunShoot;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnGunShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        if (!gun.CurPrefabBullet.name.Contains(ItemBall.ToString()))
            return;
        for (int i = 0; i < multi_blts.Length; ++i)
        {
            m_units[multi_blts[i]] = 0;
            multi_blts[i].OnHitCreature += OnBulletHit;
            multi_blts[i].OnOver += OnBulletOver;
        }
    }

    void OnBulletHit(Bullet blt, List<GameObject> objs)
    {
        if (!m_units.ContainsKey(blt))
            return;
        // Accumulates per bullet. For example, hit events with 4, 3 and 3 objects add up to 10,
        // which meets the default UpperCount.
        m_units[blt] += objs.Count;
        if (m_units[blt] >= UpperCount)
        {
            // Removing the entry makes later hits return early, so one bullet scores at most once.
            m_units.Remove(blt);
            Param++;
            for (int j = 0; j < CountTable.Length; ++j)
            {
                if (CountTable[j] == Param)
                    FinishStage = j + 1;
            }
        }
    }

    void OnBulletOver(Bullet blt)
    {
        blt.OnHitCreature -= OnBulletHit;
        blt.OnOver -= OnBulletOver;
        if (m_units.ContainsKey(blt))
            m_units.Remove(blt);
    }
}
