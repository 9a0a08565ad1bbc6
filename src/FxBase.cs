/*
 * Restarts every child tweener, sprite animation and emitter on Create, then returns the effect to
 * FxPool after LifeTime seconds. A negative LifeTime keeps it alive until it is freed some other
 * way.
 */
using UnityEngine;

public class FxBase : MonoBehaviour
{
	public float LifeTime = 2f;
	private float m_counter;

	public void Create()
	{
		this.m_counter = 0f;
		UITweener[] tweeners = base.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweeners.Length; i++)
		{
			UITweener tweener = tweeners[i];
			tweener.enabled = true;
			tweener.Reset();
			tweener.Play(true);
		}
		UISpriteAnimation[] sprite_anims = base.GetComponentsInChildren<UISpriteAnimation>();
		for (int j = 0; j < sprite_anims.Length; j++)
		{
			UISpriteAnimation sprite_anim = sprite_anims[j];
			sprite_anim.Reset();
			sprite_anim.enabled = true;
		}
		UISpriteEmiter[] emiters = base.GetComponentsInChildren<UISpriteEmiter>();
		for (int k = 0; k < emiters.Length; k++)
		{
			UISpriteEmiter emiter = emiters[k];
			emiter.Active();
		}
	}

	private void Update()
	{
		if (this.LifeTime >= 0f)
		{
			this.m_counter += Time.deltaTime;
			if (this.m_counter >= this.LifeTime)
			{
				// The counter is cleared here, so a reused effect starts its lifetime from zero.
				this.m_counter = 0f;
				FxPool.Instance.Free(this);
			}
		}
	}
}
