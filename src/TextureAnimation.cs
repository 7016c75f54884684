/*
 * Loads one or more frames of a sprite and picks the frame to show from a time value, moving on
 * one frame every 150 time units and wrapping around at the end.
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
    public class TextureAnimation
    {
        Texture2D[] TextureArray;

        public TextureAnimation(String ContentName, int FrameCount, ContentManager Content)
        {
            this.TextureArray = new Texture2D[FrameCount];
            if(FrameCount == 1)
                lock (SvScreenManager.instance.lockGDILoadContent)
                {
                    this.TextureArray[0] = Content.Load<Texture2D>("Sprite/"+ContentName);
                }
            else
                for (int i = 0; i < FrameCount; i++)
                {
                    lock (SvScreenManager.instance.lockGDILoadContent)
                    {
                        // Multi-frame paths get the index as at least two digits: frame 3 becomes
                        // the name plus "03", and frame 12 becomes the name plus "12".
                        if (i < 10) this.TextureArray[i] = Content.Load<Texture2D>("Sprite/" + ContentName + "0" + i.ToString());
                        else this.TextureArray[i] = Content.Load<Texture2D>("Sprite/" + ContentName + i.ToString());
                    }
                }
        }
        public Texture2D GetTexture(float Time)
        {
            // Example with eight frames and Time 1000: 1000/150 is about 6.67, modulo 8 it stays
            // 6.67, and the cast truncates it to frame 6.
            int i = (int)(Time/150 % TextureArray.Length);
            return this.TextureArray[i];
        }

    }
}
