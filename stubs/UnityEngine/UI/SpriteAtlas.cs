// Stand-in for Unity's UnityEngine.U2D (SpriteAtlas, SpriteAtlasManager): only the members this game calls.
// An atlas is a blank named asset; every sprite asked of it is a blank sprite with that name. Nothing
// here raises atlasRequested (no sprite is bound to a late-loaded atlas).
using System;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) { return Sprite.Blank(name); }
    }

    public static class SpriteAtlasManager
    {
        static SpriteAtlasManager() { Engine.Resetting += () => atlasRequested = null; }

        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}
