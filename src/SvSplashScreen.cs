/*
 * Shows a full-screen background first and counts how long it has been shown. When the player
 * presses start or A, or once three whole seconds have passed, it adds the title screen behind a
 * black fade. LoadContent must run before the first update or draw, because it loads the textures
 * and zeroes the timer.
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
using Microsoft.Xna.Framework.Storage;
using DiggGame;
#endregion

namespace DiggGame
{
    public class SvSplashScreen : SvScreenBase
    {
        Texture2D bkgTexture;
        Texture2D titleTexture;

        SvFadeAnimation fade;

        TimeSpan timeoutScreen;

        public override void LoadContent()
        {
            base.LoadContent();
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                bkgTexture = screenManager.content.Load<Texture2D>("Background/splashscreen");
                titleTexture = screenManager.content.Load<Texture2D>("Misc/GeologyBuisness");
            }
            timeoutScreen = TimeSpan.Zero;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void UpdateGameInput(GameTime gameTime, SvGameInput gameInput)
        {
            // Returning here while the system guide is open also pauses the timer, because time is
            // only added further down.
            if (Guide.IsVisible) return;

            SvPlayerStatus.GetSignedInStatus();
            
            timeoutScreen += gameTime.ElapsedGameTime;
            // Seconds is the whole-second part of the elapsed time, so the timeout fires once 3.0
            // seconds are reached; at 2.9 it is still 2.
            if (gameInput.GameStart || gameInput.btPressedButtonA() || timeoutScreen.Seconds > 2)
            {
                if (timeoutScreen.Seconds <= 2) SvSoundPlayList.PlaySoundEffektPlayList("button_select");
                //Fade Screen
                fade = new SvFadeAnimation();
                // The fade uses the Misc/PixelBlack texture scaled by the screen width, running
                // from 0 to 1 at speed 2.
                fade.LoadContent(content, "Misc/PixelBlack", "", Vector2.Zero);
                fade.StartValue = 0.0f;
                fade.ActivateValue = 1f;
                fade.FadeSpeed = 2F;
                fade.Timer = new TimeSpan(0, 0, 0);
                fade.Scale = rectScreen.Width;
                screenManager.AddScreen(new SvTitleScreen(),fade);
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
