/*
 * Holds the catalogue of collectable stones as one shared static list of Stone objects, each
 * carrying a display name, flavour text, a level, price and chance value, and per-game counters
 * and flags. CreateStoneList fills the list by building every entry through the constructor, which
 * in turn loads the stone's picture frames through TextureAnimation. Those loads lock on
 * SvScreenManager.instance.lockGDILoadContent, so the screen manager instance must already exist
 * and a working ContentManager must be passed in before the list is built. ClearInfo later walks
 * the same list to reset one flag on every stone.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
namespace DiggGame
{
    public class Stone
    {
        public string stone_Type;
        /// <summary>
        /// Level, price and chance are stored exactly as passed in; nothing in this class reads or
        /// checks them, so any range rule belongs to the code that uses them.
        /// </summary>
        public int stone_Level;
        public int stone_Price;
        public int stone_Chance;
        /// <summary>
        /// The constructor sets the four per-stone state values to false or zero, and only outside
        /// code changes them afterwards, except stone_Info, which ClearInfo also resets.
        /// </summary>
        public bool stone_Select;
        public bool stone_Info;
        public string stone_InfoText;
        public int stone_Count;
        public bool stone_Found;
        /// <summary>
        /// Frames for this stone's picture, chosen by time through GetTexture.
        /// </summary>
        public TextureAnimation stone_Animation;

        /// <summary>
        /// Shared by every caller; its order is the order of the Add calls in CreateStoneList, so
        /// index positions hold only until that method runs again.
        /// </summary>
        public static List<Stone> stone_List = new List<Stone>();

        /// <summary>
        /// The argument order differs from TextureAnimation: here the frame count comes first and
        /// the content path is the fifth argument. For example Granite is built with type
        /// "Granite", level 0, price 10, chance 40, and one frame loaded from
        /// Sprite/Stones/granite.
        /// </summary>
        public Stone(int FrameCount, ContentManager Content, string stone_Type, string stone_InfoText, string stone_Content, int stone_Level, int stone_Price, int stone_Chance)
        {
            this.stone_Type = stone_Type;
            this.stone_Level = stone_Level;
            this.stone_Price = stone_Price;
            this.stone_Chance = stone_Chance;
            this.stone_InfoText = stone_InfoText;
            // Loading happens here, so constructing a Stone fails if the ContentManager cannot
            // find the path with the Sprite/ prefix added.
            stone_Animation = new TextureAnimation(stone_Content, FrameCount, Content);
            // A new stone starts unselected, with a count of zero, not found, and with its info
            // not shown.
            stone_Select = false;
            stone_Count = 0;
            stone_Found = false;
            stone_Info = false;
        }
        public static void CreateStoneList(ContentManager Content)
        {
            // Clearing first makes a repeated call rebuild the list instead of appending
            // duplicates; the new objects bring all counts and flags back to their defaults, and
            // Load is called again for every asset.
            if (stone_List.Count > 0) stone_List.Clear();
            // Entries are added in non-decreasing level order, from level 0 here up to the single
            // level 11 entry at the end; all but three entries use a single frame.
            stone_List.Add(new Stone(1, Content, "Rock",
                "Well, it's a rock.. nothing special.",
                "Stones/stone", 0, 2, 0));
            stone_List.Add(new Stone(1, Content, "Earth",
                "Dirt, don't know who would buy this really..",
                "Stones/dirt", 0, 1, 10));
            stone_List.Add(new Stone(1, Content, "Granite",
                "Also known as \"Furniture Decoration\"",
                "Stones/granite", 0, 10, 40));
            stone_List.Add(new Stone(1, Content, "Chalk",
                "Compressed flour",
                "Stones/chalk", 0, 5, 10));
            stone_List.Add(new Stone(1, Content, "Coal",
                "Well, its black and inflammable",
                "Stones/coal", 0, 3, 10));
            stone_List.Add(new Stone(1, Content, "Limestone",
                "What can i say, its not made of lime.",
                "Stones/limestone", 0, 50, 50));

            // Level 1 group. Price and chance do not rise with list position: Ice has price 1 but
            // chance 250, higher than Gold's 130.
            stone_List.Add(new Stone(1, Content, "Copper",
                "Almost as good as gold, but not.",
                "Stones/copper", 1, 10, 15));
            stone_List.Add(new Stone(1, Content, "Bronze",
                "Pretty much like copper... i think.",
                "Stones/bronze", 1, 20, 50));
            stone_List.Add(new Stone(1, Content, "Oil",
                 "$$$$$",
                "Stones/Oil", 1, 20, 50));
            stone_List.Add(new Stone(1, Content, "Gold",
                "Its good in real life, but not in this game..",
                "Stones/gold", 1, 200, 130));
            stone_List.Add(new Stone(1, Content, "Diamond",
                "Coal compressed by superman.",
                "Stones/diamond", 1, 750, 150));
            stone_List.Add(new Stone(1, Content, "Titanium Alloy",
                "Lieutenant Dan's new leg",
                "Stones/plutonium", 1, 500, 200));
            stone_List.Add(new Stone(1, Content, "Uranium",
                "Don't touch it, you might die.",
                "Stones/Uranium", 1, 600, 250));
            stone_List.Add(new Stone(1, Content, "Ice",
                "Rare, but not worth anything.",
                "Stones/Ice", 1, 1, 250));

            // Levels 2 and 3 have three stones each.
            stone_List.Add(new Stone(1, Content, "Realgar",
                "I think this stone actually exist.",
                "Stones/realgar", 2, 50, 200));
            stone_List.Add(new Stone(1, Content, "Cornflowerite",
                "From the best color \"Cornflowerblue\"",
                "Stones/cornflowerite", 2, 400, 200));
            stone_List.Add(new Stone(1, Content, "Citrosium",
                "This stone is not real =(",
                "Stones/citrusStone", 2, 450, 200));

            stone_List.Add(new Stone(1, Content, "Fossil",
                "Really really very really old animals.",
                "Stones/fossil", 3, 500, 200));
            stone_List.Add(new Stone(1, Content, "Amazonite",
                "From the deep jungle.",
                "Stones/amazonite", 3, 600, 200));
            stone_List.Add(new Stone(1, Content, "Sapphire",
                "Well, I'm not a geologist, so i don't know",
                "Stones/sapphire", 3, 800, 300));

            // Level 4 has four stones; Tourmaline's chance of 510 is also the value every level 5
            // and level 6 stone uses.
            stone_List.Add(new Stone(1, Content, "Krofch",
                "Some stone my mom made up, for real.",
                "Stones/krofch", 4, 1000, 300));
            stone_List.Add(new Stone(1, Content, "Moonrock",
                "Solid 100% Cheese. But you already know that.",
                "Stones/MoonStone", 4, 5000, 300));
            stone_List.Add(new Stone(1, Content, "Polynite",
                "Low poly statue.",
                "Stones/polynite", 4, 1000, 300));
            stone_List.Add(new Stone(1, Content, "Tourmaline",
                "Is it green or turquoise?",
                "Stones/tourmaline", 4, 650, 510));

            stone_List.Add(new Stone(1, Content, "Opal",
                "OMG, this is a real stone.",
                "Stones/Opal", 5, 800, 510));
            stone_List.Add(new Stone(1, Content, "Whutermelon",
            "Don't eat it, it's a stone.",
            "Stones/Whutermelon", 5, 900, 510));
            stone_List.Add(new Stone(1, Content, "Citrine", 
            "Wannabe Citrosium, or the other way around.", 
            "Stones/citrine", 5, 800, 510));

            stone_List.Add(new Stone(1, Content, "Zendonium", 
            "Basically Tourmaline without the rock.", 
            "Stones/zendonium", 6, 900, 510));
            stone_List.Add(new Stone(1, Content, "Amarite", 
            "Not a geologist, so i don't know anything.", 
            "Stones/amarite", 6, 800, 510));
            stone_List.Add(new Stone(1, Content, "Zincite", 
            "Looks pretty cool don't it?", 
            "Stones/zincite", 6, 800, 510));

            // Levels 7 and 8 use chance 710, except the last four level 8 entries, which use 1010.
            stone_List.Add(new Stone(1, Content, "Labradorite", 
            "Could be a fruit.", 
            "Stones/labradorite", 7, 950, 710));
            stone_List.Add(new Stone(1, Content, "Zircon", 
            "High explosive mineral for mining.", 
            "Stones/zircon", 7, 4000, 710));
            stone_List.Add(new Stone(1, Content, "Skystar", 
            "A star with a sky on it that is a stone.", 
            "Stones/SkyStar", 7, 1500, 710));
            stone_List.Add(new Stone(1, Content, "Bone", 
            "It's called bone, but should be Bones really.", 
            "Stones/Bone", 7, 3000, 710));
            
            stone_List.Add(new Stone(1, Content, "Millenium Star", 
            "Not really a star.", 
            "Stones/milleniumstar", 8, 3000, 710));
            stone_List.Add(new Stone(1, Content, "Bottle", 
            "They are empty.", 
            "Stones/Flask", 8, 3000, 710));
            stone_List.Add(new Stone(1, Content, "Kryptonite", 
            "Superman is not gonna help you now.", 
            "Stones/Kryptonite", 8, 13000, 1010));
            stone_List.Add(new Stone(1, Content, "T-Rex Skull", 
            "6 Million year old skull.", 
            "Stones/TRex", 8, 8000, 1010));
            stone_List.Add(new Stone(1, Content, "Cone", 
            "From the movie with the island and the animals.", 
            "Stones/jpmarble", 8, 5000, 1010));
            stone_List.Add(new Stone(1, Content, "Sorcerer's Stone", 
            "Hairy Potter will be amazed.", 
            "Stones/sorcererstone", 8, 10000, 1010));

            // Level 9 is the largest group, with sixteen stones and chance values from 1300 to
            // 25000.
            stone_List.Add(new Stone(1, Content, "Knief", 
            "But is it a 300$ Karambit Fade?", 
            "Stones/CSKNEF", 9, 20000, 1300));
            // Ten frames: TextureAnimation appends a two-digit index to the path, so this loads
            // Sprite/Stones/UFO/UFO0000 through Sprite/Stones/UFO/UFO0009.
            stone_List.Add(new Stone(10, Content, "Groom Lake Item", 
            "Must be from aliens right?", 
            "Stones/UFO/UFO00", 9, 200000, 2000));
            stone_List.Add(new Stone(1, Content, "Muffin ore", 
            "Yes, you can eat it.", 
            "Stones/MuffinStone", 9, 20000, 1300));
            stone_List.Add(new Stone(1, Content, "Sphinx Lost Nose", 
            "We found it!!", 
            "Stones/SphinxLostNose", 9, 200000, 10100));
            stone_List.Add(new Stone(1, Content, "Easter Egg", 
            "Be back at 13 Hours 37 Minutes", 
            "Stones/EasterEgg", 9, 10000, 12000));
            stone_List.Add(new Stone(1, Content, "ogeL", 
            "Don't step on it, you will die.", 
            "Stones/ogel", 9, 20000, 13000));
            stone_List.Add(new Stone(1, Content, "Playdough", 
            "But is it edible?", 
            "Stones/TrollDeg", 9, 20000, 15000));
            stone_List.Add(new Stone(1, Content, "Dicaprios Oscar", 
            "What you all have been begging for.", 
            "Stones/ldclostoscar", 9, 200000, 16100));
            stone_List.Add(new Stone(1, Content, "Excalibur", 
            "Too bad it's still stuck in the damn stone.", 
            "Stones/Excalibur", 9, 250000, 18000));
            stone_List.Add(new Stone(1, Content, "Holy Grail", 
            "Our quest is over!!", 
            "Stones/HolyGrail", 9, 250000, 20001));
            stone_List.Add(new Stone(1, Content, "Monekopball", 
            "Gotta catch em'all.", 
            "Stones/Pokemonball", 9, 250000, 21000));
            // Eight frames, InvisibilityCloak0000 up to InvisibilityCloak0007 in the same folder.
            stone_List.Add(new Stone(8, Content, "Invisibility Cloak", 
            "Don't lose it, you wont find it again.", 
            "Stones/InvisibilityCloak/InvisibilityCloak00", 9, 250000, 25000));
            stone_List.Add(new Stone(1, Content, "Wilson", 
            "Your only friend for now.", 
            "Stones/Wilson", 9, 10000, 10100));
            stone_List.Add(new Stone(1, Content, "Crystal Skull", 
            "Dont't look it in the eyes, you might die.", 
            "Stones/CrystalSkull", 9, 200000, 15000));
            stone_List.Add(new Stone(1, Content, "Sasquatch", 
            "Da Dum Tss!!", 
            "Stones/Sasquatch", 9, 250000, 23000));

            stone_List.Add(new Stone(1, Content, "Gift From Swallow", 
            "From a European or a South African swallow?", 
            "Stones/GiftFromSwallow", 9, 250000, 12100));

            // Level 10 has six stones; Arkenstone is the third multi-frame entry and is loaded the
            // same way, with eight frames.
            stone_List.Add(new Stone(1, Content, "Kappa",
            "Kappa, Kappa, Kappa, Kappa, lmao",
            "Stones/kappa", 10, 1337000, 12000));
            stone_List.Add(new Stone(1, Content, "The One Ring", 
            "My precious", 
            "Stones/TheOneRing", 10, 250000, 13000));
            stone_List.Add(new Stone(1, Content, "Tesseract", 
            "\"Don't keep!\" gods might hunt you down.", 
            "Stones/Tesseract", 10, 250000, 12100));
            stone_List.Add(new Stone(8, Content, "Arkenstone", 
            "The Heart of the Mountain", 
            "Stones/Arkenstone/Arkenstone00", 10, 2000000, 15000));
            stone_List.Add(new Stone(1, Content, "Phantom", 
            "Getting close to finishing this!!", 
            "Stones/Phenom", 10, 2000000, 19000));
            stone_List.Add(new Stone(1, Content, "Star Dust", 
            "Stars get dusty too.", 
            "Stones/StarDustStone", 10, 2500000, 30100));

            // The only level 11 entry and the last in the list, with the highest price and the
            // highest chance of all entries.
            stone_List.Add(new Stone(1, Content, "Universe",
            "CONGRAAAATULAAAATIOOONS!!!",
            "Stones/Cosmos", 11, 999999999, 300000));
        }
        /// <summary>
        /// Clears only the info flag; stone_Select is left as it is.
        /// </summary>
        public static void ClearInfo()
        {
            // Walks whatever instances the most recent CreateStoneList call built, so it does
            // nothing before the list is filled; counts and found flags stay as they are.
            foreach (Stone s in stone_List)
            {
                s.stone_Info = false;
            }
        }
    }
}
