using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// struttura che modellizza i pulsanti di un gamepad virtuale
    /// </summary>
    public struct VIRTUAL_PAD_BUTTONS
    {
        /// <summary>
        /// Only the four face buttons; SetAtRest must also reset any field added here.
        /// </summary>
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
        public ButtonState Y;
    }
}
