/*
 * Rating button that needs two clicks when requireConfirm is set. The first click swaps the first
 * text sprite for the second and clears the flag; the next click logs analytics, opens the store
 * page and closes the parent window if one is set.
 */
using UnityEngine;

public class ButtonRateMe : MonoBehaviour {
	
	public GameObject parentWindow;
	public UISprite spriteTextOne;
	public UISprite spriteTextTwo;
	public bool requireConfirm = true;
	
	// Use this for initialization
	void Start () {
		
		if(spriteTextOne!=null && spriteTextTwo!=null){
			
			spriteTextOne.gameObject.SetActiveRecursively(true);
			spriteTextTwo.gameObject.SetActiveRecursively(false);
			
		}
	}
	
	void OnClick(){
		
		if(!requireConfirm){
			
			// Having both sprites marks the rate-me popup, so the event is logged under the rating
			// screen rather than the back-page menu.
			if(spriteTextOne!=null && spriteTextTwo!=null){
				
				GoogleAnalytics.instance.LogEvent("Rate Screen", "Yes");
			}
			else {
			
				GoogleAnalytics.instance.LogEvent("Backpage button click", "Rate (Open store)");
			}
			
			string link = "market://details?id=com.evlerel.stuntarena2";
			Application.OpenURL(link);
			
			if(parentWindow!=null){
				Destroy(parentWindow);
			}
			
		}else{
			
			requireConfirm = false;
			
			if(spriteTextOne!=null && spriteTextTwo!=null){
			
				spriteTextOne.gameObject.SetActiveRecursively(false);
				spriteTextTwo.gameObject.SetActiveRecursively(true);
			
			}
		}
	}
}
