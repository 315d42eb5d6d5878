/*
 * A menu item that steps an index through optionCount options with Left and Right, clamping at the
 * ends or wrapping when wraps is set, and calls OnSelectionChanged only when the index actually
 * moves.
 */
using Microsoft.Xna.Framework;
using XNACommon;

class SelectorMenuItem : MenuItem
{
    protected int optionCount;
    public int selectedIndex;
    protected float holdTime;
    protected GameContext.MenuOptionCallBack onChanged;
    public bool wraps;

    public SelectorMenuItem(MenuScreen screen, GameContext gameInstance, string name, bool selected, GameContext.MenuOptionCallBack callback)
        : base(screen, gameInstance, name, selected)
    {
        selectedIndex = 0;
        holdTime = 0;
        onChanged = callback;
    }

    public virtual void OnSelectionChanged()
    {
    }

    public override void Animate(float ellapsed, bool isActive)
    {
        int previousIndex = selectedIndex;

        // selected still holds last frame's focus here, because base.Animate updates it
        // afterwards, so input counts only once the item already had focus.
        if (selected)
        {
            if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Left, (int)screen.ControllerSlot))
            {
                // Left wins if both are pressed in one frame.
                selectedIndex--;
            }
            else if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Right, (int)screen.ControllerSlot))
            {
                selectedIndex++;
            }

            // With 3 options at index 2, Right gives 3, which becomes 0 when wrapping or stays 2
            // otherwise.
            if (selectedIndex >= optionCount)
            {
                if (wraps)
                {
                    selectedIndex = 0;
                }
                else
                {
                    selectedIndex = optionCount - 1;
                }
            }

            if (selectedIndex < 0)
            {
                if (wraps)
                {
                    selectedIndex = optionCount - 1;
                }
                else
                {
                    selectedIndex = 0;
                }
            }

            if(selectedIndex != previousIndex)
            {
                // holdTime counts seconds since the last change while focused; it does not advance
                // without focus.
                holdTime = 0;
                OnSelectionChanged();
            }
            else
            {
                holdTime += ellapsed;
            }
        }

        base.Animate(ellapsed, isActive);
    }
}
