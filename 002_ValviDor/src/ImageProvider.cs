using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts images on UITextures: remote ones downloaded once and then read from a cache under
/// persistentDataPath, local ones from the resources, cached ones from a file on disk. Made on
/// first use and kept across scenes, since downloads run as its coroutines.
/// </summary>
public class ImageProvider : MonoBehaviour
{
    private static ImageProvider instance;

    public static ImageProvider Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ImageProvider>();
            }
            if (instance == null)
            {
                var go = new GameObject("ImageProvider");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ImageProvider>();
            }
            return instance;
        }
    }

    private static string CacheFolder
    {
        get { return Application.persistentDataPath + "/ImageCache"; }
    }

    /// <summary>
    /// An empty url leaves the texture as it is.
    /// </summary>
    public void SetRemoteImage(UITexture texture, string url)
    {
        if (texture == null || string.IsNullOrEmpty(url))
        {
            return;
        }
        string cachePath = CacheFolder + "/" + CacheName(url);
        if (File.Exists(cachePath))
        {
            SetCachedImage(texture, cachePath);
        }
        else
        {
            StartCoroutine(Load(texture, url, cachePath));
        }
    }

    /// <summary>
    /// The name is that of a texture under Textures/ in the resources; its file extension (e.g.
    /// "hlsj_shop.png") is dropped.
    /// </summary>
    public void SetLocalImage(UITexture texture, string name)
    {
        if (texture == null || string.IsNullOrEmpty(name))
        {
            return;
        }
        var image = Resources.Load<Texture>("Textures/" + Path.ChangeExtension(name, null));
        if (image != null)
        {
            texture.mainTexture = image;
        }
        else
        {
            Logger.Log("ImageProvider: local image {0} not found.", name);
        }
    }

    public void SetCachedImage(UITexture texture, string path)
    {
        if (texture == null || string.IsNullOrEmpty(path))
        {
            return;
        }
        StartCoroutine(Load(texture, "file://" + path, null));
    }

    /// <summary>
    /// Loads the url into the texture (if it still exists) and, when cachePath is given, writes
    /// the downloaded bytes there.
    /// </summary>
    private IEnumerator Load(UITexture texture, string url, string cachePath)
    {
        WWW request = new WWW(url);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            Logger.Log("ImageProvider: loading {0} failed ({1}).", url, request.error);
            yield break;
        }
        if (cachePath != null)
        {
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllBytes(cachePath, request.bytes);
        }
        if (texture != null)
        {
            texture.mainTexture = request.texture;
        }
    }

    private static string CacheName(string url)
    {
        var hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(url));
        return System.BitConverter.ToString(hash).Replace("-", string.Empty);
    }
}
