/*
 * Difficulty levels easy, medium and hard, numbered zero to two.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum Difficulty : int
    {
        EASY,
        MEDIUM,
        HARD,
    }
}
