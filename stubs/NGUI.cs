// Stand-in for the NGUI widget plug-in: widgets hold their colour, alpha and text, and UICamera
// sends a tap, a hold or a drag to an object as NGUI's camera does. Nothing is drawn.
//
// Host members: UICamera.Press(go, isPressed), UICamera.Tap(go) and UICamera.Drag(go, delta).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    public void MakePixelPerfect()
    {
    }
}

public static class NGUITools
{
    public static float soundVolume = 1f;
}

public static class UICamera
{
    public enum ClickNotification
    {
        None,
        Always
    }

    public class MouseOrTouch
    {
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch;
    public static RaycastHit lastHit;

    /// <summary>A touch going down on go (true) or up (false); going up sends OnClick unless a
    /// drag cancelled it.</summary>
    public static void Press(GameObject go, bool isPressed)
    {
        lastHit = new RaycastHit { point = go.transform.position, transform = go.transform };
        if (isPressed)
        {
            currentTouch = new MouseOrTouch();
        }
        go.SendMessage("OnPress", isPressed);
        if (!isPressed && currentTouch.clickNotification != ClickNotification.None)
        {
            go.SendMessage("OnClick");
        }
    }

    public static void Tap(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>A drag by delta, touching go at an offset of delta from its centre.</summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (currentTouch == null)
        {
            currentTouch = new MouseOrTouch();
        }
        lastHit = new RaycastHit { point = go.transform.position + (Vector3)delta, transform = go.transform };
        go.SendMessage("OnDrag", delta);
    }
}
