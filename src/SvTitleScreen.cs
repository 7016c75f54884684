/*
 * Shows a background picture with title music that does not loop. When the player presses start or
 * A, or once six whole seconds have passed, it moves on to the menu screen without a fade.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DiggGame
{
    class SvTitleScreen : SvScreenBase
    {
        Texture2D bkgTexture;
        TimeSpan timeoutScreen;

        public override void LoadContent()
        {
            base.LoadContent();
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                bkgTexture = screenManager.content.Load<Texture2D>("Background/FenrabexScreen");
            }
            timeoutScreen = TimeSpan.Zero;

            // The music starts when the screen loads and is stopped below, before the menu is
            // added.
            SvSoundPlayList.PlaySoundBackgroundNotLooped("title_bkg");
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        public override void UpdateGameInput(GameTime gameTime, SvGameInput gameInput)
        {
            // Unlike the splash screen, this update has no guide check, so the timer keeps running
            // while the guide is shown.
            timeoutScreen += gameTime.ElapsedGameTime;
            SvPlayerStatus.GetSignedInStatus();
            if (gameInput.GameStart || gameInput.btPressedButtonA() || timeoutScreen.Seconds > 5)
            {
                // The click sound plays only when the player skipped before the timeout.
                if (timeoutScreen.Seconds <= 5) SvSoundPlayList.PlaySoundEffektPlayList("button_select");
                SvSoundPlayList.soundBackground.StopSound();
                // Passing null here, where the splash screen passes its black fade animation.
                screenManager.AddScreen(new SvMenuScreen(), null);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(bkgTexture, rectScreen, Color.White);
            base.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
