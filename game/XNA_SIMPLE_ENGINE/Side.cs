/*
 * Two sides, LEFT as zero and RIGHT as one, usable as array indices.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum Side : int
    {
        LEFT = 0,
        RIGHT = 1
    }
}
