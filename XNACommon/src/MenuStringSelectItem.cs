using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNACommon
{
    /// <summary>
    /// Class allows for a string to be selected in menus, instead of ints only
    /// </summary>
    class MenuStringSelectItem : SelectorMenuItem
    {
        List<String> mStrings;

        public MenuStringSelectItem(MenuScreen parentMenu, GameContext gameInstance, String title, bool selected, GameContext.MenuOptionCallBack callback) : base(parentMenu, gameInstance, title, selected, callback) 
        {
            selectedIndex = 0;
            mStrings = new List<String>();
        }

        public void addString(String newString)
        {
            mStrings.Add(newString);
            optionCount = mStrings.Count();
        }

        public override void Draw(float alphaFraction)
        {
            if (optionCount == 0)
                return;

            // default to white
            Color C = Color.White;
            // unless this item is selected, in which case it's red
            if (selected)
                C = Color.Red;

            C.A = (byte)(255.0f * alphaFraction);

            //draw the string thats selected on this item
            if (selectedIndex == 0)
            {
                game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text + ": " + mStrings[selectedIndex], C, scale);
            }
            else
            {
                game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, position, Text + ": " + mStrings[selectedIndex], C, scale);
            }
        }

        public override void OnSelectionChanged()
        {
            if( onChanged != null )
                onChanged(selectedIndex);
        }
    }
}
