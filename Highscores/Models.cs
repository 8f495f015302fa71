/*
 * Declares the change-notification delegate for highscore components and the three scopes a
 * highscore list can use: Local, Friends and Global.
 */
namespace Highscores
{
    public delegate void HighscoresChanged(HighscoreComponent sender);
    public enum HighscoreMode { Local, Friends, Global };
}
