/*
 * A selector whose options are consecutive integers; it hands the chosen value, not its index, to
 * the callback and draws it after the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

sealed class RangeSelectorMenuItem : SelectorMenuItem
{
    private List<int> _options;          

    public RangeSelectorMenuItem(MenuScreen screen, GameContext gameInstance, string name, bool selected, GameContext.MenuOptionCallBack callback)
        : base(screen, gameInstance, name, selected, callback)
    {
        _options = new List<int>();
    }

    public void FillRange(int min, int count)
    {
        // Appends min through min + count - 1, so min 1 and count 3 add 1, 2, 3; further calls
        // append more and optionCount tracks the total.
        for (int w = min; w < (min + count); w++)
            _options.Add(w);
        optionCount = _options.Count();
    }

   public override void OnSelectionChanged()
   {
       if (onChanged != null)
           onChanged(_options[selectedIndex]);
   }

   public override void Draw(float alpha)
   {
       Color c = Color.White;
       if (selected)
       {
           c = Color.Red;
       }

       c.A = (byte) (255f * alpha);
       
       game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text + ":"+ _options[selectedIndex], c, scale);
   }
}
