/*
 * Rate-me popup; all of its behaviour comes from Window's reparenting.
 */
using UnityEngine;

public class PopUpRateMe : Window
{
}
