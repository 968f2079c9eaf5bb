/*
 * Data for one floating score popup: when it was created, its transform and label, and the points
 * it adds once it has faded.
 */
using UnityEngine;

public class ScoreText 
{
    public float time;
    public Transform textTransform;
    public UILabel label;
    public int score;

    public ScoreText(string t, float tim, Transform trans, int amount)
    {
        time = tim;
        textTransform = trans;
        label = trans.gameObject.GetComponent<UILabel>();
        label.text = t;
        score = amount;
    }
}
