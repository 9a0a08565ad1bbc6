using UnityEngine;

public class FxBase : MonoBehaviour
{
	public float LifeTime = 2f;
	private float m_counter;

	/// <summary>
	/// Restarts every tween, sprite animation and emitter under this effect so a reused instance
	/// plays from the start.
	/// </summary>
	public void Create()
	{
		this.m_counter = 0f;
		UITweener[] componentsInChildren = base.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			UITweener uITweener = componentsInChildren[i];
			uITweener.enabled = true;
			uITweener.Reset();
			uITweener.Play(true);
		}
		UISpriteAnimation[] componentsInChildren2 = base.GetComponentsInChildren<UISpriteAnimation>();
		for (int j = 0; j < componentsInChildren2.Length; j++)
		{
			UISpriteAnimation uISpriteAnimation = componentsInChildren2[j];
			uISpriteAnimation.Reset();
			uISpriteAnimation.enabled = true;
		}
		UISpriteEmiter[] componentsInChildren3 = base.GetComponentsInChildren<UISpriteEmiter>();
		for (int k = 0; k < componentsInChildren3.Length; k++)
		{
			UISpriteEmiter uISpriteEmiter = componentsInChildren3[k];
			uISpriteEmiter.Active();
		}
	}

	private void Update()
	{
		// A negative LifeTime keeps the effect alive until freed elsewhere.
		if (this.LifeTime >= 0f)
		{
			this.m_counter += Time.deltaTime;
			if (this.m_counter >= this.LifeTime)
			{
				// Cleared before freeing so the next reuse starts counting from zero.
				this.m_counter = 0f;
				FxPool.Instance.Free(this);
			}
		}
	}
}
