/*
 * Lifts a target upward in three stages. First, a zoom-in scale tween is copied from this object's
 * template tweens. When it finishes, the target jumps upward, a FX object appears and a zoom-out
 * tween starts. When that finishes, both tweens and this effect object are destroyed. Inactive
 * resets the target's scale to one.
 */
using UnityEngine;

public class EffectTranslate : Effect
{
	public GameObject PrefabTranslateInvs;
	public float TranslateDistance = 100;
	public float DistanceEffectByRank = 50;

	private TweenScale m_prefab_ts_zoom_in = null;
	private TweenScale m_prefab_ts_zoom_out = null;
	private TweenScale m_ts_zoom_in = null;
	private TweenScale m_ts_zoom_out = null;

	public override void Active(Creature caster,Creature target)
	{
		base.Active(caster,target);
		LifeTime = -1;

		// Templates are told apart by tweenGroup: group 0 is the zoom-in, and any other group is
		// the zoom-out, with the last one found winning.
		foreach (TweenScale ts in gameObject.GetComponents<TweenScale>())
		{
			if (ts.tweenGroup == 0)
			{
				m_prefab_ts_zoom_in = ts;
			}
			else
			{
				m_prefab_ts_zoom_out = ts;
			}
		}

        if (Target != null)
        {
            // A fresh TweenScale on the target starts from its current scale and copies the
            // template's duration, end scale, style and curve. Its finish callback drives the next
            // stage.
            m_ts_zoom_in = Target.gameObject.AddComponent<TweenScale>();
            m_ts_zoom_in.duration = m_prefab_ts_zoom_in.duration;
            m_ts_zoom_in.from = Target.transform.localScale;
            m_ts_zoom_in.to = m_prefab_ts_zoom_in.to;
            m_ts_zoom_in.style = m_prefab_ts_zoom_in.style;
            m_ts_zoom_in.animationCurve = m_prefab_ts_zoom_in.animationCurve;
            m_ts_zoom_in.onFinished = OnZoominFinish;
            m_ts_zoom_in.enabled = true;
            m_ts_zoom_in.Reset();
            m_ts_zoom_in.Play(true);

            GameObject obj_fx = Common.CreateObject(FX_Target, CameraHandle.Instance.gameObject);
            // The FX sits one unit nearer the camera than the depth-adjusted target position. Its
            // x and y scale follow the target's ScaleBiasFX, with z kept at 1.
            obj_fx.transform.localPosition = Field.AdjustDepth(Target.transform.localPosition) - Vector3.forward;
            obj_fx.transform.localScale = new Vector3(Target.ScaleBiasFX, Target.ScaleBiasFX, 1);
        }
	}

	public override void Inactive()
	{
        if (Target != null)
        {
            Target.transform.localScale = Vector3.one;
        }
		base.Inactive();
	}

	private void OnZoominFinish(UITweener t)
	{
        if (Target == null) return;

		// The biased distance is floored at 10, then capped by the gap up to the spawn point. For
		// example, a distance of 100 with the target at y 250 and the spawn point at y 300 moves
		// it up by 50.
		float cur_translate = EffectBias.CalcResult(TranslateDistance);
        cur_translate = Mathf.Max(10, cur_translate);


        float import_height = Mathf.Min(SpawnPoint.Instance.transform.localPosition.y - Target.transform.localPosition.y,cur_translate);
		Target.transform.localPosition += Vector3.up * import_height;
        if (Target.Move == Creature.MoveMode.BrokenLine)
        {
            // Targets moving in BrokenLine mode also get their current waypoint shifted by the
            // same amount, so it stays at the same offset from the lifted target.
            Target.CurTargetPos += Vector3.up * import_height;
        }

		m_ts_zoom_out = Target.gameObject.AddComponent<TweenScale>();
		m_ts_zoom_out.duration = m_prefab_ts_zoom_out.duration;
		m_ts_zoom_out.from = Target.transform.localScale;
		m_ts_zoom_out.to = m_prefab_ts_zoom_out.to;
		m_ts_zoom_out.style = m_prefab_ts_zoom_out.style;
		m_ts_zoom_out.animationCurve = m_prefab_ts_zoom_out.animationCurve;
		m_ts_zoom_out.onFinished = OnZoomoutFinish;
		m_ts_zoom_out.enabled = true;
		m_ts_zoom_out.Reset();
		m_ts_zoom_out.Play(true);
		
		GameObject obj = Common.CreateObject(PrefabTranslateInvs,CameraHandle.Instance.gameObject);
		obj.transform.localPosition = Field.AdjustDepth(Target.transform.localPosition) - Vector3.forward;
		obj.transform.localScale = new Vector3(Target.ScaleBiasFX,Target.ScaleBiasFX,1);
	}

	void OnZoomoutFinish(UITweener t)
	{
        if (Target == null) return;

		// Both tweens added to the target and this effect's object are removed once the zoom-out
		// ends.
		Object.DestroyObject(m_ts_zoom_in);
		Object.DestroyObject(m_ts_zoom_out);
        Object.DestroyObject(gameObject);
	}
}
