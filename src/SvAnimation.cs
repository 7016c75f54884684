using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DiggGame
{
    /// <summary>
    /// Base of the screen animations: one texture drawn at a position, scaled by Scale and faded
    /// by alpha (0 transparent to 1 opaque).
    /// </summary>
    public class SvAnimation
    {
        /// <summary>
        /// Same order as ScreenState; SvFadeAnimation.AnimState 2, the hold before the screen
        /// flip, is TransitionOff.
        /// </summary>
        public enum State
        {
            TransitionOn,
            Active,
            TransitionOff,
            Hidden,
        }

        protected float alpha;
        protected Texture2D texture;
        protected Vector2 position;

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        public float Scale = 1;

        public void LoadContent(ContentManager Content, Texture2D texture, string text, Vector2 position)
        {
            this.texture = texture;
            this.position = position;
        }

        public virtual void Update(GameTime gameTime, SvGameInput gameInput)
        {
        }

        /// <summary>
        /// Opens its own sprite batch, so it must be called outside any Begin/End pair.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(texture, position, null, Color.White * alpha, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
