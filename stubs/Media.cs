// Stand-in for Unity's sound, art and UI types (UnityEngine.AudioSource, Sprite, Material, FontStyle;
// UnityEngine.UI.Text, Image): they keep what the game sets on them; nothing is played or drawn.
namespace UnityEngine
{
    public class AudioSource : Component
    {
        public bool mute, isPlaying;
        public void Play() => isPlaying = true;
        public void Play(ulong delay) => Play();
        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }
}
