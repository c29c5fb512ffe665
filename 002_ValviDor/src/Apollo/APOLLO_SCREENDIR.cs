/*
 * Screen direction choices: sensor, portrait and landscape, numbered 0, 1 and 2 by default.
 */
namespace Apollo
{
public enum APOLLO_SCREENDIR
{
	APO_SCREENDIR_SENSOR,
	APO_SCREENDIR_PORTRAIT,
	APO_SCREENDIR_LANDSCAPE
};
}
