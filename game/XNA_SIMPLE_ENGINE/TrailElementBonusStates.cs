/*
 * Trail-element bonus states: spawn, active and destroyed, numbered zero to two.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum TrailElementBonusStates : int
    {
        SPAWN = 0,
        ACTIVE = 1,
        DESTROYED = 2
    }
}
