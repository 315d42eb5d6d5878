/*
 * A menu text entry that eases its scale between 1 and _growthSize as focus comes and goes, and
 * calls the overridable Activate when Enter is pressed on its screen's controller slot. Animate
 * takes elapsed seconds and whether the item has focus; Draw renders the text at the current
 * scale.
 */
using System;
using Microsoft.Xna.Framework;
using XNACommon;

class MenuItem
{
    public String Text;
    protected bool selected;
    protected GameContext game;
    protected float scale;
    public Vector2 position;
    protected MenuScreen screen;
    private float _timer;
    private int _framesActive;
    /// <summary>
    /// The grow or shrink takes this many seconds; with _growthSize 1.7 a selected item reaches 1.7
    /// times size after 0.2 s.
    /// </summary>
    private float _transitionTime = 0.2f;
    private float _growthSize = 1.7f;

    public MenuItem(MenuScreen screen, GameContext gameInstance, string name, bool selected)
    {
        this.screen = screen;
        game = gameInstance;
        Text = name;
        scale = 1;
        this.SetSelected(selected);
    }

    public void SetSelected(bool selected)
    {
        _framesActive = 0;
        // A full timer makes the next Animate give the end scale at once, with no easing.
        _timer = _transitionTime;
        this.selected = selected;
    }
    public void SetPosition(Vector2 vec)
    {
        position = vec;
    }

    public virtual void Animate(float ellapsed, bool isActive)
    {
        if (isActive != selected)
        {
            // A focus change only restarts the timer and frame count; the easing begins on the
            // following call.
            _timer = 0;
            _framesActive = 0;
        }
        else
        {
            _timer += ellapsed;

            // trans runs from 0 to 1; after 0.1 s it is 0.5, giving scale 1 + 0.7 × 0.5 = 1.35
            // whether growing or shrinking.
            float trans = _timer / _transitionTime;

            if (trans > 1)
                trans = 1;

            if (selected)
            {
                scale = 1 + (_growthSize - 1) * trans;
            }
            else
            {
                scale = _growthSize - (_growthSize - 1) * trans;
            }
        }
        selected = isActive;

        if (selected)
        {
            // _framesActive is still 0 on the call where focus arrived, so an Enter press in that
            // same frame does not activate.
            if (_framesActive > 0 && game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Enter, (int)screen.ControllerSlot))
                Activate();
        }
        _framesActive++;
    }

    public virtual void Activate()
    {
    }

    /// <summary>
    /// Draws for the menu screens
    /// </summary>
    /// <param name="alpha"></param>
    public virtual void Draw(float alpha)
    {
        Color c = Color.Red;

        if(!selected)
            c = Color.White;

        // alpha is taken as 0 to 1; 0.5 gives A = 127 after truncation.
        c.A = (byte)(255f * alpha); 

        if(selected)
            game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text, c, scale);
        else
            game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text, c, scale);
    }
}
