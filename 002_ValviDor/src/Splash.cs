/*
 * Plays the logo movie full screen with hidden controls, then loads the Login level.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    void Awake()
    {
        Handheld.PlayFullScreenMovie("Splash/logo.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        Application.LoadLevel("Login");
    }
}
