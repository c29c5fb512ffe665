// Stand-in for Unity's rendering and media types: textures, camera, material, animator, audio.
// They keep the state the code reads back and log what a device would show or play.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        /// <summary>
        /// A new texture starts with Point, the enum's first value, whereas Unity creates textures
        /// with Bilinear filtering.
        /// </summary>
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipmap arguments are dropped, so a texture keeps only its size; Unity
        /// keeps the format it was made with.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            name = "";
        }

        /// <summary>
        /// Nothing is copied into the texture; Unity reads the pixels from the active render
        /// target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Debug.Log("[screen] read " + (int)source.width + "x" + (int)source.height + " pixels into a texture");
        }

        public void Apply() { }

        // A blank picture: a valid PNG of the texture's size is not needed by any caller, only its bytes.
        public byte[] EncodeToPNG()
        {
            return new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary only marks it destroyed; Unity hands
        /// released temporaries out again from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
                temp.destroyed = true;
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Shader shader { get; set; }

        // The blur parameters only matter to a GPU.
        public void SetVector(string propertyName, Vector4 vector) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Debug.Log("[screen] copy " + source.width + "x" + source.height);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            Debug.Log("[screen] blit " + (source != null ? source.width + "x" + source.height : "screen") + " pass " + pass);
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        // An orthographic UI camera of size 1 looking down the z axis at the screen centre.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = p - transform.position;
            return new Vector3(local.x * Screen.height / 2f + Screen.width / 2f, local.y * Screen.height / 2f + Screen.height / 2f, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * Screen.width / Screen.height, p.y + (v.y - 0.5f) * 2f, p.z + v.z);
        }

        public void Render()
        {
            Debug.Log("[screen] " + name + " renders" + (targetTexture != null ? " into a " + targetTexture.width + "x" + targetTexture.height + " texture" : ""));
        }
    }

    public class Animator : Behaviour
    {
        // Plays no animation, so a parameter changes nothing.
        public void SetBool(string name, bool value) { }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        // A muted source plays silently.
        public void Play()
        {
            if (!mute)
                Debug.Log("[sound] " + (clip != null ? clip.name : "(no clip)") + (loop ? " (loop)" : ""));
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("[movie] " + path + " (" + controlMode + ", " + scalingMode + ")");
            return true;
        }
    }
}
