/*
 * Bonus place states from spawn through active and disappearing to destroyed.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum BonusPlaceStates : int
    {
        SPAWN = 0,
        ACTIVE = 1,
        DISAPPERAING = 2,
        DESTROYED = 3
    }
}
