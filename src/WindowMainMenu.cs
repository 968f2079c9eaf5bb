/*
 * Main menu window; its behaviour comes only from Window's reparenting.
 */
using UnityEngine;

public class WindowMainMenu : Window
{
    public GameObject mainMenuObject;

    void Start()
    {
    }

    void Update()
    {
    }
}
