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
    public class MenuStringSelectItem : MenuHorizontalSelectItem
    {
        List<String> mStrings;

        public MenuStringSelectItem(Menu parentMenu, String title, bool selected, Menu.SetIntegerValue callback) : base(parentMenu, title, selected, callback) 
        {
            mCurrentOptionIndex = 0;
            mStrings = new List<String>();
        }

        public void addString(String newString)
        {
            mStrings.Add(newString);
            mNumOptions = mStrings.Count();
        }

        public override void Draw(float alphaFraction)
        {
            if (mNumOptions == 0)
                return;

            // default to white
            Color C = Color.White;
            // unless this item is selected, in which case it's red
            if (mSelected)
                C = Color.Red;

            C.A = (byte)(255.0f * alphaFraction);

            //draw the string thats selected on this item
            if (mCurrentOptionIndex == 0)
            {
                mParentMenu.DrawString(mPosition, mTitle + ": " + mStrings[mCurrentOptionIndex], C, mFontScale, mParentMenu.mItemAlignment, true);
            }
            else
            {
                mParentMenu.DrawString(mPosition, mTitle + ": " + mStrings[mCurrentOptionIndex], C, mFontScale, mParentMenu.mItemAlignment, true);
            }
        }

        public override void onItemChange()
        {
            if( mIntegerValueCallback != null )
                mIntegerValueCallback(mCurrentOptionIndex);
        }
    }
}
