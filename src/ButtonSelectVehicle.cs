/*
 * On click, writes vehicleIndex into the game manager's currentVehicleIndex.
 */
using UnityEngine;

public class ButtonSelectVehicle : MonoBehaviour {

	public int vehicleIndex;
	
	void OnClick(){
		Singleton<GameManager>.Instance.currentVehicleIndex = vehicleIndex;
	}
}
