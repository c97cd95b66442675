/*
 * Marks an explosion at a position, giving it its own emitter filled by GAME_MAP.EMITTER.Copy and
 * then passed that position through TraslateEmitArea.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public class EXPLOSION
    {
        public Vector3 position;
        public GAME_MAP.EMITTER emitter;

        public EXPLOSION(ref Vector3 position, ref GAME_MAP.EMITTER emitter)
        {
            this.position = position;
            GAME_MAP.EMITTER.Copy(ref emitter, out this.emitter);
            this.emitter.TraslateEmitArea(ref position);
        }
    }
}
