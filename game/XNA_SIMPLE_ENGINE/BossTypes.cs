/*
 * Boss type values; SPAWN, numbered zero, is the only member.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum BossTypes : int
    {
        SPAWN = 0,
    }
}
