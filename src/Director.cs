/*
 * Picks which world screen to show when the scene starts, based on the fight return state in
 * PlayerInfo, then clears that state. The order of priority is a just cleared level, then the
 * BoostHero, BoostVehicle and LifeLeak flags, then a current tower level, then the current city,
 * and finally the world.
 */
using UnityEngine;

public class Director : MonoBehaviour {

	void Awake()
	{
	}

	void OnDestroy()
	{
	}

	void Start () {
		if(PlayerInfo.Instance.JustClearLevel != null)
		{
			if(PlayerInfo.Instance.JustClearLevel.Mode == WorldDB.LevelMode.Tower)
			{
				SceneWorld.Instance.ShowFightReady(false);
			}
			else {
				// The last level of a city leads back to the city only if that city's pass reward
				// is nonzero; otherwise the world map opens.
				if(PlayerInfo.Instance.JustClearLevel.Next == null)
				{
					if(PlayerInfo.Instance.GetRewardPassCity(PlayerInfo.Instance.JustClearLevel.Parent.Key) != 0)
						SceneWorld.Instance.ShowCity(PlayerInfo.Instance.CurCity);
					else
						SceneWorld.Instance.ShowWorld(false);
				}
				else
				{
					SceneWorld.Instance.ShowCity(PlayerInfo.Instance.CurCity);
				}
			}
		}
		else if((PlayerInfo.Instance.FRetFlag & PlayerInfo.FightReturnFlag.BoostHero) != 0) {
			SceneWorld.Instance.ShowHero();
		}
		else if((PlayerInfo.Instance.FRetFlag & PlayerInfo.FightReturnFlag.BoostVehicle) != 0) {
			SceneWorld.Instance.ShowVehicle();
		}
		else if((PlayerInfo.Instance.FRetFlag & PlayerInfo.FightReturnFlag.LifeLeak) != 0) {
			SceneWorld.Instance.ShowCity(PlayerInfo.Instance.CurCity);
			SceneWorld.Instance.PupopLifeLeak();
		}
		else if(PlayerInfo.Instance.CurLevel != null && PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
		{			
			SceneWorld.Instance.ShowFightReady(false);
		}
		else if(PlayerInfo.Instance.CurCity != null)
		{
			SceneWorld.Instance.ShowCity(PlayerInfo.Instance.CurCity);
		}
		else
		{
			SceneWorld.Instance.ShowWorld(true);
		}

		PlayerInfo.Instance.JustClearLevel	= null;
		PlayerInfo.Instance.IsJustWin		= false;
		PlayerInfo.Instance.IsJustLoss		= false;
		PlayerInfo.Instance.FRetFlag		= PlayerInfo.FightReturnFlag.None;
	}
	
	void Update () {
	}
}
