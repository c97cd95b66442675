/*
 * Bonus kinds ADD_10 and MULTIBALL; TYPES_COUNT equals their count, two.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum BonusType : int
    {
        ADD_10 = 0,
        MULTIBALL = 1,

        TYPES_COUNT
    }
}
