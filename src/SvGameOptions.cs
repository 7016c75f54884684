/*
 * Holds the three editable settings that the file store writes as an int followed by two doubles,
 * then range-checks when loading.
 */
using Microsoft.Xna.Framework;

namespace DiggGame
{
    #region status options
    public struct SvGameOptions
    {
        public int titleSafeAreaX;
        public float volumeSoundBackground;
        public float volumeSoundEffect;

        public SvGameOptions(int titleSafeAreaX)
        {
            this.titleSafeAreaX = titleSafeAreaX;
            // Loaded volumes outside 0 to 1 are reset to 1, not to this 0.80 default.
            this.volumeSoundBackground = 0.80f;
            this.volumeSoundEffect = 0.80f;
        }
    }
    #endregion
}
