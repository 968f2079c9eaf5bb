/*
 * Turns the wheelie button or the space key into GameManager's wheelie flag, but blocks it and
 * shows a countdown while wheelieRecharge is above zero.
 */
using UnityEngine;

public class Wheelie : MonoBehaviour
{
    bool buttonBeingPressed;
    public UILabel label;
    public GameObject rechargeLabel;

    void OnPress(bool isPressed)
    {
        // NGUI press callback; the state is kept between frames until the release arrives.
        buttonBeingPressed = isPressed;
    }

    void Update()
    {
        if (Singleton<GameManager>.Instance.wheelieRecharge > 0)
        {
            rechargeLabel.SetActive(true);
            Singleton<GameManager>.Instance.wheelie = false;
            // The ceiling shows whole seconds left, so 2.3 displays as "3".
            label.text = Mathf.Ceil(Singleton<GameManager>.Instance.wheelieRecharge).ToString();
        }
        else
        {
            rechargeLabel.SetActive(false);
            if (buttonBeingPressed || Input.GetKey("space"))
            {
                Singleton<GameManager>.Instance.wheelie = true;
            }
            else
            {
                Singleton<GameManager>.Instance.wheelie = false;
            }
        }
    }
}
