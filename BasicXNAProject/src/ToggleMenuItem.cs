/*
 * Shows a two-option menu entry as its text plus ":Enabled" or ":Disabled", red while selected and
 * faded by alpha. It passes each new index to the change callback when one is set.
 */
using Microsoft.Xna.Framework;

sealed class ToggleMenuItem : SelectorMenuItem
{

    public ToggleMenuItem(MenuScreen screen, GameContext gameInstance, string name, bool selected, GameContext.MenuOptionCallBack callback)
        : base(screen, gameInstance, name, selected, callback)
    {
        optionCount = 2;
        // Index 0 draws Enabled and index 1 draws Disabled, so every toggle starts out disabled.
        selectedIndex = 1;//Disabled
    }

    public override void Draw(float alpha)
    {
        Color c = Color.White;
        if (selected)
        {
            c = Color.Red;
        }

        c.A = (byte)(255f * alpha);

        if(selectedIndex == 0)
            game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text + ":Enabled", c, scale);               
        else
            game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text + ":Disabled", c, scale);
    }

    public override void OnSelectionChanged()
    {
        if (onChanged != null)
            onChanged(selectedIndex);
    }
}
