using UnityEngine;

/// <summary>
/// The show vehicle on the vehicle-selection screen: it turns slowly, painted in the chosen colour.
/// </summary>
public class RotatingTractor : MonoBehaviour
{
    public float degreesPerSecond = 20f;
    public Renderer chassis;
    public Color[] colors;

    void Start()
    {
        UpdateChasisColor();
    }

    void Update()
    {
        transform.Rotate(Vector3.up * degreesPerSecond * Time.deltaTime);
    }

    public void UpdateChasisColor()
    {
        chassis.material.color = colors[Singleton<GameManager>.Instance.GetVehicleCurrentColor()];
    }
}
