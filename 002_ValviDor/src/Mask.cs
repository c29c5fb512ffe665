using UnityEngine;

/// <summary>
/// Marks a panel's background mask, whose Animator plays the closing fade (Setting.Close).
/// </summary>
public class Mask : MonoBehaviour
{
}
