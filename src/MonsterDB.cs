/*
 * Holds the editor-authored monster records, one per key, with level stats and two preferred
 * effect ball types. The add, remove and update methods edit the serialized list and keep it
 * sorted by key. GetMonster reads a dictionary filled from that list once in Start, while
 * FindMonster and GetMonsterIndex scan the list itself.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class MonsterDB : MonoBehaviour
{
	public static MonsterDB Instance;
	
	[SerializeField()]
	[HideInInspector()]
	private List<Monster> m_monsters = new List<Monster>();
	
	private Dictionary<string, Monster> m_dic_monsters = new Dictionary<string, Monster>();
	
	[System.Serializable()]
	public class Monster
	{
		public string Key = string.Empty;
		public int LoginOrder = 1;
		public int Level = 1;
		public int LevelHP = 1;
		public int LevelArmor = 1;
		public int LevelSpeed = 1;
		public int LevelAttack = 1;
		public Ball.EffectBallType[] BestBalls = new Ball.EffectBallType[2];
	}
	
	public List<Monster> Monsters
	{
		get { return m_monsters; }
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		BuildDictionary();
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	
	public bool AddMonster(Monster area)
	{
		if(FindMonster(area.Key) != null)
		{
			return false;
		}
		
		m_monsters.Add(area);
		
		m_monsters.Sort(new System.Comparison<Monster>(CompareMonsterByKey));
		
		return true;
	}
	
	public bool RemoveMonster(Monster area)
	{
		if(FindMonster(area.Key) == null)
		{
			return false;
		}
		
		m_monsters.Remove(area);
		
		return true;
	}
	
	public bool UpdateMonster(Monster area)
	{
		for(int i=0; i<m_monsters.Count; i++)
		{
			if(m_monsters[i].Key == area.Key)
			{
				m_monsters[i] = area;
				
				m_monsters.Sort(new System.Comparison<Monster>(CompareMonsterByKey));
				
				return true;
			}
		}
		
		return false;
	}
	
	public Monster GetMonster(string key)
	{
		if(!m_dic_monsters.ContainsKey(key))
		{
			return null;
		}
		
		return m_dic_monsters[key];
	}
	
	public Monster FindMonster(string key)
	{
		foreach(Monster area in Monsters)
		{
			if(area.Key == key)
			{
				return area;
			}
		}
		
		return null;
	}
	
	public int GetMonsterIndex(string key)
	{
		for(int i=0; i<Monsters.Count; i++)
		{
			if(Monsters[i].Key == key)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	private void BuildDictionary()
	{
		m_dic_monsters.Clear();
		
		foreach(Monster area in m_monsters)
		{
			// Dictionary.Add throws on a duplicate key; AddMonster refuses keys already in the
			// list, but records placed directly in the serialized list are not checked.
			m_dic_monsters.Add(area.Key, area);
		}
	}
	
	private static int CompareMonsterByKey(Monster sk0, Monster sk1)
	{
		return string.Compare(sk0.Key, sk1.Key);
	}
	
	/// <summary>
	/// Orders by LoginOrder ascending through subtraction: orders 2 and 5 give -3, so 2 sorts
	/// first.
	/// </summary>
	private static int CompareMonsterByLogin(Monster sk0, Monster sk1)
	{
		return sk0.LoginOrder - sk1.LoginOrder;
	}
}
