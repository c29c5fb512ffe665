// Stand-in for NGUI's UICamera: the camera that handles the current UI event.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
}
