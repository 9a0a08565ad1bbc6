/*
 * Moves a chaining bullet that jumps from creature to creature. It flies straight until its Bullet
 * raises OnHitCreature, which records the creatures hit and snaps the bullet to the first of them.
 * Later UpdatePath calls pick the nearest creature in range that has not been hit, draw a tail
 * effect between hits, and chase it. The bullet is ended through m_bullet.Over when the hit list
 * reaches JumpCount, when no next creature is found, or when it reaches its point without a
 * target; IsArrived is never set to true here.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletPathLineJump : BulletPath
{
	Bullet m_bullet;

	public float JumpDistance = 200f;

	public float JumpDistanceMin = 50f;

	public float JumpSpeed = 800f;

	public int JumpCount = 5;

	/// <summary>
	/// Every creature reported by OnHitCreature, in order. It bounds the chain length and keeps
	/// creatures from being chosen twice.
	/// </summary>
	List<GameObject> m_be_hits = new List<GameObject>();

	GameObject m_tail;

	public GameObject PrefabTail;

	public GameObject PrefabTailFix;

	/// <summary>
	/// Set once the first straight flight has been extended, so the extension happens only once per
	/// SetTarget.
	/// </summary>
	bool m_is_frozen;

	void Start()
	{
		m_bullet = GetComponent<Bullet>();
		m_bullet.OnHitCreature += OnHitCreature;
	}

	void OnDestroy()
	{
		if (m_bullet != null)
		{
			m_bullet.OnHitCreature -= OnHitCreature;
		}
	}

	public override void UpdatePath()
	{
		if (IsArrived)
			return;

		// 命中数量达到上限，则退回子弹池
		if (m_be_hits.Count >= JumpCount)
		{
			m_bullet.Over();
			return;
		}

		if (m_be_hits.Count > 0)
		{
			if (TargetObject == null || TargetObject.GetComponent<Creature>().CurState == Creature.State.Dead)
			{
				GameObject closest = null;
				var crts = Field.Instance.OverlapCreature(~(1 << m_bullet.Camp), transform.localPosition, JumpDistance);
				float min_dist = float.MaxValue;
				foreach (var obj in crts)
				{
					var dist = Vector3.Distance(obj.transform.localPosition, transform.localPosition);
					// A candidate must be nearer than the best found so far, farther than
					// JumpDistanceMin, and not hit before. With JumpDistanceMin 50, a creature 30
					// units away is skipped.
					if (min_dist > dist && Mathf.Abs(dist) > JumpDistanceMin && m_be_hits.IndexOf(obj) == -1)
					{
						closest = obj;
						min_dist = dist;
					}
				}

				// 最近的目标，并且距离要大于最小跳转距离(避免原地震荡)
				if (closest != null)
				{
					TargetObject = closest;
					TargetPosition = closest.transform.localPosition;

					if (m_tail != null)
					{
						var alphas = GetComponentsInChildren<TweenAlpha>();
						foreach (var ta in alphas)
						{
							// Tween durations equal the travel time to the new target; for
							// example, 400 units at CurSpeed 800 gives 0.5 seconds.
							ta.duration = Vector3.Distance(TargetPosition, transform.localPosition) / CurSpeed;
							ta.Play(true);
							ta.Reset();
						}

						var scales = GetComponentsInChildren<TweenScale>();
						foreach (var ts in scales)
						{
							ts.duration = Vector3.Distance(TargetPosition, transform.localPosition) / CurSpeed;
							ts.Play(true);
							ts.Reset();
						}
					}

					// 长条特效尾巴巴
					if (PrefabTailFix != null && m_be_hits.Count > 0	&& m_be_hits[m_be_hits.Count - 1] != null)
					{
						var fx = FxPool.Instance.Alloc(PrefabTailFix, CameraHandle.Instance.gameObject);
						var f_laser = fx.gameObject.GetComponent<FxLaser>();
						f_laser.Create(m_be_hits[m_be_hits.Count - 1].transform, TargetObject.transform);
					}
				}

				// 没有找到目标，退回
				else
				{
					m_bullet.Over();
					return;
				}

				// 去除子弹体显示
				if (m_bullet.GetBodyVisible())
					m_bullet.SetBodyVisible(false);
			}
		}

		if (TargetObject != null)
			TargetPosition = TargetObject.transform.localPosition;

		else if (m_be_hits.Count == 0 && TargetObject == null && !m_is_frozen)
		{
			m_is_frozen = true;
			TargetPosition = transform.localPosition + 
				(TargetPosition - transform.localPosition).normalized * 1000f;
		}

		// 移动过程
		var pos = Vector3.MoveTowards(transform.localPosition, TargetPosition, CurSpeed * Time.deltaTime);
		transform.localPosition = pos;

		// Reaching a live target's point calls HitOther; reaching the point without a target ends
		// the bullet.
		if (Vector3.Distance(transform.localPosition, TargetPosition) <= float.Epsilon)
		{
			// 击中目标
			if (TargetObject != null)
			{
				m_bullet.HitOther(TargetObject);
			}

			// 弹匣后退
			else
			{
				m_bullet.Over();
				return;
			}
		}

		// 朝向
		else if (AutoSteer)
		{
			var d = (TargetPosition - transform.localPosition).normalized;

			float angle = Vector3.Angle(d, Vector3.up);
			if (d.x > 0f)
				angle = -angle;
			transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos)
	{
		base.SetTarget(is_far, obj, pos);
		// Whatever the base call set, TargetPosition is replaced by a point 1000 units along the
		// direction to pos. The per-shot state is also reset, so a reused bullet starts a fresh
		// chain.
		TargetPosition = transform.localPosition + (pos - transform.localPosition).normalized * 1000f;		
		IsArrived = false;
		m_is_frozen = false;

		if (m_bullet != null)
			m_bullet.SetBodyVisible(true);
		m_be_hits.Clear();
	}

	void OnHitCreature(Bullet blt, List<GameObject> crts)
	{
		// The tail is created and the speed modifier applied (key "Jump", factor 0.8) only on the
		// first hit, while the list is still empty.
		if (m_be_hits.Count == 0)
		{
			// 拖尾
			if (m_tail == null && PrefabTail != null)
			{
				m_tail = Instantiate(PrefabTail) as GameObject;
				m_tail.transform.parent = m_bullet.transform;
				m_tail.transform.localPosition = Vector3.zero;
				m_tail.transform.localEulerAngles = Vector3.zero;
				m_tail.transform.localScale = Vector3.one;
			}

			AttribModifierSpeed.SetMul("Jump", 0.8f);
		}

		// Moving to the first reported creature makes the next search start from it. Clearing
		// TargetObject forces UpdatePath to search again.
		if (crts.Count != 0)
			transform.localPosition = crts[0].transform.localPosition;
		
		TargetObject = null;
		m_be_hits.AddRange(crts);
	}
}
