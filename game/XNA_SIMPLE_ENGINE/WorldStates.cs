/*
 * World states from intro through play, pause and match ending to terminated.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum WorldStates : int
    {
        INTRO = 0,
        INGAME = 1,
        PAUSED = 2,
        MATCH_ENDING = 3,
        TERMINATED = 4
    }
}
