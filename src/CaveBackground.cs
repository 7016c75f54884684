/*
 * Holds the cave backgrounds a player can buy as one shared static list. Each entry pairs a type
 * name, a content path, a level and a price, and CreateCaveBGList fills the list once.
 */
using System.Collections.Generic;

namespace DiggGame
    {
    public class CaveBackground
        {
        /// <summary>
        /// CreateCaveBGList adds the entries in level order, so each entry's index equals its
        /// caveBG_Level (0 to 3).
        /// </summary>
        public static List<CaveBackground> caveBG_List = new List<CaveBackground>();
        public string caveBG_Type;
        public string caveBG_Content;
        public int caveBG_Level;
        public int caveBG_Price;
        public CaveBackground(string caveBG_Type, string caveBG_Content, int caveBG_Level, int caveBG_Price)
            {
            this.caveBG_Type = caveBG_Type;
            this.caveBG_Content = caveBG_Content;
            this.caveBG_Level = caveBG_Level;
            this.caveBG_Price = caveBG_Price;
            }
        public static void CreateCaveBGList()
            {
            // A second call returns at once, so the four entries are not added twice. A list that
            // already holds anything is also left as it is.
            if(caveBG_List.Count > 0)
                {
                return;
                }
            caveBG_List.Add(new CaveBackground("Cave", "CaveBGs/cave", 0, 0));
            caveBG_List.Add(new CaveBackground("Forest", "CaveBGs/mineForest", 1, 50000));
            caveBG_List.Add(new CaveBackground("Sky", "CaveBGs/mineSky", 2, 100000));
            caveBG_List.Add(new CaveBackground("Billionaire", "CaveBGs/mineRich", 3, 1000000000));
            }
        }
    }
