/*
 * Polls the keyboard and four gamepads once a frame and reports button presses as edges. Update
 * moves the current states into the last slots and then reads new ones. wasButtonPressed maps a
 * logical button to a key and a pad button, and is true only when that input is down now and was
 * up at the last Update. Update must run exactly once per frame before any queries; a second call
 * in the same frame makes last equal current and hides presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNACommon
{
    /// <summary>
    /// Keeps this and last frame's keyboard and gamepads, so a button can be caught on the frame it goes down
    /// </summary>
    public class XNAInputController
    {
        public class XNAInputData
        {
            public enum InputDataButtons
            {
                A,
                B,
                Start,
                Enter,
                Up,
                Down,
                Left,
                Right
            }
        }

        private KeyboardState mKeyboard;
        private KeyboardState mLastKeyboard;
        /// <summary>
        /// Slots 0 to 3 are filled by casting the index to PlayerIndex.
        /// </summary>
        private GamePadState[] maPads = new GamePadState[4];
        private GamePadState[] maLastPads = new GamePadState[4];

        // call once a frame
        public void Update()
        {
            mLastKeyboard = mKeyboard;
            mKeyboard = Keyboard.GetState();
            for (int i = 0; i < 4; i++)
            {
                maLastPads[i] = maPads[i];
                maPads[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        // true on the frame the button goes down
        public bool wasButtonPressed(XNAInputData.InputDataButtons lButton, int lnPlayerIndex)
        {
            Keys key = Keys.None;
            // Enter maps to no pad button, so pad stays 0 and only the keyboard can trigger it.
            Buttons pad = 0;
            switch (lButton)
            {
                case XNAInputData.InputDataButtons.A: key = Keys.Space; pad = Buttons.A; break;
                case XNAInputData.InputDataButtons.B: key = Keys.Back; pad = Buttons.B; break;
                case XNAInputData.InputDataButtons.Start: key = Keys.Escape; pad = Buttons.Start; break;
                case XNAInputData.InputDataButtons.Enter: key = Keys.Enter; break;
                case XNAInputData.InputDataButtons.Up: key = Keys.Up; pad = Buttons.DPadUp; break;
                case XNAInputData.InputDataButtons.Down: key = Keys.Down; pad = Buttons.DPadDown; break;
                case XNAInputData.InputDataButtons.Left: key = Keys.Left; pad = Buttons.DPadLeft; break;
                case XNAInputData.InputDataButtons.Right: key = Keys.Right; pad = Buttons.DPadRight; break;
            }

            // The keyboard is shared, so a key press counts for whatever player index is asked.
            if (mKeyboard.IsKeyDown(key) && mLastKeyboard.IsKeyUp(key))
                return true;
            // lnPlayerIndex must be 0 to 3, the range of the pad arrays.
            return pad != 0 && maPads[lnPlayerIndex].IsButtonDown(pad) && maLastPads[lnPlayerIndex].IsButtonUp(pad);
        }
    }
}
