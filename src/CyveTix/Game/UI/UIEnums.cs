/*
 * Lists UI transition phases and input event kinds; in UIEventType each PascalCase name and its
 * lowercase twin share a value, e.g. MouseUp and mouseUp are both 1.
 */
namespace CyveTix.Game.UI
{
    // Enums ------------------------------------------------
    public enum UITransitionState
    {
        None,
        FadeIn,
        Opaque,
        FadeOut,
        Transparent,
        Changed
    }

    public enum UIEventType
    {
        MouseDown,
        mouseDown = 0,       
        MouseUp,
        mouseUp = 1,
        MouseMove,
        mouseMove = 2,
        MouseDrag,
        mouseDrag = 3,
        KeyDown,
        keyDown = 4,
        KeyUp,
        keyUp = 5
    }
}
