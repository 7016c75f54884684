/*
 * Declares a parameterless callback delegate and an enum selecting none, read, write or erase
 * storage work.
 */
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
namespace DiggGame
{
    public delegate void FileSaving_Delegate();
    public enum STORAGE_WORK { NONE, READ, WRITE, ERASE };
}
