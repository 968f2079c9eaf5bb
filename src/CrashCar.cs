using UnityEngine;

/// <summary>
/// A car on the course. The first time the vehicle hits it, it counts as a crashed car and plays
/// the crash effect; later hits count no more.
/// </summary>
public class CrashCar : MonoBehaviour
{
    bool crashed;

    void OnCollisionEnter(Collision collision)
    {
        if (crashed || collision.gameObject.tag != "VEHICLE")
        {
            return;
        }
        crashed = true;
        Singleton<GameManager>.Instance.carsCrashed++;
        EffectManager.PlayUnparentedEffect(Singleton<GameManager>.Instance.prefabs.fxCrash, gameObject);
    }
}
