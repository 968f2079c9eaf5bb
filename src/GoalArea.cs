using UnityEngine;

/// <summary>
/// A goal on the course. goalAreas holds the goals in course order, and the vehicle must enter
/// them in that order. Entering the next one with the score and crash requirements met passes it
/// and makes it the respawn point; the last one wins the level. Entering it with a requirement
/// unmet loses the level.
/// </summary>
public class GoalArea : MonoBehaviour
{
    public int scoreRequired;
    public int carCrashesRequired;

    void Start()
    {
        Singleton<GameManager>.Instance.goalAreas.Add(transform);
    }

    void OnTriggerEnter(Collider other)
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        if (gameManager.stateManager.GetCurrentState() != gameManager.gameStates.actionPhase || other.tag != "VEHICLE"
            || gameManager.goalAreas.IndexOf(transform) != gameManager.currentGoals + 1)
        {
            return;
        }

        if (gameManager.score >= scoreRequired && gameManager.carsCrashed >= carCrashesRequired)
        {
            EffectManager.PlayUnparentedEffect(gameManager.prefabs.fxGoal, gameObject);
            other.GetComponent<PlayerVehicle>().CheckpointSave(transform, Vector3.zero);

            // The last goal leaves currentGoals where it is, as the HUD reads the goal after it.
            if (gameManager.currentGoals + 2 < gameManager.goalAreas.Count)
            {
                gameManager.currentGoals++;
            }
            else
            {
                gameManager.stateManager.SetState(gameManager.gameStates.victory);
                gameManager.IncrementLevel();
                Instantiate(gameManager.prefabs.windowVictory);
            }
        }
        else
        {
            gameManager.stateManager.SetState(gameManager.gameStates.defeat);
            gameManager.IncDefeatCount();
            if (gameManager.ShowDefeatInterstitial())
            {
                AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
                gameManager.setInterstitialPending(true);
            }
            Instantiate(gameManager.prefabs.windowFailure);
        }
    }
}
