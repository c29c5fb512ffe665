// Stand-in for NGUI's UIRoot: marks the root of a UI; panels are added under it.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
