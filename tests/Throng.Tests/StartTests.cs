/*
 * Starts the game twice: the first start must pass the story screens and leave a status file under
 * the directory from TestHost.NewSaveDir, and the second must reach the main menu with no Story
 * screen.
 */
using System.IO;
using Arands.Core;
using Xunit;

namespace Throng.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheStoryBeforeTheMainMenuAndASecondStartGoesStraightThere()
        {
            string saves = TestHost.NewSaveDir();
            using (GameDriver first = new GameDriver())
            {
                first.RunUntil(() => first.Top is StoryScreen);
                Assert.Equal("StoryStart1", first.Top.Name);
                // At most 40 rounds of a tap plus 30 frames, so a story that never ends fails the
                // next assertion instead of hanging.
                for (int i = 0; i < 40 && !(first.Top is MainMenuScreen); i++)
                {
                    if (first.Top is StoryScreen)
                        first.Tap(400, 240);
                    first.Frames(30);
                }
                Assert.IsType<MainMenuScreen>(first.Top);
                Assert.Contains("StoryStart4", first.TopScreens);
            }
            // Checked only after the first driver is disposed.
            Assert.True(File.Exists(Path.Combine(saves, "Throng", "GameStatus.bin")));

            using (GameDriver second = new GameDriver())
            {
                second.RunUntil(() => second.Top is MainMenuScreen);
                Assert.DoesNotContain(second.TopScreens, name => name != null && name.StartsWith("Story"));
            }
        }
    }
}
