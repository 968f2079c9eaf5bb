/*
 * Drives the score HUD for the next goal area, showing "SCORE: current / required" colored by
 * whether the requirement is met and a pointer arrow while it is not. Add queues floating point
 * popups; each waits a second, rises and fades, and its score is credited to GameManager only once
 * it has fully faded. Update must run before Add, because Add reads the goal that Update picks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreShow : MonoBehaviour
{
    public GameObject scoreObject;
    public Color noColor;
    public Color yesColor;
    public UISprite arrow;

    /// <summary>
    /// Set by Update from the next goal area; it is null until the first Update.
    /// </summary>
    private GoalArea goalCtrl;
    private UILabel lab;
    private float secondsKeep = 1f;
    private List<ScoreText> texts = new List<ScoreText>();
    /// <summary>
    /// -1 differs from the starting currentGoals + 1 of 0, so the first Update loads a goal.
    /// </summary>
    private int lastCheckpoint = -1;
    private float yOffset = -80;

    void Start()
    {
        lab = GetComponent<UILabel>();
    }

    public void Add(string text, int score)
    {
        // Popups spawn only while the goal has a requirement that is not yet met.
        if (goalCtrl.scoreRequired > 0 && Singleton<GameManager>.Instance.score < goalCtrl.scoreRequired)
        {
            GameObject go = (GameObject)Instantiate(scoreObject, transform.position + transform.up * yOffset, transform.rotation);
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0f, yOffset, 0f);
            texts.Add(new ScoreText(text, Time.time, go.transform, score));
        }
    }

    void Update()
    {
        // The goal is reloaded only when GameManager advances currentGoals.
        if (lastCheckpoint != Singleton<GameManager>.Instance.currentGoals + 1)
        {
            lastCheckpoint = Singleton<GameManager>.Instance.currentGoals + 1;
            var goal = Singleton<GameManager>.Instance.goalAreas[Singleton<GameManager>.Instance.currentGoals + 1];
            goalCtrl = goal.gameObject.GetComponent<GoalArea>();

            if (goalCtrl.scoreRequired > 0)
            {
                lab.enabled = true;
                if (arrow != null && goalCtrl.scoreRequired > Singleton<GameManager>.Instance.score)
                {
                    arrow.alpha = 1f;
                }
            }
            else
            {
                lab.enabled = false;
                if (arrow != null && arrow.alpha > 0f)
                {
                    arrow.alpha = 0f;
                }
            }
        }
        if (goalCtrl.scoreRequired > Singleton<GameManager>.Instance.score)
        {
            lab.color = noColor;
        }
        else
        {
            lab.color = yesColor;

            if (arrow != null && arrow.alpha > 0f)
            {
                arrow.alpha = 0f;
            }
        }
        lab.text = "SCORE: " + Singleton<GameManager>.Instance.score + " / " + goalCtrl.scoreRequired;

        if (texts.Count > 0)
        {
            Vector3 pos = Vector3.zero;

            // Only the oldest popup animates out, and only once secondsKeep (1 s) has passed since
            // it was created.
            if (Time.time - texts[0].time > secondsKeep)
            {
                pos = texts[0].textTransform.localPosition;
                // The popup rises from yOffset (-80) to -24 at 300 units/s while its alpha falls
                // at 300/56 per second, so both finish together after 56/300, about 0.19 s.
                pos.y = Mathf.MoveTowards(pos.y, 56f + yOffset, Time.deltaTime * 300f);
                texts[0].textTransform.localPosition = pos;
                texts[0].label.alpha = Mathf.MoveTowards(texts[0].label.alpha, 0f, Time.deltaTime * 300f / 56f);

                if (texts[0].label.alpha == 0f)
                {
                    Destroy(texts[0].textTransform.gameObject);
                    // Points are credited here, so they appear in the total only after their popup
                    // is gone.
                    Singleton<GameManager>.Instance.score += texts[0].score;
                    texts.RemoveAt(0);
                }
            }
            // Each later popup sits 56 units below the one before it, capped at y 0, so the queue
            // follows the leading popup upward.
            if (texts.Count > 1)
            {
                for (int i = 1; i < texts.Count; i++)
                {
                    pos = texts[i].textTransform.localPosition;

                    pos.y = texts[i - 1].textTransform.localPosition.y - 56f;

                    if (pos.y > 0f)
                    {
                        pos.y = 0f;
                    }

                    texts[i].textTransform.localPosition = pos;
                }
            }
        }
    }
}
