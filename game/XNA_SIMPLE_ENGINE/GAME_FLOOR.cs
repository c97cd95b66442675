/*
 * Per-floor settings: a material index, light positions, bonus spawn points and a bonus spawn
 * rate.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct GAME_FLOOR
    {
        public int materialIndex;
        public List<Vector3> lightsPositions;
        public List<GAME_MAP.SPAWN_POINT> bonusSpawnPoints;
        public float bonusSpawnRate;
    }
}
