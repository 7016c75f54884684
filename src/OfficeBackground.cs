/*
 * Holds a static catalog of office backgrounds, each with a name, a content path, a level and a
 * price. CreateOfficeBGList fills it once, and a non-empty list makes later calls return without
 * adding duplicates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DiggGame
{
    public class OfficeBackground
    {
        public String officeBG_Type;
        public String officeBG_Content;
        public int officeBG_Level;
        public int officeBG_Price;

        public OfficeBackground(String officeBG_Type, String officeBG_Content, int officeBG_Level, int officeBG_Price)
        {
            this.officeBG_Type = officeBG_Type;
            this.officeBG_Content = officeBG_Content;
            this.officeBG_Level = officeBG_Level;
            this.officeBG_Price = officeBG_Price;
        }
        /// <summary>
        /// Empty until CreateOfficeBGList runs; entries go in level order 0 to 3, with level 0
        /// priced at 0.
        /// </summary>
        public static List<OfficeBackground> officeBG_List = new List<OfficeBackground>();

        public static void CreateOfficeBGList()
        {
            if (officeBG_List.Count > 0)
                return;

            officeBG_List.Add(new OfficeBackground("Office", "OfficeBGs/office", 0, 0));
            officeBG_List.Add(new OfficeBackground("Forest", "OfficeBGs/officeForest", 1, 50000));
            officeBG_List.Add(new OfficeBackground("Sky", "OfficeBGs/officeSky", 2, 100000));
            officeBG_List.Add(new OfficeBackground("Billionaire", "OfficeBGs/officeRich", 3, 1000000000));
        }
    }
}
