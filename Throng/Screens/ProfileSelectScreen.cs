/*
 * Menu screen whose Initialize constructs one Item for each stored profile before the base menu
 * setup runs.
 */
using Arands.GameState;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Throng.Screens
{
	public class ProfileSelectScreen : MenuScreen
	{
		public override void Initialize()
		{
			for (int i = 0; i < GameSettings.Instance.Status.Profiles.Count; i++)
			{
				new Item();
			}
			
			base.Initialize();
		}

		public ProfileSelectScreen()
		{
		}
	}
}
