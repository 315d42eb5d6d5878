/*
 * A menu entry that runs a stored callback when activated, either directly or by handing it to the
 * screen's FadeIn, and can first mark its screen closed.
 */
using Microsoft.Xna.Framework;

sealed class ActionMenuItem : MenuItem
{
    private GameContext.Callback menuGameCallBack;
    public bool closeOnActivate;

    public bool useTransition;

    public ActionMenuItem(MenuScreen screen, GameContext gameInstance, string name, bool selected, GameContext.Callback callback)
        : base(screen, gameInstance, name, selected)
    {
        menuGameCallBack = callback;
    }

    public override void Activate()
    {
        // With a null callback, Activate does nothing at all, not even closing the screen.
        if (menuGameCallBack != null)
        {
            if (closeOnActivate)
            {
                // The screen is closed before the callback runs or the fade starts.
                screen.IsOpen = false;
            }

            if (useTransition)
            {
                screen.FadeIn(1, menuGameCallBack);
            }
            else
                menuGameCallBack();
        }
    }
}
