/*
 * Represents one mined stone that scrolls left, is held at x = 600 until mined, then moves off
 * screen. The constructor rolls a stone type from Stone.stone_List and updates that stone's found
 * flag and count. Update advances movement and mining and returns the price once; Draw renders the
 * stone, plus a glow for first-time finds, which needs LoadLootContent to have run.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DiggGame
{
    class Loot
    {
        /// <summary>
        /// True only when the rolled stone had not been found before; it switches on the glow in
        /// Draw.
        /// </summary>
        public bool newStone;
        public int stone_Price;
        public bool stone_Filter;
        public int stone_Chance;
        public String stone_Type;
        private static Texture2D textureGlow1;
        private static Texture2D textureGlow2;
        private static Texture2D textureGlow3;
        private static Texture2D textureGlow4;
        private static Texture2D textureGlow5;
        private static Texture2D textureGlow6;
        public Vector2 position;
        public float rotation = 0.1f;
        public float scale = 0.4f;
        public int glowColorInt = 150;
        public bool scaleGrowing;
        public bool isVisible = true;
        public bool mined;
        public int stoptime;
        /// <summary>
        /// Starts at 0, so the stone is drawn black and brightens as mining raises this value; it
        /// is set to 255 once mined.
        /// </summary>
        public int colorInt;

        public TextureAnimation stone_Animation;
        
        private static Random random = new Random();

        public Loot(Vector2 newPosition, ContentManager Content, int level)
        {
            position = newPosition;
            // Stones are tried in list order and the first eligible one whose 1-in-stone_Chance
            // roll hits wins, so earlier entries get the first try; a stone of chance 50 hits when
            // Next(0, 50) returns 0.
            foreach (Stone stone in Stone.stone_List)
            {
                if (stone.stone_Level <= level && stone.stone_Chance != 0)
                {
                    int rand = random.Next(0, stone.stone_Chance);
                    if (rand == 0)
                    {
                        if (!stone.stone_Found)
                        {
                            stone_Chance = stone.stone_Chance;
                            SvSoundPlayList.PlaySoundEffektPlayList("newStoneSound", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0f);
                            newStone = true;
                        }
                        this.stone_Animation = stone.stone_Animation;
                        stone_Type = stone.stone_Type;
                        stone_Price = stone.stone_Price;
                        stone_Filter = stone.stone_Select;
                        stone.stone_Count++;
                        stone.stone_Found = true;
                        
                        return;
                    }
                }
            }
            int stoneIndex = 0;
            {
                // If no roll hit, the fallback is stone_List[0], except during 13:37:00 by the
                // clock, when the loop picks the entry just before the first one above level, or
                // the last entry if none is above it.
                if (DateTime.Now.Minute == 37)
                    if (DateTime.Now.Hour == 13)
                        if (DateTime.Now.Second == 0)
                        {
                            stoneIndex = 0;
                            for (; stoneIndex < Stone.stone_List.Count; stoneIndex++)
                            {
                                if (Stone.stone_List[stoneIndex].stone_Level > level && stoneIndex > 0)
                                {
                                    stoneIndex--;
                                    break;
                                }
                            }
                            if (stoneIndex >= Stone.stone_List.Count)
                                stoneIndex = Stone.stone_List.Count - 1;
                        }
                this.stone_Animation = Stone.stone_List[stoneIndex].stone_Animation;
                stone_Type = Stone.stone_List[stoneIndex].stone_Type;
                stone_Price = Stone.stone_List[stoneIndex].stone_Price;
                stone_Filter = Stone.stone_List[stoneIndex].stone_Select;
                Stone.stone_List[stoneIndex].stone_Found = true;
                Stone.stone_List[stoneIndex].stone_Count++;
            }
        }

        public long Update(GraphicsDevice graphics, ContentManager Content, double damage_value_max, ref String stenNamn, int workers)
        {
            long result = 0;
            position.X -= 4f;
            if (position.X <= 600f && !mined)
            {
                position.X = 600f;
                stoptime++;
                // Fades the glow and brightens the stone each stopped frame in steps set by
                // damage: at damage 500, 2000 / 500 = 4, so glowColorInt drops by 150 / 4 = 37 and
                // colorInt rises by 255 / 4 = 63; at 2000 or more the glow goes straight to 0.
                if (damage_value_max < 2000)
                    glowColorInt -= 150 / (2000 / (int)damage_value_max);
                else
                    glowColorInt = 0;
                if (5000 / (int)damage_value_max >= 1 && damage_value_max < 2000)
                    colorInt += 255 / (2000 / (int)damage_value_max);
                else
                    colorInt += 255;
            }

            // Mining ends after 1000 / (workers / 2) / damage stopped frames, with fewer than two
            // workers counted as two and integer halving: 4 workers at damage 500 need 1000 / 2 /
            // 500 = 1 frame. Zeroing stone_Price makes later frames that still pass this test
            // return 0, so the price is paid once.
            if (stoptime >= (1000f / ((workers <= 1 ? 2 : workers) / 2)) / damage_value_max)
            {
                result = stone_Price;
                stone_Price = 0;
                mined = true;
                colorInt = 255;
            }
            if (position.X < -100f)
                isVisible = false;
            rotation += 0.01f;

            // Scale pulses between 0.3 and 0.4 by 0.003 per frame, reversing at each bound.
            if (!scaleGrowing)
                scale -= 0.003f;
            else
                scale += 0.003f;
            if (scale >= 0.4f)
                scaleGrowing = false;
            if (scale <= 0.3f)
                scaleGrowing = true;
            stenNamn = stone_Type;
            return result;
        }

        public void Draw(SpriteBatch spriteBatch, float Time)
        {
            if (newStone)
            {
                Texture2D glowTexture;
                // A higher stone_Chance selects a later glow texture in this chain; below 170 the
                // grey texture is used.
                if (stone_Chance >= 100000)
                    glowTexture = textureGlow6;
                else if( stone_Chance >= 10000)
                    glowTexture = textureGlow5;
                else if( stone_Chance >= 1000)
                    glowTexture = textureGlow4;
                else if( stone_Chance >= 500)
                    glowTexture = textureGlow3;
                else if( stone_Chance >= 170)
                    glowTexture = textureGlow2;
                else if( stone_Chance >= 50)
                    glowTexture = textureGlow1;
                else
                    glowTexture = textureGlow1;

                spriteBatch.Draw(glowTexture, position, null, new Microsoft.Xna.Framework.Color(glowColorInt, glowColorInt, glowColorInt, glowColorInt), rotation, new Vector2(250, 250), scale, SpriteEffects.None, 0f);
            }
            spriteBatch.Draw(stone_Animation.GetTexture(Time), position, null, new Microsoft.Xna.Framework.Color(colorInt, colorInt, colorInt), 0f, new Vector2(125, 125), 0.4f, SpriteEffects.None, 0f);
        }
        public static void LoadLootContent(ContentManager Content)
        {
            // Loads once, keyed on the first texture, under the screen manager's content-load
            // lock.
            if (textureGlow1 == null)
            {
                lock (SvScreenManager.instance.lockGDILoadContent)
                {
                    textureGlow1 = Content.Load<Texture2D>("Sprite/Other/Glow/newstoneGrey");
                    textureGlow2 = Content.Load<Texture2D>("Sprite/Other/Glow/newstoneBlue");
                    textureGlow3 = Content.Load<Texture2D>("Sprite/Other/Glow/newstonePurple");
                    textureGlow4 = Content.Load<Texture2D>("Sprite/Other/Glow/newstoneRed");
                    textureGlow5 = Content.Load<Texture2D>("Sprite/Other/Glow/newstone");
                    textureGlow6 = Content.Load<Texture2D>("Sprite/Other/Glow/newstoneUltraRare");
                }
            }
        }
    }
}
