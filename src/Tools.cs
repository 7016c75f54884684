/*
 * Holds the fixed set of digging tools in a shared static list. Each tool has a name, a sprite
 * loaded at construction, a level, price, damage, variation value and a colour name.
 * CreateToolList fills the list once, and later calls leave it unchanged.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
namespace DiggGame
{
    public class Tools
    {
        public string tool_Type;
        public Microsoft.Xna.Framework.Graphics.Texture2D toolSprite;
        public int tool_Level;
        public int tool_Price;
        public int tool_Damage;
        public int tool_Variation;
        public string tool_LaserColor;

        public static List<Tools> tool_List = new List<Tools>();

        public Tools(ContentManager Content, string tool_Type, string tool_Content, int tool_Level, int tool_Price, int tool_Damage, int tool_Variation, string tool_LaserColor)
        {
            this.tool_Type = tool_Type;
            // The sprite is loaded immediately, so each new Tools object needs a ContentManager
            // that can find Sprite/ plus the given path.
            this.toolSprite = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprite/" + tool_Content);
            this.tool_Level = tool_Level;
            this.tool_Price = tool_Price;
            this.tool_Damage = tool_Damage;
            this.tool_Variation = tool_Variation;
            this.tool_LaserColor = tool_LaserColor;

        }

        public static void CreateToolList(ContentManager Content)
        {
            // Unlike Stone.CreateStoneList, which clears and rebuilds its list, this keeps the
            // existing objects and skips all loading once the list has entries.
            if (tool_List.Count > 0) return;
            // Levels run from 0 to 12 in list order, so each tool's index equals its tool_Level;
            // only the last two entries use Green, and those two differ only in level.
            tool_List.Add(new Tools(Content, "Stick", "Axes/stick", 0, 0, 30, 1, "Red"));
            tool_List.Add(new Tools(Content, "Stone Hammer", "Axes/rockhammer", 1, 10, 50, 1, "Red"));
            tool_List.Add(new Tools(Content, "Copper Hammer", "Axes/copper hammer", 2, 100, 100, 1, "Red"));
            tool_List.Add(new Tools(Content, "Steel Hammer", "Axes/steelhammer", 3, 1000, 150, 1, "Red"));
            tool_List.Add(new Tools(Content, "Steel Pickaxe", "Axes/steelpickaxe", 4, 3000, 200, 1, "Red"));
            tool_List.Add(new Tools(Content, "Drill", "Axes/drill", 5, 10000, 250, 2, "Red"));
            tool_List.Add(new Tools(Content, "Drill", "Axes/drillv2", 6, 40000, 300, 2, "Red"));
            tool_List.Add(new Tools(Content, "Hammerrockdrill", "Axes/hammerrockdrill", 7, 60000, 350, 2, "Red"));
            tool_List.Add(new Tools(Content, "Rockbreaker", "Axes/wide drill", 8, 100000, 400, 2, "Red"));
            tool_List.Add(new Tools(Content, "Mega rockbreaker", "Axes/wide drillv2", 9, 150000, 500, 2, "Red"));
            tool_List.Add(new Tools(Content, "Laser", "Axes/laser", 10, 500000, 700, 3, "Red"));
            tool_List.Add(new Tools(Content, "White Phantom", "Axes/megaultraaxe", 11, 10000000, 2000, 1, "Green"));
            tool_List.Add(new Tools(Content, "White Phantom", "Axes/megaultraaxe", 12, 10000000, 2000, 1, "Green"));
        }
    }
}
