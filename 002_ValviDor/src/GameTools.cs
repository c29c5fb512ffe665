using UnityEngine;

/// <summary>
/// Plays the clips named by UpSoundDataDef and quits the application.
/// </summary>
public static class GameTools
{
    /// <summary>
    /// Loads "folder/name" from the resources (folder by kind, name by sound) and plays it on the
    /// layer of its kind: background music loops on Background, voices replace each other on
    /// Foreground, game effects overlap on Oneshot.
    /// </summary>
    public static void PlaySound(TSoundKindType kind, TSoundType sound)
    {
        string path = UpSoundDataDef.kSoundFolder[(int)kind] + "/" + UpSoundDataDef.kSoundName[(int)sound];
        AudioClip clip = Resources.Load(path) as AudioClip;
        if (clip == null)
        {
            Logger.Log("GameTools: sound {0} not found.", path);
            return;
        }

        switch (kind)
        {
            case TSoundKindType.kSoundKind_Background:
                {
                    AudioSource source = AudioController.Instance.GetSource(AudioLayers.Background);
                    source.clip = clip;
                    source.Play();
                }
                break;
            case TSoundKindType.kSoundKind_Male:
            case TSoundKindType.kSoundKind_Female:
                {
                    AudioSource source = AudioController.Instance.GetSource(AudioLayers.Foreground);
                    source.clip = clip;
                    source.Play();
                }
                break;
            default:
                AudioController.Instance.GetSource(AudioLayers.Oneshot).PlayOneShot(clip);
                break;
        }
    }

    public static void Quit()
    {
        Application.Quit();
    }
}
