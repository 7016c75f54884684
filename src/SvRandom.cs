/*
 * Holds a shared Random that stays null until InitRandomSeed creates it.
 */
using System;

namespace DiggGame
{
    public class SvRandom
    {
        public static Random random;

        public static void InitRandomSeed()
        {
            random = new Random();
        }
    }
}
