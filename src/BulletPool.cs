/*
 * Keeps reusable bullet objects and their attached effects in lists keyed by string, with a
 * GameObject's activeSelf acting as the free flag. Alloc reuses the first inactive object in the
 * key's list or creates a new one under the pool, and Free deactivates it again. The string
 * overload loads prefabs from Resources once and caches them, while the prefab overload builds its
 * key from prefab names and levels. Instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletPool : MonoBehaviour
{
	public static BulletPool Instance;

	/// <summary>
	/// Bullet objects for each key; an inactive entry is free for reuse.
	/// </summary>
	Dictionary<string, List<GameObject>> m_pool_bullet = new Dictionary<string, List<GameObject>>();

	/// <summary>
	/// Effect objects for each effect key. An effect is attached to a bullet while in use and
	/// parented back under the pool when freed.
	/// </summary>
	Dictionary<string, List<GameObject>> m_pool_effect = new Dictionary<string, List<GameObject>>();

	Dictionary<string, Effect> m_pool_prefab_effect = new Dictionary<string, Effect>();

	Dictionary<string, Bullet> m_pool_prefab_bullet = new Dictionary<string, Bullet>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{

	}

	void Update()
	{

	}

	// -----------------------------
	// 按索引获取预制
	// -----------------------------
	public Effect CachePrefabEffect(string key_effect)
	{
		if (!m_pool_prefab_effect.ContainsKey(key_effect))
		{
			// Loaded once per key. If no resource exists at this path, Resources.Load returns null
			// and the GetComponent call throws.
			string path_effect = "Effect/Ball/Effect" + key_effect;
			GameObject prefab_effect = Resources.Load(path_effect) as GameObject;
			m_pool_prefab_effect[key_effect] = prefab_effect.GetComponent<Effect>();
		}

		return m_pool_prefab_effect[key_effect];
	}

	// 按索引外加特效构建，避免释放完再构建
	public GameObject Alloc(string key_blt, string key_effect)
	{
		if (!m_pool_prefab_bullet.ContainsKey(key_blt))
		{
			string path_blt = "Bullet/Ball/Bullet" + key_blt;
			GameObject prefab_blt = Resources.Load(path_blt) as GameObject;
			m_pool_prefab_bullet[key_blt] = prefab_blt.GetComponent<Bullet>();
		};

		// Caching the effect prefab here lets the effect lookup below find it.
		if (key_effect != null)
			CachePrefabEffect(key_effect);

		// 初始化子弹池子
		if (!m_pool_bullet.ContainsKey(key_blt))
			m_pool_bullet[key_blt] = new List<GameObject>();

		// 找一个池子里静止的
		GameObject obj_bullet = null;
		foreach (var obj in m_pool_bullet[key_blt])
		{
			if (!obj.activeSelf)
			{
				var blt = obj.GetComponent<Bullet>();
				// A reused bullet gets its shot count back from the prefab and has its power flag
				// and effect link cleared before Create, so nothing from its last use carries
				// over.
				blt.ShootCount = m_pool_prefab_bullet[key_blt].ShootCount;
				blt.IsPower = false;
				blt.EffectAddition = null;
				obj.SetActive(true);
				blt.Create(key_blt);
				obj_bullet = obj;
				break;
			}
		}

		if (obj_bullet == null)
		{
			// With no free bullet, a new one is instantiated under the pool and added to the list;
			// nothing here removes entries.
			GameObject bullet = Common.CreateObject(m_pool_prefab_bullet[key_blt].gameObject, this.gameObject);
			bullet.GetComponent<Bullet>().Create(key_blt);
			m_pool_bullet[key_blt].Add(bullet);
			obj_bullet = bullet;
		}

		// 找一个池子里静止的
		if (key_effect != null && m_pool_prefab_effect.ContainsKey(key_effect))
		{
			if (!m_pool_effect.ContainsKey(key_effect))
				m_pool_effect[key_effect] = new List<GameObject>();

			GameObject obj_effect = null;
			foreach (var obj in m_pool_effect[key_effect])
			{
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
					// Reparenting the free effect to this bullet makes it move with the bullet;
					// Free parents it back.
					obj.transform.parent = obj_bullet.transform;
					obj_bullet.GetComponent<Bullet>().EffectAddition = obj;
					obj_effect = obj;
					break;
				}
			}

			// 构建新的
			if (obj_effect == null)
			{
				GameObject effect = Common.CreateObject(m_pool_prefab_effect[key_effect].gameObject,
				                                        obj_bullet);
				obj_bullet.GetComponent<Bullet>().EffectAddition = effect;

				m_pool_effect[key_effect].Add(effect);
			}
		}

		return obj_bullet;
	}

	// -----------------------------
	// 分配一个子弹
	// -----------------------------
	public GameObject Alloc(GameObject prefab_blt, GameObject prefab_effect, int blt_level = 1, int effect_level = 1)
	{
		string path = prefab_blt.name;
		if (prefab_effect != null)
		{
			// Key example: prefab Ball, effect Fire and levels 2 and 1 give "Ball_Fire_2_1", and
			// without an effect "Ball_2_1". Each combination gets its own list.
			path = path + "_" + prefab_effect.name;
		}

		path = path + "_" + blt_level.ToString();
		path = path + "_" + effect_level.ToString();

		// 如果池子不存在，则新建池子
		if (!m_pool_bullet.ContainsKey(path))
		{
			GameObject obj = NewBullet(prefab_blt, prefab_effect, blt_level, effect_level);
			obj.GetComponent<Bullet>().Create(path);

			m_pool_bullet[path] = new List<GameObject>();
			m_pool_bullet[path].Add(obj);

			return obj;
		}

		// 池子存在，找一个池子里静止的
		List<GameObject> pool = m_pool_bullet[path];
		foreach (var obj in pool)
		{
			if (!obj.activeSelf)
			{
				var blt = obj.GetComponent<Bullet>();
				blt.ShootCount = prefab_blt.GetComponent<Bullet>().ShootCount;
				blt.IsPower = false;
				obj.SetActive(true);
				obj.GetComponent<Bullet>().Create(path);
				return obj;
			}
		}

		// 构建新的
		GameObject new_obj = NewBullet(prefab_blt, prefab_effect, blt_level, effect_level);
		new_obj.GetComponent<Bullet>().Create(path);
		m_pool_bullet[path].Add(new_obj);

		return new_obj;
	}

	// -----------------------------
	// 回收子弹
	// -----------------------------
	public void Free(GameObject obj)
	{
		var blt = obj.GetComponent<Bullet>();

		if (blt.EffectAddition != null)
		{
			// Each Effect under the attached effect is told to go inactive. The effect is then
			// parented back under the pool and deactivated, so the next Alloc with its key can
			// pick it up.
			var fxes = blt.EffectAddition.GetComponentsInChildren<Effect>();
			foreach (var fx in fxes)
				fx.Inactive();

			blt.EffectAddition.transform.parent = this.transform;
			blt.EffectAddition.SetActive(false);
		}

		// Deactivating marks the bullet free for Alloc; blt.Destroy is the Bullet's own method,
		// called afterwards.
		obj.SetActive(false);
		blt.Destroy();
	}

	// -----------------------------
	// 创建对象
	// -----------------------------
	GameObject NewBullet(GameObject prefab_blt, GameObject prefab_effect, int blt_level, int effect_level)
	{
		// The bullet and optional effect are instantiated under the pool, and the effect is then
		// made a child of the bullet.
		GameObject blt = Common.CreateObject(prefab_blt, this.gameObject);
		if (prefab_effect != null)
		{
			GameObject effect = Common.CreateObject(prefab_effect, this.gameObject);
			effect.transform.parent = blt.transform;
		}

		return blt;
	}
}
