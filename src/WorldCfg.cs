/*
 * Holds per-city and per-level tuning as serialized CityInfo and LevelInfo lists, matched to
 * WorldDB by key. Awake sets the static Inst and rebuilds the parent and neighbour links, since
 * those private fields are not serialized by Unity. AutoFillContent and AutoFillDifficult seed
 * this data from WorldDB, and FindLevel maps a WorldDB level to its entry here by city key, then
 * by level key.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldCfg : MonoBehaviour {
	public static WorldCfg Inst;

	public float LevelDifficultExp = 1.4f;
	public float LevelDifficultBias = 10f;
	public float TowerDifficultExp = 1.4f;
	public float TowerDifficultBias = 13f;
	public int[] ForceTowerSpend = new int[5]{10,20,50,100,200};
	[System.Serializable]public 
	class CityInfo
	{
		public string Name;
		public string Key;
		public List<LevelInfo> Levels = new List<LevelInfo>();
		WorldCfg m_parent;
		CityInfo m_prev;
		CityInfo m_next;
		public WorldCfg Parent {
			get {
				return m_parent;
			}
			set {
				m_parent = value;
			}
		}
		public CityInfo Prev {
			get {
				return m_prev;
			}
			set {
				m_prev = value;
			}
		}
		public CityInfo Next {
			get {
				return m_next;
			}
			set {
				m_next = value;
			}
		}
	}
	[System.Serializable]public 
	class LevelInfo
	{
		public string Key;
		public float DifficultBias;
		CityInfo m_parent;
		LevelInfo m_prev;
		LevelInfo m_next;
		public CityInfo Parent {
			get {
				return m_parent;
			}
			set {
				m_parent = value;
			}
		}
		public LevelInfo Prev {
			get {
				return m_prev;
			}
			set {
				m_prev = value;
			}
		}
		public LevelInfo Next {
			get {
				return m_next;
			}
			set {
				m_next = value;
			}
		}
	}
	[HideInInspector]
	[SerializeField]public List<CityInfo> Cities = new List<CityInfo>();
	public int GetForceTowerSpend()
	{
		// ForceCount is clamped into the table: 0 or a negative count gives 10, and 4 or more
		// gives the last entry, 200.
		return ForceTowerSpend[Mathf.Clamp(PlayerInfo.Instance.TowerInfos.ForceCount,0,ForceTowerSpend.Length-1)];
	}
	#region Unity Invoking
	void Awake()
	{
		Inst = this;
		for( int i = 0; i < Cities.Count; ++ i ){
			CityInfo c = Cities[i];
			c.Parent = this;
			// Next is set only while i < Cities.Count - 2, so with five cities only indices 0 to 2
			// get one. Prev is set for every city after the first.
			if( i < (Cities.Count-2) ){
				c.Next = Cities[i+1];
			}
			if( i > 0 ){
				c.Prev = Cities[i-1];
			}
			for( int j = 0; j < c.Levels.Count; ++ j ){
				LevelInfo l = c.Levels[j];
				l.Parent = c;
				// Within a city, every level except the last gets Next and every level except the
				// first gets Prev; no link crosses into another city.
				if( j != c.Levels.Count-1 ){
					l.Next = c.Levels[j+1];
				}
				if( j > 0 ){
					l.Prev = c.Levels[j-1];
				}
			}
		}
	}
	void OnDestroy()
	{
		Inst = null;
	}
	#endregion
	#region Base method
	public CityInfo FindCityByName( string name )
	{
		foreach( CityInfo c in Cities )
		{
			if( c.Name == name ) return c;
		}
		return null;
	}
	public CityInfo FindCityByKey( string key )
	{
		foreach( CityInfo c in Cities )
		{
			if( c.Key == key ) return c;
		}
		return null;
	}
	public LevelInfo FindLevelByKey( CityInfo ci, string key )
	{
		foreach( LevelInfo l in ci.Levels )
		{
			if( l.Key == key ) return l;
		}
		return null;
	}
	public LevelInfo FindLevel( WorldDB.LevelInfo li )
	{
		CityInfo c = FindCityByKey( li.Parent.Key );
		return FindLevelByKey( c, li.Key );
	}
	#endregion
	public void AutoFillContent()
	{
		// Appends to Cities without clearing it and copies only keys and names, so DifficultBias
		// stays 0 until AutoFillDifficult runs.
		foreach( WorldDB.CityInfo ci in WorldDB.Instance.Cities )
		{
			CityInfo c = new CityInfo();
			c.Key = ci.Key;
			c.Name = ci.Name;
			foreach( WorldDB.LevelInfo li in ci.Levels )
			{
				LevelInfo l = new LevelInfo();
				l.Key = li.Key;
				c.Levels.Add( l );
			}
			Cities.Add( c );
		}
	}
	public void AutoFillDifficult()
	{
		// Counts the levels in the first WorldDB.MainCityCount cities, then gives each one in
		// order (index/count)^1.4 × 1000. E.g. with 4 levels the second gets 0.5^1.4 × 1000 ≈ 379
		// and the last gets 1000.
		int count = 0;
		for( int i = 0; i < WorldDB.MainCityCount; ++ i ){
			for( int j = 0; j < Cities[i].Levels.Count; ++ j ){
				count++;
			}
		}
		int count_index = 0;
		for( int i = 0; i < WorldDB.MainCityCount; ++ i ){
			for( int j = 0; j < Cities[i].Levels.Count; ++ j ){
				count_index ++;
				Cities[i].Levels[j].DifficultBias = Mathf.Pow((float)count_index / (float)count,1.4f)*1000f;
			}
		}
	}
}
