using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// struttura dati che fornisce le apposite informazioni su un gamepad del xbox 360 (xbox live)
    /// </summary>
    public struct VIRTUAL_PAD 
    {
        /// <summary>
        /// Nested structs, so assigning through buttons or a stick writes into this pad's own copy.
        /// </summary>
        public VIRTUAL_PAD_BUTTONS buttons;
        public VIRTUAL_PAD_THUMBSTICK leftThumbStick;
        public VIRTUAL_PAD_THUMBSTICK rightThumbStick;
        public float leftTrigger;
        public float rightTrigger;
        /// <summary>
        /// permette di settare agli stati di "default" il gamepad virtuale contennuto
        /// </summary>
        public void SetAtRest()
        {
            // Being a struct, this resets only the instance it is called on; calling it on a copy,
            // such as a property's return value, leaves the stored pad unchanged.
            buttons.A = ButtonState.Released;
            buttons.B = ButtonState.Released;
            buttons.X = ButtonState.Released;
            buttons.Y = ButtonState.Released;

            leftThumbStick.X = 0;
            leftThumbStick.Y = 0;

            rightThumbStick.X = 0;
            rightThumbStick.Y = 0;

            leftTrigger = 0;
            rightTrigger = 0;
        }
    }
}
