/*
 * Models one sprite that spins, shrinks and falls: the constructor picks random spin, size and
 * velocity, each Update adds one to the vertical speed before moving, and Draw renders it with the
 * current rotation and scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DiggGame
{
    class Particle
    {
        public Texture2D texture;
        public Vector2 position;
        public float rotation;
        private float rotationchange;
        private float scale;
        private float scaleDecrease = 0.001f;
        private float maxScale;
        public int speedY;
        public int speedX;
        public bool isVisible = true;

        private static Random random = new Random();

        public Particle(Texture2D newTexture, Vector2 newPosition, float newScale)
        {
            maxScale = newScale;
            texture = newTexture;
            position = newPosition;
            // Next(-10, 10) gives -10 to 9, so after dividing by 100 the spin is -0.10 to 0.09 per
            // update; zero is replaced by 0.01 below.
            rotationchange = random.Next(-10, 10);
            rotationchange /= 100;
            // For newScale 100 this draws 50 to 99 and divides by 500, giving 0.1 to 0.198.
            scale = random.Next((int)maxScale / 2, (int)maxScale);
            scale /= 500;
            speedY = random.Next(-20, 10);
            speedX = random.Next(-10, 10);
            if (rotationchange == 0f)
                rotationchange = 0.01f;
        }

        public void Update(GraphicsDevice graphics)
        {
            speedY += 1;
            position.Y += speedY;
            position.X += speedX;
            rotation += rotationchange;
            if (scale > 0)
                scale -= scaleDecrease;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position, null, Color.White, rotation, new Vector2(250, 250), scale, SpriteEffects.None, 0f);
        }
    }
}
