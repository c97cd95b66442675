/*
 * Player states: spawn, playing, the upgrade-house sequence, and exploding.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum PlayerStates : int
    {
        SPAWN,
        PLAYING,
        JUMPING_TO_UPGRADE_HOUSE,
        INTO_UPGRADE_HOUSE,
        UPGRADE_FINISHED,
        EXITING_FROM_UPGRADE_HOUSE,
        EXPLODING
    }
}
