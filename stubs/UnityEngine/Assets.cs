// Stand-in for the Unity engine (UnityEngine): assets and components that would render or play.
// Nothing is drawn or heard; they keep the state the scripts read (sizes, lengths, colours).
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width => m_Width;
        public int height => m_Height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Reads the size from PNG data; other data is refused.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }

        internal static Sprite Blank(string name, int width = 100, int height = 100)
        {
            Texture2D tex = new Texture2D(width, height) { name = name };
            return new Sprite { texture = tex, rect = new Rect(0, 0, width, height), name = name };
        }
    }

    public class AudioClip : Object
    {
        internal float m_Length;

        public float length => m_Length;

        public bool UnloadAudioData() => true;

        internal static AudioClip Blank(string name, float length = 1f) => new AudioClip { name = name, m_Length = length };

        /// <summary>A clip with the real length of a PCM .wav file.</summary>
        internal static AudioClip FromWav(string path)
        {
            byte[] d = File.ReadAllBytes(path);
            int byteRate = 0, dataSize = 0;
            for (int i = 12; i + 8 <= d.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                int size = BitConverter.ToInt32(d, i + 4);
                if (id == "fmt ")
                    byteRate = BitConverter.ToInt32(d, i + 16);
                else if (id == "data")
                {
                    dataSize = Math.Min(size, d.Length - i - 8);
                    break;
                }
                i += 8 + size + (size & 1);
            }
            return Blank(Path.GetFileNameWithoutExtension(path), byteRate > 0 ? (float)dataSize / byteRate : 0f);
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Its parameters change nothing; its current clip lasts clipLength seconds (1 unless a layout says otherwise).</summary>
    public class Animator : Behaviour
    {
        [SerializeField] float clipLength = 1f;

        public void SetBool(string name, bool value) { }

        public void SetTrigger(string name) { }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            new[] { new AnimatorClipInfo { clip = new AnimationClip { name = name, length = clipLength } } };
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float duration = 1f;
        [SerializeField] float startDelay;

        public MainModule main => new MainModule(duration, startDelay);

        public struct MainModule
        {
            internal MainModule(float duration, float startDelay)
            {
                this.duration = duration;
                startDelayMultiplier = startDelay;
            }

            public float duration { get; }
            public float startDelayMultiplier { get; }
        }
    }

    public class SpriteRenderer : Component
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    /// <summary>Screen and world coordinates are the same here.</summary>
    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>A bundle is a folder holding one file per asset (a layout, .png or .wav), named after the asset.</summary>
    public class AssetBundle : Object
    {
        string m_Dir;

        /// <summary>Null when there is no such bundle.</summary>
        public static AssetBundle LoadFromFile(string path) => Directory.Exists(path) ? new AssetBundle { m_Dir = path, name = Path.GetFileName(path) } : null;

        public Object LoadAsset(string name) => UnityStandIn.Layout.LoadAsset(Path.Combine(m_Dir, name), typeof(Object));

        /// <summary>Nothing is held here; assets already loaded stay either way.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
