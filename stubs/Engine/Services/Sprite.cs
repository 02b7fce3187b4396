// Stand-in for the Unity engine's Sprite (not the real engine): a rectangle of a texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D tex;
        Rect area;

        /// <summary>A blank asset, as the engine makes for a field the missing scene would have set.</summary>
        protected Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.tex = texture;
            sprite.area = rect;
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }

        public Texture2D texture
        {
            get { return tex; }
        }

        public Rect rect
        {
            get { return area; }
        }
    }
}
