using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    ///  struttura che modellizza un thumbstick 
    /// </summary>
    public struct VIRTUAL_PAD_THUMBSTICK
    {
        /// <summary>
        /// Both axes are set to 0 when SetAtRest puts the pad at rest.
        /// </summary>
        public float X;
        public float Y;
    }
}
