/*
 * Three shockwave states, active, disappearing and inactive, numbered zero to two.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum ShockwaveStates
    {
        ACTIVE,
        DISAPPEARING,
        INACTIVE
    }
}
