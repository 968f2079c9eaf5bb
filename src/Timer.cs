/*
 * Adds each frame's time to the game manager's clock and shows it as TIME mm:ss. For example,
 * 125.7 seconds gives minutes "02" and seconds "05".
 */
using UnityEngine;

public class Timer : MonoBehaviour {
	
	private UILabel myLabel;
	
	// Use this for initialization
	void Start () {
		myLabel = GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
		Singleton<GameManager>.Instance.SetCurrentTime(Singleton<GameManager>.Instance.GetCurrentTime() + Time.deltaTime);
		
		string minutes = Mathf.Floor(Singleton<GameManager>.Instance.GetCurrentTime() / 60).ToString("00");
		string seconds = Mathf.Floor( Singleton<GameManager>.Instance.GetCurrentTime() % 60).ToString("00");
		
		myLabel.text ="TIME "+minutes+":"+seconds;
	}
}
