using Microsoft.Xna.Framework.Input;

namespace XNA_SIMPLE_ENGINE
{
    public struct VIRTUAL_PAD_THUMBSTICK
    {
        public float X;
        public float Y;
    }

    public struct VIRTUAL_PAD_BUTTONS
    {
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
        public ButtonState Y;
    }
}
