/*
 * Two movement modes, CAMERA_RELATED or NONE, numbered zero and one.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum MovementMode : int
    {
        CAMERA_RELATED = 0,
        NONE = 1
    }
}
