/*
 * Stores vehicle definitions, each with base stats and four boost descriptors whose value per rank
 * follows a power curve, and answers lookups by key. Upgrade checks read ranks and item counts
 * from PlayerInfo and costs from VehicleCfg.Inst. Timed activity windows are kept as timestamp
 * strings in PlayerInfo flags. Awake subscribes to PlayerInfo.OnLevelClear, so that a first Boss
 * clear opens one of these windows, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class VehicleDB : MonoBehaviour {
	public static VehicleDB Instance;
	public static int VehicleLifeMax = 5;
	public static int VehicleRetrieveLifeTime = 1800;
	public enum BoostType
	{
		AideShootRange,
		AideShootSpeed,
		AideShootDamage,
		VehicleUpperHP,
		VehicleAbsorbHP,
		VehicleGrowableAmor,
		ReactionFreq,
		ReactionDamage,
		ReactionRange,
		CritTimeIncre,
		VehicleBasicAmor,
		EnableEffectForAide,
		EnableEffectForReaction,
		VehicleDamageReflect,
		VehicleDamageRage,
		AideShootCrit,
		ReactionCrit,
		RageRevSpeed,
	}
	public static string StuffKey = "Gear";
	public static string BoostKey = "Core";
	#region Inner classes
	/// <summary>
	/// The constructor fills all four Boosts slots with default descriptors, so no slot is null
	/// before it is edited.
	/// </summary>
	[System.Serializable]public 
	class Vehicle
	{
		public string Key;
		public string OwnerKey;
		public string Name {
			get {
				return Localization.instance.Get("Vehicle_" + Key);
			}
		}
		public float BasicHP;
		public float BasicAmmor;
		public float BasicGrowableAmmor;
		public float BasicShootInterval;
		public float BasicCritTime;
		public float BasicAbsorbHP;
		public bool EnableEffectForAide;
		public bool EnableEffectForReaction;
		public float BasicAideShootDamage;
		public float BasicAideShootRange;
		public float BasicAideShootInterval;
		public float BasicAideShootCrit;
		public float BasicReactionFreq;
		public float BasicReactionDamage;
		public float BasicReactionRange;
		public float BasicReactionCrit;
		public float BasicDamageReflect;
		public float ScoreBias = 1f;
		public string UnlockCity = "YC";
		public int ForceUnlockSpend = 1000;
		public float BoostSpendScale = 1f;
		public float PowerSpendScale = 1f;
		public float SkillCD = 10f;
		public int SkillSpendBasicBias = 100;
		public int SkillSpendMultiBias = 2;
		public BoostDesc[] Boosts = new BoostDesc[4];
		public Vehicle()
		{
			for( int i = 0; i < Boosts.Length; ++ i ){
				Boosts[i] = new BoostDesc();
			}
		}
	}
	#endregion
	#region Inner classes
	public enum BoostDispMode
	{
		Int,
		Percent,
		Float,
	}
	[System.Serializable]public 
	class BoostDesc
	{
		public BoostType BType = BoostType.AideShootDamage;
		public BoostDispMode DispMode = BoostDispMode.Int;
		public float[] ParamFloat;
		/// <summary>
		/// Value is ParamFloat[0] + ParamFloat[1] × rank^ParamFloat[2], so ParamFloat needs at
		/// least three entries; e.g. {1, 2, 0.5} at rank 4 gives 1 + 2 × 2 = 5.
		/// </summary>
		public float CalcValue( int rank )
		{
			return ParamFloat[0] + ParamFloat[1] * Mathf.Pow( rank, ParamFloat[2] );
		}
		/// <summary>
		/// Int rounds the value, Percent scales it by 100 and appends "%" (0.25 becomes "25%"), and
		/// Float keeps one decimal (1.24 becomes "1.2").
		/// </summary>
		public string GetValueStr( int rank )
		{
			float value = CalcValue(rank);
			if( DispMode == BoostDispMode.Int ){
				return Mathf.RoundToInt(value).ToString();
			}else if( DispMode == BoostDispMode.Percent ){
				return (Mathf.RoundToInt(value*100.0f)).ToString() + "%";
			}else if( DispMode == BoostDispMode.Float ){
				return string.Format("{0:0.0}",value);
			}
			return value.ToString();
		}
	}
	#endregion
	[HideInInspector]
	[SerializeField]List<Vehicle> m_vehicles = new List<Vehicle>();
	/// <summary>
	/// Key cache read only by GetVehicle. It is filled from m_vehicles in Start, while AddVehicle,
	/// RemoveVehicle and UpdateVehicle change only the list. A duplicate Key in the list makes
	/// Dictionary.Add throw.
	/// </summary>
	Dictionary<string, Vehicle> m_dic_vehicles = new Dictionary<string, Vehicle>();
	#region Public Interfaces
	void BuildDictionary()
	{
		m_dic_vehicles.Clear();
		foreach( Vehicle v in m_vehicles ){
			m_dic_vehicles.Add( v.Key, v );
		}
	}
	public List<Vehicle> Vehicles {
		get {
			return m_vehicles;
		}
	}
	public static int VehicleLifeRevExpend {
		get {
			return 50;
		}
	}
	#endregion
	#region For unity.Awake/Destroy/Update
	void Awake()
	{
		Instance = this;
		PlayerInfo.OnLevelClear += OnLevelClear;
	}
	void OnDestroy()
	{
		Instance = null;
		PlayerInfo.OnLevelClear -= OnLevelClear;
	}
	void Start () {
		BuildDictionary();
	}
	void Update () {
	}
	#endregion
	#region Modify, QUERY, SETUP Related
	public bool AddVehicle( Vehicle vehicle )
	{
		Vehicle v = FindVehicle(vehicle.Key);
		if( v != null ) return false;
		m_vehicles.Add(vehicle);
		return true;
	}
	public bool RemoveVehicle( Vehicle vehicle )
	{
		Vehicle v = FindVehicle(vehicle.Key);
		if( v == null ) return false;
		m_vehicles.Remove(vehicle);
		return true;
	}
	/// <summary>
	/// Replaces the first entry with a matching Key, keeping its position in the list.
	/// </summary>
	public bool UpdateVehicle( Vehicle vehicle )
	{
		for( int i = 0; i < m_vehicles.Count; ++ i ){
			if( m_vehicles[i].Key == vehicle.Key ){
				m_vehicles[i] = vehicle;
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns null for an unknown key; before Start has run the cache is empty, so every lookup
	/// returns null.
	/// </summary>
	public Vehicle GetVehicle( string key )
	{
		if( !m_dic_vehicles.ContainsKey( key ) ) return null;
		return m_dic_vehicles[key];
	}
	public Vehicle FindVehicle( string key )
	{
		foreach( Vehicle v in Vehicles ){
			if( v.Key == key ){
				return v;
			}
		}
		return null;
	}
	public int GetVehicleIndex( string key )
	{
		for( int i = 0; i < Vehicles.Count; ++ i ){
			if( Vehicles[i].Key == key ){
				return i;
			}
		}
		return -1;
	}
	public static string GetSkillDescrib( Vehicle vehicle )
	{
		return Localization.instance.Get("VehicleSkill_" + vehicle.Key);
	}
	public static string GetBoostDescrib( Vehicle vehicle, int boost_idx )
	{
		BoostDesc bd = vehicle.Boosts[boost_idx];
		return Localization.instance.Get("Vehicle_"+bd.BType.ToString());
	}
	/// <summary>
	/// True only when the player owns the vehicle and each BoostRanks entry equals the last index
	/// of VehicleCfg.Inst.BoostSpend, which is 4 with the default five-entry table.
	/// </summary>
	public bool IsAllBoostFinish(string k)
	{
		PlayerInfo.VehicleInfo v = null;
		PlayerInfo.Instance.VehicleInfos.TryGetValue( k, out v );
		if( v == null ) return false;
		for( int i = 0; i < v.BoostRanks.Length; ++ i ){
			if( v.BoostRanks[i] != VehicleCfg.Inst.BoostSpend.Length - 1 ){
				return false;
			}
		}
		return true;
	}
	public bool CanUpgrade( string k, int idx )
	{
		// 是否解锁
		if( !PlayerInfo.Instance.VehicleInfos.ContainsKey(k) ) return false;
		// r selects the BoostToPower threshold for the current boost rank, and p is the power rank
		// of the same slot. Once p reaches the last threshold (25 by default), no upgrade is
		// allowed.
		int r = PlayerInfo.Instance.VehicleInfos[k].BoostRanks[idx];
		float p = PlayerInfo.Instance.VehicleInfos[k].PowerupRanks[idx];
		if( p >= VehicleCfg.Inst.BoostToPower[VehicleCfg.Inst.BoostToPower.Length-1] ) return false;
		// 是否升级核心，可以直接升
		if( VehicleCfg.Inst.BoostToPower[r] > p ){
			return PlayerInfo.Instance.GetStuffCountByRank( StuffKey, 99 ) >= 3;
		}
		// 再检查资料是否满足,阵营的区分
		string kt = BoostKey + k;
		// E.g. r = 1 and p = 10: the threshold is not above p, so the item BoostKey + k must cover
		// GetBoostSpend, which is 6 scaled by the vehicle's BoostSpendScale.
		return PlayerInfo.Instance.GetStuffCountByRank( kt, 99 ) >= VehicleCfg.Inst.GetBoostSpend(k,r);
	}
	/// <summary>
	/// Checks only boost slots 0 to 2 of each vehicle and stops at the first vehicle that can be
	/// upgraded.
	/// </summary>
	public bool CanUpgradeAnyVehicle()
	{
		foreach( Vehicle v in Instance.Vehicles )
		{
			if( CanUpgrade(v.Key, 0) ||
			    CanUpgrade(v.Key, 1) ||
			    CanUpgrade(v.Key, 2) )
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Stores DateTime.Now as text under a per-vehicle flag; GetActivitySec parses it back to
	/// measure elapsed time.
	/// </summary>
	public void ActActivity( string k )
	{
		string key = "Activity_Buy_" + k;
		PlayerInfo.Instance.SetFlags( key, System.DateTime.Now.ToString() );
	}
	/// <summary>
	/// Returns 0 if no window was ever started, otherwise ActivitySec minus the elapsed seconds.
	/// E.g. with 600 and a start 150 s ago the result is 450, and it turns negative once the window
	/// has passed.
	/// </summary>
	public int GetActivitySec( string k )
	{
		string key = "Activity_Buy_" + k;
		if( !PlayerInfo.Instance.Flags.ContainsKey(key) ) return 0;
		System.DateTime bt = System.DateTime.Parse(PlayerInfo.Instance.Flags[key]);
		return VehicleCfg.Inst.ActivitySec - (int)(System.DateTime.Now - bt).TotalSeconds;
	}
	/// <summary>
	/// Returns the first vehicle in list order that has seconds left in its window, or null if none
	/// has.
	/// </summary>
	public Vehicle GetActivityVehicle()
	{
		foreach( Vehicle v in Vehicles )
		{
			if( GetActivitySec( v.Key ) > 0 ) return v;
		}
		return null;
	}
	/// <summary>
	/// Uses the same timestamp scheme as ActActivity, under a separate flag prefix and timed by
	/// ActivityPowerSec.
	/// </summary>
	public void ActActivityPower( string k )
	{
		string key = "Activity_VP_" + k;
		PlayerInfo.Instance.SetFlags( key, System.DateTime.Now.ToString() );
	}
	public int GetActivityPowerSec( string k )
	{
		string key = "Activity_VP_" + k;
		if( !PlayerInfo.Instance.Flags.ContainsKey(key) ) return 0;
		System.DateTime bt = System.DateTime.Parse(PlayerInfo.Instance.Flags[key]);
		return VehicleCfg.Inst.ActivityPowerSec - (int)(System.DateTime.Now - bt).TotalSeconds;
	}
	#endregion
	#region PlayerInfo.Delegates
	void OnLevelClear( string city, string level, int star_mask, int star_mask_prev )
	{
		// Acts only on the first clear of the "Boss" level (no earlier stars). Each listed city
		// opens the window of one vehicle key, and any other city does nothing.
		if( star_mask_prev == 0 && level == "Boss" ){
			if( city == "THD" ){
				ActActivity( "DL" );
			}else if( city == "XL" ){
				ActActivity( "JY" );
			}else if( city == "JT" ){
				ActActivity( "CT" );
			}
		}
	}
	#endregion
}
