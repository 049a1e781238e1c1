/*
 * Shows the keyboard and hides the beat pad when given true, and the reverse when given false.
 */
using UnityEngine;

public class SwitcherController : MonoBehaviour
{
    public GameObject Keyboard;
    public GameObject Beatpad;
    
    public void OnValueChange(bool keyboardSelected)
    {
        Keyboard.SetActive(keyboardSelected);
        Beatpad.SetActive(!keyboardSelected);
    }
}
