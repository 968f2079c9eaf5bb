/*
 * Fades out tutorial tips once the player has used the matching control or a timeout has passed,
 * and fades all of them once the level ends in victory or defeat. types, arrows and labels are
 * parallel lists in which entry i of each describes the same tip, and hide removes all three
 * together. When no tips remain, the component disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TipText : MonoBehaviour
{
    public List<string> types;
    public List<UISprite> arrows;
    public List<UILabel> labels;

    float timeSinceLevelLoad;
    /// <summary>
    /// Set on victory or defeat and not cleared again, so the tips keep fading even after the state
    /// changes.
    /// </summary>
    bool levelEnded;

    void Update()
    {
        if (Singleton<GameManager>.Instance.stateManager.GetCurrentState() == Singleton<GameManager>.Instance.gameStates.victory || Singleton<GameManager>.Instance.stateManager.GetCurrentState() == Singleton<GameManager>.Instance.gameStates.defeat)
        {
            if (!levelEnded)
            {
                levelEnded = true;
            }
        }

        timeSinceLevelLoad += Time.deltaTime;

        if (types.Count > 0)
        {
            for (int i = 0; i < types.Count; i++)
            {
                if (!levelEnded)
                {
                    // A type with no matching case stays visible until the level ends.
                    switch (types[i])
                    {
                        case "accelerator":
                            // The alpha check keeps a tip fading once hide has started on it, even
                            // if the trigger no longer holds.
                            if ((timeSinceLevelLoad >= 5f && Singleton<GameManager>.Instance.accelerating == true) || labels[i].alpha < 1f)
                            {
                                hide(i);
                            }
                            break;

                        case "break":
                            if ((timeSinceLevelLoad >= 5f && Singleton<GameManager>.Instance.breaking == true) || labels[i].alpha < 1f)
                            {
                                hide(i);
                            }
                            break;

                        case "camera":
                            // Hides once more than 5 s have passed whatever the camera index, or
                            // at exactly 5 s with a camera other than index 0.
                            if ((timeSinceLevelLoad >= 5f && Singleton<GameManager>.Instance.GetCurrentCameraIndex() != 0) || (timeSinceLevelLoad > 5f || labels[i].alpha < 1f))
                            {
                                hide(i);
                            }
                            break;

                        case "steering":
                            if ((timeSinceLevelLoad >= 5f && Singleton<GameManager>.Instance.acumWheelRotation != 0) || labels[i].alpha < 1f)
                            {
                                hide(i);
                            }
                            break;

                        case "gearbox":
                            // Hides from 5 s once first gear is selected, or after 7 s regardless.
                            if ((timeSinceLevelLoad >= 5f && Singleton<GameManager>.Instance.currentGear == 1) || (timeSinceLevelLoad > 7f || labels[i].alpha < 1f))
                            {
                                hide(i);
                            }
                            break;

                        case "timed":
                            if (timeSinceLevelLoad >= 6f || labels[i].alpha < 1f)
                            {
                                hide(i);
                            }
                            break;
                    }
                } else
                {
                    hide(i);
                }
            }
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Each frame subtracts 0.01 + deltaTime from the arrow alpha and copies it to the label. At 60
    /// fps that is about 0.027 per frame, so a tip fades in roughly 38 frames (about 0.6 s). At
    /// zero the entry leaves all three lists.
    /// </summary>
    void hide(int id)
    {
        float alpha = arrows[id].alpha -= (0.01f + Time.deltaTime);
        labels[id].alpha = alpha;
        if (labels[id].alpha <= 0f)
        {
            types.RemoveAt(id);
            labels.RemoveAt(id);
            arrows.RemoveAt(id);
        }
    }
}
