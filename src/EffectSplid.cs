/*
 * Splits the caster into a row of SplidCount bodies. It builds one position per body, spawns
 * SplidCount - 1 copies linked to Caster through EffectShareLive, and then shuffles the caster and
 * the copies across those positions. If the vehicle's main gun was aiming at Caster, it is
 * switched to automatic targeting.
 */
using System.Collections.Generic;
using UnityEngine;
public class EffectSplid : Effect
{
	public GameObject PrefabOther = null;

	public int SplidCount = 0;
	public int SplidDistance = 100;

	public override void Active(Creature caster,Creature target)
	{
		base.Active(caster,target);
		caster.RemainHP = caster.CurHP;

        List<Vector3> active_pos = new List<Vector3>();
        // Left of x = -100, the row starts at the caster and runs right. Right of x = 100, it runs
        // left. Otherwise it is centred on the caster.
        if (caster.transform.localPosition.x < -100f)
        {
            for (int pos_idx = 0; pos_idx < SplidCount; ++pos_idx)
            {
                active_pos.Add(caster.transform.localPosition + Vector3.right * pos_idx * SplidDistance);
            }
        }
        else if (caster.transform.localPosition.x > 100f)
        {
            for (int pos_idx = 0; pos_idx < SplidCount; ++pos_idx)
            {
                active_pos.Add(caster.transform.localPosition + Vector3.left * pos_idx * SplidDistance);
            }
        }
        else
        {
            // Integer division truncates, so with SplidCount 3 and SplidDistance 100 the offsets
            // are -100, 0 and 100. With 4, index 0 is skipped, giving -200, -100, 100 and 200.
            // Each branch yields exactly SplidCount positions.
            for (int pos_idx = -SplidCount / 2; pos_idx <= SplidCount / 2; ++pos_idx)
            {
                if (SplidCount % 2 == 0 && pos_idx == 0) continue;

                active_pos.Add(caster.transform.localPosition + Vector3.right * pos_idx * SplidDistance);
            }
        }

        List<Creature> sub = new List<Creature>();
        sub.Add(caster);
		// The caster is the first of the SplidCount bodies, so the loop creates one copy fewer.
		for (int spidx = 0; spidx < SplidCount - 1; ++spidx)
		{
			GameObject obj = Common.CreateObject(PrefabOther,CameraHandle.Instance.gameObject);
			Creature creature = obj.GetComponent<Creature>();
			creature.Create();
			
			obj.GetComponent<EffectShareLive>().Active(Caster,creature);
            if (obj.GetComponent<EffectSourceMoveBoost>() != null)
            {
                obj.GetComponent<EffectSourceMoveBoost>().Active(Caster, creature);
            }

            sub.Add(obj.GetComponent<Creature>());
            EnableTargetFX(obj.GetComponent<Creature>());
		}
        EnableTargetFX(caster);

		// Each body takes a random remaining position, which is then removed, so no two bodies
		// share a spot. This needs sub and active_pos to hold the same count, so SplidCount must
		// be at least 1.
		for (int idx = 0; idx < sub.Count; ++idx)
		{
            int rand_idx = Random.Range(0, active_pos.Count);
            sub[idx].transform.localPosition = active_pos[rand_idx];
            active_pos.RemoveAt(rand_idx);
        }

		if (Vehicle.Instance !=null && Vehicle.Instance.GunMain.GetTargetCreature() == Caster)
		{
			Vehicle.Instance.GunMain.SetTargetAuto();
			Vehicle.Instance.GunMain.SetTargetCreature(null);
		}
	}
}
