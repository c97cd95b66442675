/*
 * Bundles a game map with its asset name and a ContentManager.
 */
using Microsoft.Xna.Framework.Content;

namespace XNA_SIMPLE_ENGINE
{
    public struct MAP_INFO
    {
        public GAME_MAP.MAP map;
        public string assetName;
        public ContentManager content;
    }
}
