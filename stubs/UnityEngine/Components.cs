// Stand-in for the game engine's textures, renderers, 2D physics and audio. There is no renderer,
// no physics and no speaker here: the host delivers contacts, and sounds are printed.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24,
        RGBA32
    }

    /// <summary>A blank texture of its size: nothing is rendered, so ReadPixels reads nothing.</summary>
    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { name = texture.name, texture = texture, pixelsPerUnit = pixelsPerUnit };
    }

    public class Material : Object
    {
    }

    public class Font : Object
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public int fontSize;
        public Color color = Color.white;
        public Font font;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Rigidbody2D : Component
    {
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    /// <summary>A contact, made by the host since no physics runs here.</summary>
    public class Collision2D
    {
        public Collision2D(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine("sound: play " + clip?.name);
        public void Stop() => Console.WriteLine("sound: stop " + clip?.name);
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Console.WriteLine($"sound: {clip?.name} at {volumeScale}");
    }
}
