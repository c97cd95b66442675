/*
 * In-game GUI phases: intro, play, pause, winner display, name entry, record place, final.
 */
namespace XNA_SIMPLE_ENGINE
{
    public enum IngameScreenGuiTypes
    {
        INTRO_GUI,
        INGAME_GUI,
        PAUSE_GUI,
        TRANSITION_TO_WINNER_GUI,
        WINNER_GUI,
        FADE_OUT_WINNER_GUI,
        INSERT_NAME_GUI,
        SHOWING_RECORD_PLACE,
        FINAL_GUI
    }
}
