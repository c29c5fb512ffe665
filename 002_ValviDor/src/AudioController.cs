/*
 * Finds or builds one controller; GetSource lazily adds an AudioSource per layer to the
 * controller's own GameObject. muteLayer and selectLayerUnmute both go through GetSource, so
 * muting a layer that never played still creates its source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns one audio source per AudioLayers value and mutes or unmutes them as the settings say.
/// Made on first use and kept across scenes.
/// </summary>
public class AudioController : MonoBehaviour
{
    private static AudioController instance;
    private readonly Dictionary<AudioLayers, AudioSource> sources = new Dictionary<AudioLayers, AudioSource>();

    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AudioController>();
            }
            // Only a controller this getter builds is marked DontDestroyOnLoad; one found in the
            // scene is used as it is.
            if (instance == null)
            {
                var go = new GameObject("AudioController");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioController>();
            }
            return instance;
        }
    }

    public AudioSource GetSource(AudioLayers layer)
    {
        AudioSource source;
        // Unity's == makes a destroyed source compare equal to null, so a new one replaces it
        // instead of being returned.
        if (!sources.TryGetValue(layer, out source) || source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.loop = layer == AudioLayers.Background;
            sources[layer] = source;
        }
        return source;
    }

    public void muteLayer(AudioLayers layer)
    {
        GetSource(layer).mute = true;
    }

    public void selectLayerUnmute(AudioLayers layer)
    {
        GetSource(layer).mute = false;
    }
}
