/*
 * State and assets for the in-game screen GUI: the current GUI phase, the pause and match-finished
 * menus, and screen positions for player icons, scores, jackpot, timer and winner display. It also
 * holds the winner's name entry and record data, two boost bars and the textures drawn on the
 * screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public struct INGAME_SCREEN_GUI
    {
        /// <summary>
        /// Selects which phase of the in-game GUI is active, one of the IngameScreenGuiTypes
        /// values.
        /// </summary>
        public IngameScreenGuiTypes currentGui;

        public PAUSE_MENU pauseMenu;
        public MATCH_FINISHED_MENU finalMatchMenu;
        public Vector2 leftPlayerIconPos;
        public Vector2 rightPlayerIconPos;
        public Vector2 leftPlayerScorePos;
        public Vector2 rightPlayerScorePos;
        public Vector2 ballIconPos;
        public Vector2 jackpotTextPos;
        public Vector2 jackpotScorePos;
        public int totalJackpot;
        public Vector2 timerPos;
        public Vector2 winnerIconPos;
        public Vector2 winnerScorePos;
        public Vector2 winnerComboPos;
        public Vector2 winnerTextPos;
        public char[] winnerName;
        public int selectedLetterIndex;
        public int validCharIndex;
        public RECORD_DATA winnerRecordData;
        public int winnerRecordPlace;

        public Color jackPotColor;
        public Vector4 comboColor;
        public Vector2 complimentsPosition;

        public GUI_ELEMENTS.PROGRESSBAR leftBoostBar;
        public GUI_ELEMENTS.PROGRESSBAR rightBoostBar;

        public Rectangle pixelGridRectangle;
        public Texture2D pixelGridElement;
        public Texture2D ballIcon;
        public Texture2D combo;
        public Texture2D jackpot;
        public Texture2D arrow;
    }
}
