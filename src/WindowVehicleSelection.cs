/*
 * Vehicle-selection window; only Window's reparenting applies to it.
 */
using UnityEngine;

public class WindowVehicleSelection : Window
{
    void Start()
    {
    }

    void Update()
    {
    }
}
