/*
 * Lists the four states a screen can be in: switching on, fully active, switching off, or hidden;
 * no behaviour lives here, only the named values.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;


//Local DiggGame lib
using DiggGame;
#endregion

namespace DiggGame
{
    #region ScreenState
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
    #endregion
}
