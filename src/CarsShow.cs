/*
 * Shows the crash counter for the next goal area as crashes over the required number. The counter
 * is colored noColor until enough cars have crashed and yesColor after that.
 */
using UnityEngine;

public class CarsShow : MonoBehaviour {
	
	GoalArea goalCtrl;
	
	public Color noColor;
	public Color yesColor;
	
	public UILabel label;
	
	public UISprite arrow;
	
	private int lastCheckpoint = -1;
	
	// Update is called once per frame
	void Update () {
		// The GoalArea is fetched again only when currentGoals changes. The next goal is
		// goalAreas[currentGoals+1], e.g. with 0 goals reached it reads index 1.
		if(lastCheckpoint != Singleton<GameManager>.Instance.currentGoals+1){
			
			lastCheckpoint = Singleton<GameManager>.Instance.currentGoals+1;
			
			Transform goal = Singleton<GameManager>.Instance.goalAreas[Singleton<GameManager>.Instance.currentGoals+1];
				
			goalCtrl = goal.gameObject.GetComponent<GoalArea>();
			
			if(goalCtrl.carCrashesRequired>0){
				label.enabled = true;
				GetComponent<UISprite>().enabled = true;
				// The arrow is shown only while crashes still fall short of the requirement.
				if(arrow!=null && goalCtrl.carCrashesRequired>Singleton<GameManager>.Instance.carsCrashed){
					arrow.alpha = 1f;
				}
			}else{
				label.enabled = false;
				
				if(arrow!=null && arrow.alpha>0){
					arrow.alpha = 0f;
				}
				
				GetComponent<UISprite>().enabled = false;
			}
		}
		
		if(label.enabled){
			// Once enough cars have crashed, the label turns yesColor and the arrow is hidden.
			if(goalCtrl.carCrashesRequired > Singleton<GameManager>.Instance.carsCrashed ){
				label.color = noColor;
			}else{
				label.color = yesColor;
				
				if(arrow!=null && arrow.alpha>0){
					arrow.alpha = 0f;
				}
				
			}
		}
		
		label.text = Singleton<GameManager>.Instance.carsCrashed + "/" + goalCtrl.carCrashesRequired;
	}
}
