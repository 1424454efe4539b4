/*
 * Empty component, declaring only its class with no members.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class StadiaKeyboardButtonsUI : MonoBehaviour
{
   
}
