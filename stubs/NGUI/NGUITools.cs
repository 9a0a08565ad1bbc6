// Replaces the NGUI 2.x UI kit: NGUITools, the helper functions (UI sounds, hierarchy look-ups, colours).
using UnityEngine;

public static class NGUITools
{
	static float mSoundVolume = 1f;
	static AudioSource mSoundSource;

	/// <summary>
	/// Volume of the UI sounds that PlaySound plays (0 mutes them).
	/// </summary>
	public static float soundVolume
	{
		get { return mSoundVolume; }
		set { mSoundVolume = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Plays a UI sound on the kit's own audio source (kept across scenes) and returns that source,
	/// or null when there is no clip or the UI sounds are muted.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null || mSoundVolume <= 0.01f) return null;

		if (mSoundSource == null)
		{
			// A scene object even if asked while assets are loading.
			bool loading = Host.LoadingAssets;
			Host.LoadingAssets = false;
			try
			{
				GameObject go = new GameObject("NGUI Sound");
				Object.DontDestroyOnLoad(go);
				mSoundSource = go.AddComponent<AudioSource>();
			}
			finally
			{
				Host.LoadingAssets = loading;
			}
		}
		mSoundSource.clip = clip;
		mSoundSource.loop = false;
		mSoundSource.volume = mSoundVolume;
		mSoundSource.Play();
		return mSoundSource;
	}

	/// <summary>
	/// The colour with its rgb multiplied by its alpha, for atlases with premultiplied alpha.
	/// </summary>
	public static Color ApplyPMA(Color c)
	{
		if (c.a != 1f)
		{
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
		}
		return c;
	}

	/// <summary>
	/// The top-most object of the hierarchy that holds the object.
	/// </summary>
	public static GameObject GetRoot(GameObject go)
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	/// <summary>
	/// The first component of that type on the object or, failing that, on its nearest parent that has one.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Whether the object exists and is active in the hierarchy.
	/// </summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}
}
