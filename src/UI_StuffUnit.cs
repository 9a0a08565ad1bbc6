/*
 * Fills one loot sign with a count and an icon. Plain stuff uses the current vehicle's small image
 * for the quality, and any other key is taken as BoostKey followed by a vehicle key, with an icon
 * chosen by rank.
 */
using UnityEngine;

public class UI_StuffUnit : MonoBehaviour 
{
	public UITexture UITextureStuffIcon;
	public UILabel UILabelStuffCount;
	
	public void Create( string sk, int sqq, int count )
	{
		var key = sk;
		var qq = sqq;
		UILabelStuffCount.text = count.ToString();
		if( key == VehicleDB.StuffKey )
		{
			// The image suffix is quality+1, capped at 5.
			UITextureStuffIcon.mainTexture = (Texture)Resources.Load( "Vehicle/" + PlayerInfo.Instance.CurVehicle + "/Small/" + PlayerInfo.Instance.CurVehicle + "_" + Mathf.Min( 5, qq + 1 ) );
		}
		else
		{
			// Quality 0 gives rank 2 (max of 2 and 1), capped by that vehicle's BoostCount.
			int rank = Mathf.Min( VehicleDB.Instance.GetVehicle( key.Substring( VehicleDB.BoostKey.Length ) ).BoostCount, Mathf.Max( 2, qq + 1 ) );
			UITextureStuffIcon.mainTexture = (Texture)Resources.Load( "Vehicle/" + key.Substring( VehicleDB.BoostKey.Length ) + "/Small/Icon_" + key.Substring( VehicleDB.BoostKey.Length ) + "_" + rank );
		}
	}
}
