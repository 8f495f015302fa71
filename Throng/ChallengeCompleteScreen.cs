/*
 * Shows challenge-completion notices: a short medal banner while a game runs, then a results card
 * for each earned challenge after the game ends. Initialize fetches the named components from the
 * settings file and removes them so they stay hidden until needed. Each completion is queued
 * twice, once for the in-game banner and once for the end-of-game card. Update drains the in-game
 * queue or the end-game queue depending on isGameInProgress. ResetState switches between the two
 * modes and clears queues.
 */
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
namespace Throng
{
    public class ChallengeCompleteScreen : GameScreen
    {
        private Component2DText inGameText;
        private Component2DSprite inGameMedal;

        private Component2DText endGamePlayerName;
        private Component2DText endGameChallengeName;
        private Component2DText endGameDescription;
        private Component2DText endGameTxtOk;
        private Component2DSprite endGameBtnOk;
        private Component2DSprite endGameBG;
        private Component2DSprite endGameMedal;

        /// <summary>
        /// Seconds left on the item now shown; -1 means no countdown is running.
        /// </summary>
        private float challengeTimer = -1f;
        /// <summary>
        /// Nullable struct, so null means nothing is on screen, and each queue holds its own copy
        /// of an instance.
        /// </summary>
        private ChallengeCompleteInstance? CurrentInstance = null;
        private Queue<ChallengeCompleteInstance> PendingInstances = new Queue<ChallengeCompleteInstance>();
        private Queue<ChallengeCompleteInstance> EndGameInstances = new Queue<ChallengeCompleteInstance>();
        /// <summary>
        /// Results-card parts, added, faded and removed together as one group.
        /// </summary>
        private List<IDrawable2D> EndGameComponents = new List<IDrawable2D>();


        /// <summary>
        /// Chooses between in-game banners and end-of-game cards; only ResetState changes it.
        /// </summary>
        private bool isGameInProgress = true;

        public ChallengeCompleteScreen()
        {
            PassUpdate = true;
            PassDraw = true;
            ObjectSettingsFile = "Challenges/ChallengeCompleteScreen";
        }



        public override void Initialize()
        {
            base.Initialize();

            //get in game things, remove components as they're drawn on top of things until the end
            inGameText = Get<Component2DText>("InGameChallengeName");
            inGameMedal = Get<Component2DSprite>("InGameMedal");
            // Removed right away and added back in Update only while a banner is showing.
            RemoveComponent(inGameText);
            RemoveComponent(inGameMedal);


            //special stuff that should appear after the game is over
            endGamePlayerName = Get<Component2DText>("EndLevelPlayerName");
            endGameChallengeName = Get<Component2DText>("EndLevelChallengeName");
            endGameDescription = Get<Component2DText>("EndLevelDescription");
            endGameTxtOk = Get<Component2DText>("EndLevelOk");
            endGameBtnOk = Get<Component2DSprite>("EndLevelBtnA");
            endGameBG = Get<Component2DSprite>("EndLevelBG");
            endGameMedal = Get<Component2DSprite>("EndLevelMedal");

            EndGameComponents.Add(endGameBG);
            EndGameComponents.Add(endGameMedal);
            EndGameComponents.Add(endGamePlayerName);
            EndGameComponents.Add(endGameChallengeName);
            EndGameComponents.Add(endGameDescription);
            EndGameComponents.Add(endGameTxtOk);
            EndGameComponents.Add(endGameBtnOk);

            // The elements are stored as IDrawable2D, so each is cast back to Component for
            // removal.
            foreach (var component in EndGameComponents)
            {
                RemoveComponent(component as Component);
            }

        }

        /// <summary>
        /// Level is 1-based: Update reads Targets[Level - 1], so Level must be at least 1 and
        /// within Targets.
        /// </summary>
        private void ChallengeComplete(int controllerId, Challenge clng, int level)
        {
            ChallengeCompleteInstance instance = new ChallengeCompleteInstance();
            instance.Challenge = clng;
            instance.Level = level;
            instance.ControllerId = controllerId;

            // Queued to both so a challenge seen as a banner during play is shown again on the
            // results screen.
            PendingInstances.Enqueue(instance);
            EndGameInstances.Enqueue(instance);
        }

