/*
 * Holds a static catalog of list backgrounds, each with a name, a content path, a level and a
 * price. CreateListBGList fills the catalog once; calling it again leaves the four entries as they
 * are.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DiggGame
{
    public class ListBackground
    {
        public string ListBG_Type;
        public string ListBG_Content;
        public int ListBG_Level;
        public int ListBG_Price;

        public ListBackground(string ListBG_Type, string ListBG_Content, int ListBG_Level, int ListBG_Price)
        {
            this.ListBG_Type = ListBG_Type;
            this.ListBG_Content = ListBG_Content;
            this.ListBG_Level = ListBG_Level;
            this.ListBG_Price = ListBG_Price;
        }
        /// <summary>
        /// Shared by all instances and empty until CreateListBGList runs; entries are ordered by
        /// level from 0 to 3, with level 0 priced at 0.
        /// </summary>
        public static List<ListBackground> ListBG_List = new List<ListBackground>();

        public static void CreateListBGList()
        {
            if (ListBG_List.Count > 0)
                return;

            ListBG_List.Add(new ListBackground("List", "ListBGs/list2", 0, 0));
            ListBG_List.Add(new ListBackground("Forest", "ListBGs/listForest", 1, 50000));
            ListBG_List.Add(new ListBackground("Sky", "ListBGs/listSky", 2, 1000000));
            ListBG_List.Add(new ListBackground("Billionaire", "ListBGs/listRich", 3, 1000000000));
        }
    }
}
