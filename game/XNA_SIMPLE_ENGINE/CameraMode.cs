/*
 * Camera modes; NONE, numbered zero, is the only member here.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum CameraMode : int
    {
        NONE = 0,
    }
}
