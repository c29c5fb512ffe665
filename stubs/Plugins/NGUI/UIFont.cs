// Stand-in for NGUI's UIFont: a bitmap font component, only handed to labels.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