        public override void Update()
        {
            base.Update();

            if (isGameInProgress)
            {
                if (CurrentInstance == null)
                {
                    if (PendingInstances.Count > 0)
                    {
                        CurrentInstance = PendingInstances.Dequeue();
                        // Each banner stays for three seconds before EndCurrentInstance removes
                        // it.
                        challengeTimer = 3f;
                        var challenge = CurrentInstance.Value.Challenge;
                        inGameText.Text = challenge.TextShort;
                        // Clamps the image index so levels beyond the last image reuse it, e.g.
                        // level 3 with two images picks index 1.
                        inGameMedal.Texture = challenge.Images[Math.Min(challenge.Images.Length - 1, CurrentInstance.Value.Level - 1)];
                        AddComponent(inGameText);
                        AddComponent(inGameMedal);
                    }
                }
                else
                {
                    // The banner is only removed once the timer drops below zero.
                    if (challengeTimer > 0)
                    {
                        challengeTimer -= Engine.Instance.TimeDelta;
                        if (challengeTimer < 0)
                        {
                            EndCurrentInstance();
                        }
                    }
                }
            }
            else
            {
                if (CurrentInstance == null)
                {
                    if (EndGameInstances.Count > 0)
                    {
                        CurrentInstance = EndGameInstances.Dequeue();
                        // Half-second fade-in; the alpha formula below reaches full opacity as the
                        // timer reaches zero.
                        challengeTimer = .5f;
                        var challenge = CurrentInstance.Value.Challenge;

                        endGameChallengeName.Text = challenge.TextShort;
                        // Description is a format string filled with this level's target.
                        endGameDescription.Text = string.Format(challenge.Description, challenge.Targets[CurrentInstance.Value.Level - 1]);
                        endGameMedal.Texture = challenge.Images[Math.Min(challenge.Images.Length - 1, CurrentInstance.Value.Level - 1)];
                        endGamePlayerName.Text = GameSettings.Instance.Status.GetDefaultProfile().Name;
                        foreach (var component in EndGameComponents)
                        {
                            AddComponent(component as Component);
                        }
                    }
                    else
                    {
                        // With no results left, PassUpdate is turned on again.
                        PassUpdate = true;
                    }
                }
                else
                {
                    if (challengeTimer > 0)
                    {
                        challengeTimer -= Engine.Instance.TimeDelta;
                        // Maps the remaining 0.5 to 0 seconds onto 0 to 255, e.g. 0.25 left gives
                        // 255 * 0.5 = 127.5, stored as 127; a negative timer clamps to 255.
                        byte alpha = (byte)MathHelper.Clamp(255 * (1 - 2 * challengeTimer), 0, 255);
                        foreach (var component in EndGameComponents)
                        {
                            component.Alpha = alpha;
                        }
                    }
                    else
                    {
                        // After the fade the card waits for Action; clearing CurrentInstance lets
                        // the next card load on a later update.
                        if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
                        {
                            foreach (var component in EndGameComponents)
                            {
                                RemoveComponent(component as Component);
                            }
                            CurrentInstance = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes both the banner and the card parts, so it works in either mode.
        /// </summary>
        private void EndCurrentInstance()
        {
            challengeTimer = -1;
            RemoveComponent(inGameText);
            RemoveComponent(inGameMedal);
            foreach (var component in EndGameComponents)
            {
                RemoveComponent(component as Component);
            }
            CurrentInstance = null;
        }

      

        /// <summary>
        /// True switches to results mode and keeps the end-game queue; false returns to in-game
        /// mode and drops it. Pending banners are discarded either way.
        /// </summary>
        public void ResetState(bool endOfGameOrRound)
        {
            if (!endOfGameOrRound)
            {
                EndGameInstances.Clear();
            }
            EndCurrentInstance();
            PendingInstances.Clear();
            PassUpdate = !endOfGameOrRound;

            isGameInProgress = !endOfGameOrRound;

            // The screen is popped and pushed again by its Name.
            Engine.Instance.GameScreens.PopState(Name);
            Engine.Instance.GameScreens.PushState(Name);
        }
    }
}
