/*
 * Menu screen that lists every profile and shows the selected one's trophies and challenge medals.
 * Profile names appear in a scrolling window of text slots found in the layout as Name0, Name1 and
 * so on. Each profile is a menu state. Entering that state calls back through the static Instance
 * into OnProfileSelected, which retitles the screen and reloads the trophy (one per campaign
 * level) and medal (one per challenge) textures. Initialize must build the trophy and medal arrays
 * before SelectCurrentProfile runs, because OnProfileSelected iterates them. Update rescrolls the
 * window whenever the selection changes.
 */
using System.Collections.Generic;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public class TrophyScreen : MenuScreen
    {
        /// <summary>
        /// Compared by reference in SelectCurrentProfile. If no item holds this exact object,
        /// nothing is selected.
        /// </summary>
        public static PlayerProfile CurrentProfile;
        /// <summary>
        /// Points at the most recently constructed TrophyScreen. ProfileMenuItem.OnEnter routes
        /// through it.
        /// </summary>
        public static TrophyScreen Instance;

        Component2DText titleObj;
        Component2DText arrowUpObj;
        Component2DText arrowDownObj;

        /// <summary>
        /// The number of Name{n} slots found in the layout, which is also the height of the
        /// scrolling window.
        /// </summary>
        int numVisibleItems;
        List<ProfileObject> ProfileObjectsList = new List<ProfileObject>();

        Component2DSprite[] medals;
        Component2DSprite[] trophies;

        /// <summary>
        /// Index of the profile shown in the top slot.
        /// </summary>
        int visiblePos;

        /// <summary>
        /// The SelectedId last processed by UpdateMenuObjects. Update compares the current
        /// selection against it to detect a change.
        /// </summary>
        int selectedMenuId;

        public TrophyScreen()
        {
            PassUpdate = false;
            PassDraw = false;

            SfxItemChanged = "menu_up_down";
            SfxScreenForward = "menu_forward";
            SfxScreenBack = "menu_back";

            Instance = this;
        }

        /// <summary>
        /// Trophy i follows GetTrophyStats(i): values 1 to 3 choose trophy1 to trophy3. Medals are
        /// never hidden. ChallengeLevels[i] values 0 to 3 give a blank, bronze, silver or gold
        /// texture, named from the challenge's ImageName. Values outside 0 to 3 keep the previous
        /// texture. Textures are loaded on every call.
        /// </summary>
        public void OnProfileSelected(PlayerProfile profile)
        {
            if (titleObj != null)
                titleObj.Text = string.Format("{0}'s Trophies", profile.Name);

            // update all trophies
            for (int i = 0; i < trophies.Length; i++)
            {
                // Layout slots that Get could not find stay null and are skipped.
                if (trophies[i] == null)
                    continue;

                // 0 hides the trophy; the other values show it with their texture.
                trophies[i].Visible = profile.GetTrophyStats(i) != 0;
                switch (profile.GetTrophyStats(i))
                {
                    case 0:
                        trophies[i].Visible = false;
                        break;
                    case 1:
                        trophies[i].Texture = Engine.Instance.Content.LoadTextureStream("UI/trophy1");
                        break;
                    case 2:
                        trophies[i].Texture = Engine.Instance.Content.LoadTextureStream("UI/trophy2");
                        break;
                    case 3:
                        trophies[i].Texture = Engine.Instance.Content.LoadTextureStream("UI/trophy3");
                        break;
                }
            }

            // update medals
            for (int i = 0; i < medals.Length; i++)
            {
                if (medals[i] == null)
                    continue;

                // Medal i, ChallengeLevels[i] and AllChallenges[i] are paired by index, so all
                // three must share the same order.
                switch (profile.ChallengeLevels[i])
                {
                    case 0:
                        medals[i].Texture = Engine.Instance.Content.LoadTextureStream("Challenges/medal_Blank");
                        break;
                    case 1:
                        medals[i].Texture = Engine.Instance.Content.LoadTextureStream(
                            string.Format("Challenges/medal_{0}_Bronze", ChallengeManager.AllChallenges[i].ImageName));
                        break;
                    case 2:
                        medals[i].Texture = Engine.Instance.Content.LoadTextureStream(
                            string.Format("Challenges/medal_{0}_Silver", ChallengeManager.AllChallenges[i].ImageName));
                        break;
                    case 3:
                        medals[i].Texture = Engine.Instance.Content.LoadTextureStream(
                            string.Format("Challenges/medal_{0}_Gold", ChallengeManager.AllChallenges[i].ImageName));
                        break;
                }
            }
        }

        public override void Initialize()
        {
            ObjectSettingsFile = "Screens/TrophyScreen";

            ChallengeManager.Initialise();

            base.Initialize();

            // add states
            foreach (PlayerProfile profile in GameSettings.Instance.Status.Profiles)
            {
                var item = new ProfileMenuItem();
                item.Profile = profile;

                Items.Add(item);
            }

            // get displayname objects
            Component2DText nameObj = this.Get<Component2DText>("Name" + numVisibleItems);

            while (nameObj != null)
            {
                var profileObject = new ProfileObject();
                profileObject.Position = numVisibleItems;
                profileObject.NameObj = nameObj;

                this.ProfileObjectsList.Add(profileObject);

                if (numVisibleItems >= GameSettings.Instance.Status.Profiles.Count)
                    nameObj.Visible = false;
                else
                    Items[numVisibleItems].TextObj = profileObject.NameObj;

                numVisibleItems++;

                nameObj = Get<Component2DText>("Name" + numVisibleItems);
            }

            foreach (ProfileMenuItem item in Items)
            {
                item.Initialize();
                StateMachine.AddState(item);
            }

            titleObj = Get<Component2DText>("Title");

            arrowUpObj = this.Get<Component2DText>("ArrowUp");
            arrowDownObj = this.Get<Component2DText>("ArrowDown");
            
            // load image objects
            int numRaceTrophies = GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign].Count;

            trophies = new Component2DSprite[numRaceTrophies]; 
            for (int i = 0; i < numRaceTrophies; i++)
            {
                string name = string.Format("Trophy{0}", i);
                trophies[i] = Get<Component2DSprite>(name);
            }

            medals = new Component2DSprite[ChallengeManager.AllChallenges.Count];

            for (int i = 0; i < ChallengeManager.AllChallenges.Count; i++)
            {
                string name = string.Format("Medal{0}", i);
                medals[i] = Get<Component2DSprite>(name);
            }

            // select current player profile form options
            SelectCurrentProfile();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // select current player profile form options
            SelectCurrentProfile();
        }

        /// <summary>
        /// OnEnter already calls OnProfileSelected through Instance for the item's profile before
        /// the direct call below.
        /// </summary>
        void SelectCurrentProfile()
        {
            // select current player profile form options
            for (int i = 0; i < Items.Count; i++)
            {
                if (((ProfileMenuItem)Items[i]).Profile != CurrentProfile) continue;

                this.SelectedId = i;
                this.StateMachine.SetState(i);

                this.Items[i].OnEnter(null);
                this.OnProfileSelected(CurrentProfile);
            }
        }

        /// <summary>
        /// Keeps one row of margin around the selection. Down example: 10 items, 5 slots,
        /// visiblePos 0. SelectedId 4 meets 4 &gt;= 0+5-1, so visiblePos = min(5, 4-5+2) = 1. Up
        /// example: visiblePos 3 and SelectedId 3 gives max(0, 2) = 2.
        /// </summary>
        public void UpdateMenuObjects()
        {
            selectedMenuId = SelectedId;

            //move up
            if (visiblePos > 0 && SelectedId <= visiblePos + 1)
                visiblePos = System.Math.Max(0, SelectedId - 1);

            //move down
            if (visiblePos < Items.Count - numVisibleItems && SelectedId >= visiblePos + numVisibleItems - 1)
                visiblePos = System.Math.Min(Items.Count - numVisibleItems, SelectedId - numVisibleItems + 2);

            for (int i = 0; i < Items.Count; i++)
            {
                // Only items inside the window get a slot, at offset i - visiblePos. Every
                // non-selected item gets OnExit.
                if (i >= visiblePos && i < visiblePos + numVisibleItems)
                    ((ProfileMenuItem)Items[i]).ProfilesObject = ProfileObjectsList[i - visiblePos];

                if (i != SelectedId)
                    Items[i].OnExit(null);
            }

            // Each arrow shows only when more profiles lie beyond that edge of the window.
            if (arrowUpObj != null)
                arrowUpObj.Visible = visiblePos > 0;
            if (arrowDownObj != null)
                arrowDownObj.Visible = visiblePos < Items.Count - numVisibleItems;
        }

        public override void Update()
        {
            // selectedMenuId starts at 0, so a selection that stays at 0 never triggers this
            // rescroll.
            if (selectedMenuId != SelectedId)
                UpdateMenuObjects();

            base.Update();
        }

        class ProfileObject
        {
            public int Position;

            public Component2DText NameObj;
        }

        /// <summary>
        /// Binds one profile to a menu state. Setting ProfilesObject moves the item's text to that
        /// slot and writes the profile's name into it. Assigning null only clears the field.
        /// </summary>
        private class ProfileMenuItem : Item
        {
            public PlayerProfile Profile;

            ProfileObject profileObject;

            public ProfileObject ProfilesObject
            {
                get { return profileObject; }
                set
                {
                    profileObject = value;

                    if (this.profileObject == null)
                        return;

                    TextObj = profileObject.NameObj;

                    profileObject.NameObj.Text = Profile.Name;
                }
            }

            /// <summary>
            /// Updates the screen's title, trophies and medals for this profile before the base
            /// state logic runs.
            /// </summary>
            public override void OnEnter(Arands.Fsm.FState lastState)
            {
                Instance.OnProfileSelected(Profile);

                base.OnEnter(lastState);
            }
        }
    }
}
