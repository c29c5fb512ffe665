using UnityEngine;

/// <summary>
/// Plays the clips named by UpSoundDataDef and quits the application.
/// </summary>
public static class GameTools
{
    /// <summary>
    /// Loads "Sound/folder/name" from the resources (folder by kind, name by sound) and plays it on the
    /// layer of its kind: background music (looping) on Background, game effects on Oneshot,
    /// voices on Foreground. A new sound replaces the one playing on its layer.
    /// </summary>
    public static void PlaySound(TSoundKindType kind, TSoundType sound)
    {
        string path = "Sound/" + UpSoundDataDef.kSoundFolder[(int)kind] + "/" + UpSoundDataDef.kSoundName[(int)sound];
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Logger.Log("GameTools: sound {0} not found.", path);
            return;
        }

        AudioLayers layer = kind == TSoundKindType.kSoundKind_Background ? AudioLayers.Background
            : kind == TSoundKindType.kSoundKind_Game ? AudioLayers.Oneshot : AudioLayers.Foreground;
        AudioSource source = AudioController.Instance.GetSource(layer);
        source.clip = clip;
        source.Play();
    }

    public static void Quit()
    {
        Application.Quit();
    }
}
