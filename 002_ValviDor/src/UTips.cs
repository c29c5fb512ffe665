using UnityEngine;

/// <summary>
/// Marks the top tip (prefab Prefabs/Game/UTips) so that ValviDor.Prompt.Top can find and remove
/// the one shown before.
/// </summary>
public class UTips : MonoBehaviour
{
}
