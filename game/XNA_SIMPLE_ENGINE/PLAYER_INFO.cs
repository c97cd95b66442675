/*
 * Pairs a PLAYER object with the XNA PlayerIndex that identifies a controller.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct PLAYER_INFO
    {
        public PLAYER player;
        public PlayerIndex playerIndex;
    }
}
