using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace GUI_ELEMENTS
{
    /// <summary>
    /// struttura dati che modella un elemento dei menu implementato nel gioco.
    /// ogni menu item ha un immagine riferita al suo stato attuale nel menu(selected, show,not_selected)
    /// </summary>
    public class MENU_ITEM
    {
        public string name = "NONAME";
        public bool enabled = true;
        /// <summary>
        /// One image index per ItemImageStates value below STATES_COUNT, all starting at 0.
        /// </summary>
        public int[] images = new int[(int)ItemImageStates.STATES_COUNT];

        public int textFontIndex = 0;
        public string text = "NULL";
        public Vector2 textRelativePosition = new Vector2(0, 0);

        public Rectangle destinationRectangle = new Rectangle();

        public ItemImageStates currentState = ItemImageStates.NORMAL;
        public ItemImageStates oldState;

        public string onSelectCue;
        public string onChooseCue;
        /// <summary>
        /// centra il testo del menu item
        /// </summary>
        /// <param name="spriteFont"></param>
        public void CenterText(SpriteFont spriteFont)
        {
            Vector2 textSize = spriteFont.MeasureString(text);

            // Width / 2 is integer division, so odd widths lose half a pixel; e.g. width 101 at X
            // 10 with 40-wide text gives X = 50 - 20 + 10 = 40.
            Vector2 halfTextSize = textSize / 2;
            //ricala la posizione in base al rettangolo di collimazione diel menu item
            textRelativePosition.X = destinationRectangle.Width / 2 - halfTextSize.X + destinationRectangle.X;
            textRelativePosition.Y = destinationRectangle.Height / 2 - halfTextSize.Y + destinationRectangle.Y;
        }
    }
}
