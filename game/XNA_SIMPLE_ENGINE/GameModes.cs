/*
 * Two game modes, SCORE_LIMIT and TIME_LIMIT, numbered zero and one.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum GameModes : int
    {
        SCORE_LIMIT,
        TIME_LIMIT
    }
}
