/*
 * Defines LevelEditScreen, a LevelScreen whose only own member is a constructor that calls the
 * base constructor.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Arands.Core;
using Arands.Util;
using System.IO.IsolatedStorage;
using Arands.GameState;
using System.IO.Compression;

namespace Throng
{
	public class LevelEditScreen : LevelScreen
    {
        public LevelEditScreen()
            : base()
        {
        }
	}


}
