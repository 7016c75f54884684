/*
 * Runs a fade as a small state machine on the inherited alpha: 0 idle, 1 rising by FadeSpeed per
 * second up to ActivateValue, 2 holding for Timer, 3 falling back to StartValue. StartAnim moves
 * it from idle to 1, ScreenFlip turns true when the hold ends, and Done turns true on return to
 * idle. LoadContent loads the texture and resets to a 0-to-1 fade at speed 1 with a one-second
 * hold.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DiggGame
{
    public class SvFadeAnimation : SvAnimation
    {
        Texture2D fadeTexture;
        public float StartValue;
        public float ActivateValue;
        public float FadeSpeed;
        public TimeSpan Timer;
        TimeSpan held;

        public int AnimState;
        public bool ScreenFlip;
        public bool Done;

        public SvFadeAnimation()
            :base()
        {
            StartValue = 0;
            ActivateValue = 0;
            FadeSpeed = 0;
            Timer = new TimeSpan (0,0,1);
            alpha = 0;
            AnimState = 0;
            ScreenFlip = false;
            Done = false;
        }
        /// <summary>
        /// Only an idle animation restarts; calling during a fade just clears Done and leaves the
        /// current state running.
        /// </summary>
        public void StartAnim()
        {
            Done = false;
            if (AnimState == 0)
            {
                ScreenFlip = false;
                held = TimeSpan.Zero;
                alpha = StartValue;
                AnimState = 1;
            }
        }
        public void LoadContent(ContentManager Content, string strImageName, string text, Vector2 position)
        {
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                fadeTexture = Content.Load<Texture2D>(strImageName);
            }
            base.LoadContent(Content, fadeTexture, text, position);
            StartValue = 0;
            ActivateValue = 1;
            FadeSpeed = 1;
            Timer = new TimeSpan(0, 0, 1);
            alpha = StartValue;
            AnimState = 0;
            ScreenFlip = false;
            Done = false;
        }

        public override void Update( GameTime gameTime, SvGameInput gameInput)
        {
            if (AnimState == 0)
                return;
            switch (AnimState)
            {
                case 1:
                    // Scaled by frame time: at FadeSpeed 1 and 60 frames a second alpha gains
                    // about 1/60 per frame and reaches 1 after about a second.
                    alpha += FadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (alpha >= ActivateValue)
                        AnimState++;
                    break;
                case 2:
                    held += gameTime.ElapsedGameTime;
                    if (held >= Timer)
                    {
                        ScreenFlip = true;
                        AnimState++;
                    }
                    break;
                case 3:
                    alpha -= FadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (alpha <= StartValue)
                    {
                        AnimState = 0;
                        Done = true;
                    }
                    break;
            }
            // Clamps after every step, so alpha stays within 0 to 1 even when a frame overshoots
            // the target.
            if (alpha <= 0)
                alpha = 0;
            else if (alpha >= 1)
                alpha = 1;
        }
    }
}
