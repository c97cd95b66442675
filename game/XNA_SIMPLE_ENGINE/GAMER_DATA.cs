/*
 * Holds an XNA GamerServices signed-in gamer together with a gamer profile.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace XNA_SIMPLE_ENGINE
{
    public struct GAMER_DATA
    {
        public SignedInGamer signedInGamer;
        public GamerProfile gamerProfile;
    }
}
