/*
 * Spawns particle-effect prefabs, either parented to a target or at a world position, and
 * schedules each instance's destruction from its particle duration. Every public Play method
 * instantiates the prefab, renames the instance to the prefab's name and hands it to SetAndPlay,
 * which returns the duration so callers can time follow-up work. The static fields are shared by
 * all callers and hold only the most recently spawned effect. IsEffectPlaying relies on the
 * renaming: it finds a live effect by searching the target's hierarchy for an object with the
 * prefab's name.
 */
using UnityEngine;
using System.Collections;

public static class EffectManager
{
    /// <summary>
    /// Overwritten by every spawn, so it refers only to the latest instance.
    /// </summary>
    static ParticleSystem currentEffect;
    static GameObject currentEffectGO = null;

    public static float PlayEffect(GameObject effectPrefab, GameObject target, float time = 0f, bool loop = false)
    {
        // Renaming to the prefab's name drops the "(Clone)" suffix that Instantiate adds, which is
        // what lets IsEffectPlaying match the instance by name.
        currentEffectGO = (GameObject)Object.Instantiate(effectPrefab);
        currentEffectGO.name = effectPrefab.name;
        currentEffectGO.transform.parent = target.transform;
        // The prefab's own world position is applied as a local offset from the target, so it acts
        // as the spawn offset relative to the parent.
        currentEffectGO.transform.localPosition = effectPrefab.transform.position;
        currentEffectGO.transform.localRotation = effectPrefab.transform.localRotation;
        return SetAndPlay(currentEffectGO, time, loop);
    }

    public static float PlayUnparentedEffect(GameObject effectPrefab, GameObject target)
    {
        // Spawned at the target's pose but not parented, so it stays in place when the target
        // moves; the prefab's position is then added as a world-space offset.
        currentEffectGO = (GameObject)Object.Instantiate(effectPrefab, target.transform.position, target.transform.rotation);
        currentEffectGO.transform.position += effectPrefab.transform.position;
        currentEffectGO.name = effectPrefab.name;
        return SetAndPlay(currentEffectGO);
    }

    public static float PlayUnparentedEffect(GameObject effectPrefab, Vector3 pos)
    {
        currentEffectGO = (GameObject)Object.Instantiate(effectPrefab, pos, effectPrefab.transform.rotation);
        currentEffectGO.transform.position += effectPrefab.transform.position;
        currentEffectGO.name = effectPrefab.name;
        return SetAndPlay(currentEffectGO);
    }

    /// <summary>
    /// The parameter hides the static field of the same name. Non-looping effects are destroyed
    /// after time seconds if it is nonzero, otherwise after the particle duration; looping ones are
    /// left alive. With no ParticleSystem on the root, nothing is scheduled and 0 is returned.
    /// Example: time 0 and duration 2.5 give destruction after 2.5 s and a return of 2.5.
    /// </summary>
    static float SetAndPlay(GameObject currentEffectGO, float time = 0f, bool loop = false)
    {
        currentEffect = currentEffectGO.GetComponent<ParticleSystem>();
        if (currentEffect != null)
        {
            if (!loop)
            {
                if (time != 0f)
                {
                    Object.Destroy(currentEffectGO, time);
                }
                else
                {
                    Object.Destroy(currentEffectGO, currentEffect.duration);
                }
            }
            return currentEffect.duration;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Schedules both the effect and parentGO for destruction after the same particle duration.
    /// </summary>
    static float SetAndPlay(GameObject currentEffectGO, GameObject parentGO)
    {
        currentEffect = currentEffectGO.GetComponent<ParticleSystem>();
        if (currentEffect != null)
        {
            Object.Destroy(currentEffectGO, currentEffect.duration);
            Object.Destroy(parentGO, currentEffect.duration);
            return currentEffect.duration;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Depth-first search over the target and all of its descendants, the target included,
    /// returning true on the first name match; the explicit stack avoids recursion.
    /// </summary>
    public static bool IsEffectPlaying(GameObject prefab, GameObject target)
    {
        System.Collections.Generic.Stack<Transform> stack = new System.Collections.Generic.Stack<Transform>();
        stack.Push(target.transform);
        while (stack.Count != 0)
        {
            Transform current = stack.Pop();

            if (prefab.name == current.gameObject.name)
            {
                return true;
            }

            foreach (Transform child in current)
            {
                stack.Push(child);
            }
        }
        return false;
    }
}
