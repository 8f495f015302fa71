/*
 * Runs the screen between choosing a level and playing it, as a state machine stepped by Update.
 * It fades in, may show a fullscreen ad to players with FV false, then runs the LoadLevel delegate
 * on a new thread. While that thread works, the screen animates a progress bar from the shared
 * LoadingProgress tracker. The worker's only handoff is setting state to StartGame, which the next
 * Update picks up. Update then prepares the playing screen and fades this one out. An ad dismissal
 * does not start loading directly: it sets a flag that Draw consumes.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;
namespace Throng
{
	public class LoadingScreen : GameScreen
	{
		public Component2DSprite BackgroundSprite;
		public LevelBarSprite LoadingBar;
		public Component2DText Tip;
		
		/// <summary>
		/// One counter serves both tip arrays. GetNextTip wraps it with the current array's length
		/// before indexing.
		/// </summary>
		private int currentTipId = 0;
		
		public float FadeTime = 0.36f;
		public float FadeOutTime = 0.30f;
		/// <summary>
		/// Set by the ad-dismissed callback and cleared by Draw, which then begins loading once
		/// that frame has been drawn.
		/// </summary>
		private bool switchToLoadingAfterNextDraw = false;
		private float time;
		private LoadingState state;
		public bool playedThisLevelBefore;
		private Component2DSprite LevelImageSprite;
		private Thread backgroundThread;
		
		/// <summary>
		/// These entries are resource keys, resolved through Resources.GetString when shown.
		/// </summary>
		private string[] tips = {
			"LoadingTip0",
			"LoadingTip1",
			"LoadingTip2",
			"LoadingTip3",
			"LoadingTip4",
			"LoadingTip5",
			"LoadingTip6",
			"LoadingTip7",
			"LoadingTip8",
			"LoadingTip9",
			"LoadingTip10",
			"LoadingTip11",
			"LoadingTip12"
		};
		
		/// <summary>
		/// These entries are literal text, returned as-is in death match mode.
		/// </summary>
		private string[] tipsDM = {
			"Be careful when opening crates - sometimes they hold a nasty surprise",
			"Terrain can be used as cover against shrapnel blasts",
			"Prime your bombs to catch your opponents off guard",
			"Don't let your opponents get to the crates before you",
			"Avoid cross fires at all costs",
			"A smart square lets other squares damage each other",     
		};
		
		/// <summary>
		/// Invoked on the background thread, so it must be assigned before the screen reaches the
		/// Loading state.
		/// </summary>
		public SimpleAction LoadLevel;	
		
		/// <summary>
		/// Seconds spent waiting on the current ad provider, reset whenever the provider is
		/// switched.
		/// </summary>
		private float timeWaitingForAd = 0;
		
		public LoadingScreen()
		{
			minAspectRatio = 1.6666666f;
			
		}
		
		protected override void OnActivate()
		{
			state = LoadingState.FadeIn;
					
			// Alphas are restored to full because the previous FadeOut left them near zero.
			LoadingBar.Visible = true;			
			LoadingBar.Amount = 0;			
			LoadingBar.Alpha = 255;
			
			BackgroundSprite.Alpha = 255;
			LevelImageSprite.Alpha = 255;
			Tip.Alpha = 255;
			
			PassDraw = true;
			PassUpdate = true;
			
			
			time = 0.0f;
			
			base.OnActivate();
			
			ThrongGameMode mode = GameSettings.Instance.Mode;
			// Death match keeps its own current level index, so the id must match the mode
			// used to index LevelLists.
			int levelID = mode == ThrongGameMode.DeathMatch ? GameSettings.Instance.CurrentLevelIdDM : GameSettings.Instance.CurrentLevelId;
			
			LevelStatus level = GameSettings.Instance.Status.LevelLists[mode][levelID];
			
			playedThisLevelBefore = level.Played;
			
			// Level thumbnails are loaded by joining the UI/LevelThumbs folder with the level's
			// image file name.
			LevelImageSprite.Texture = Engine.Instance.Content.LoadTextureStream( Path.Combine("UI/LevelThumbs", level.LevelImageFile) );
			Tip.Text = GetNextTip();
			
			Highscores.HighscoreComponent.Global.Enabled = false;
		}
		
		/// <summary>
		/// Walks through the shuffled array in order. With 13 tips, after index 12 is returned the
		/// counter reaches 13, and 13 % 13 brings it back to 0.
		/// </summary>
		public string GetNextTip()
		{
			if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
			{
				currentTipId %= tipsDM.Length;
				return tipsDM[currentTipId++];
			}
			
			currentTipId %= tips.Length;
			return Engine.Instance.Resources.GetString(tips[currentTipId++]);			
		}
		
		public override void Initialize()
		{			
			ObjectSettingsFile = "Screens/LoadingScreen";
			base.Initialize();
			
			BackgroundSprite = Get<Component2DSprite>("Background");
			BackgroundSprite.Settings.Size = new Vector2(Engine.Instance.ScreenAspectRatio, 1);
			BackgroundSprite.ApplySettings(BackgroundSprite.Settings);
			
			LevelImageSprite = Get<Component2DSprite>("LevelImage");
			
			Tip = Get<Component2DText>("TipText");
			
			LoadingBar = Get<LevelBarSprite>("LoadingBar");
			LoadingBar.BackgroundColor = new Color(0.8f, 0.8f, 0.8f, 0.3f);
			
			// One Random instance seeds both shuffles.
			Random r = new Random();			
			RandomiseTips(r, tips);
			RandomiseTips(r, tipsDM);
		}
		
		/// <summary>
		/// Swaps each slot with a random slot anywhere in the array. Entries only change places, so
		/// every tip stays in the array exactly once.
		/// </summary>
		private void RandomiseTips(Random rnd, string[] tipArray)
		{
			for (int i = 0; i < tipArray.Length; i++)
			{
				int pos = rnd.Next(tipArray.Length);
				
				var tmp = tipArray[i];
				tipArray[i] = tipArray[pos];
				tipArray[pos] = tmp;
			}
		}
		
		public override void Update()
		{
			base.Update();	
			
			time += Engine.Instance.TimeDelta;
			
			switch (state)
			{
				default:
					break;
				case LoadingState.FadeIn:
					
					if (time >= FadeTime)
					{
						// After FadeTime seconds the screen stops passing updates through and
						// moves on: to the ad when ShowFullscreenAd reports one was shown,
						// otherwise straight to loading.
						PassUpdate = false;
						
						// show an ad if they haven't paid
						if (GameSettings.Instance.Status.FV == false && AdManager.Instance.ShowFullscreenAd())
						{
							// The callback clears itself first, so a later dismissal cannot
							// trigger loading again.
							AdManager.Instance.FullscreenAdDismissed = () => 
							{
								// remove the ad once they dismiss it
								AdManager.Instance.FullscreenAdDismissed = null; 
								switchToLoadingAfterNextDraw = true;
							};
	
							state = LoadingState.WaitForAd;			
							timeWaitingForAd = 0;
						}
						else
						{
							SwitchToLoading();
						}
					}
					break;
				case LoadingState.WaitForAd:
					
					timeWaitingForAd += Engine.Instance.TimeDelta;
				
					// After 3 seconds with no dismissal, the next provider is forced and the count
					// restarts.
					if (timeWaitingForAd > 3)
					{
						// try the next provider
						AdManager.Instance.ForceNextProvider();
						timeWaitingForAd = 0;						
					}
					else if (Input.ButtonDownMapped(Input.ButtonID.Cancel))
					{
						// On Cancel the callback is replaced so a late dismissal clears the flag
						// instead of loading, and the screen closes without loading.
						AdManager.Instance.FullscreenAdDismissed = () => 
						{							
							AdManager.Instance.FullscreenAdDismissed = null;
							switchToLoadingAfterNextDraw = false;
						};	
						
						Deactivate();
					}
					
					break;
			
				case LoadingState.Loading:
					// animate loading bar...
					
					LoadingBar.Tint = ColourUtils.ColorHSV((float)(Engine.Instance.TimeTotal * 0.2 % 1d), 0.4f, 1f, 1);
					LoadingBar.Amount = Math.Min( 1, LoadingProgress.Position );
					
					LoadingProgress.Update(Engine.Instance.TimeDelta);
					
					break;
				case LoadingState.Wait:
				
					if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
					{
						StartGame();
					}					
					break;
				
				// The worker thread sets this state once LoadLevel returns, so StartGame and
				// InitiateLevel run here on the update thread.
				case LoadingState.StartGame:
				
					StartGame();
					break;
					
				case LoadingState.FadeOut:
				
					if (time < FadeOutTime + 0.2f)
					{
						// Alpha falls linearly from 255 to 0 over FadeOutTime. At time 0.15 with
						// 0.30 it is 127.5, cast to 127. Past FadeOutTime the negative value
						// clamps to 0 and holds for another 0.2 s before Deactivate.
						byte alpha = (byte)Math.Max(0, 255 * (FadeOutTime - (time)) / FadeOutTime);
						BackgroundSprite.Alpha = alpha;
						LoadingBar.Alpha = alpha;
						LevelImageSprite.Alpha = alpha;
						Tip.Alpha = alpha;
					}
					else
					{
						Deactivate();
					}
					
					break;
			}
			
		}
		private void SwitchToLoading()
		{
			time = 0;
			state = LoadingState.Loading;
			
			// A fresh thread is created for each load.
			backgroundThread = new Thread(BackgroundWorkerThread);
			backgroundThread.Start();			
		}
		
		public override void Draw()
		{
			base.Draw();
			
			if (switchToLoadingAfterNextDraw)
			{
				switchToLoadingAfterNextDraw = false;
				SwitchToLoading();
			}
		}
		
		private void StartGameClicked(Vector2 pos)
		{
			if (state == LoadingState.Wait)
			{
				StartGame();
			}
		}
		
		private void StartGame()
		{
			time = 0;
			// Moving to FadeOut first keeps the StartGame case from running again on the next
			// Update.
			state = LoadingState.FadeOut;
			
			
			Engine.Instance.GameScreens.GetScreen<PlayingScreen>().InitiateLevel();
			
			// The tutorial is switched on only for campaign level 0 and explicitly off for every
			// other case.
			if (GameSettings.Instance.CurrentLevelId == 0 &&
				GameSettings.Instance.Mode == ThrongGameMode.Campaign)
				Engine.Instance.GameScreens.GetScreen<PlayingScreen>().ShowTutorial = true;
			else
				Engine.Instance.GameScreens.GetScreen<PlayingScreen>().ShowTutorial = false;
			
			var resumeScreen = Engine.Instance.GameScreens.GetScreen<ResumeScreen>();
			
			// If the resume screen isn't active yet, the playing screen gets one update, the
			// resume screen is activated with 1, and pending screen changes are applied at once.
			if (!Engine.Instance.GameScreens.ActiveStates.Contains(resumeScreen))
			{
				Engine.Instance.GameScreens.GetScreen<PlayingScreen>().Update();
				resumeScreen.Activate(1);
				Engine.Instance.GameScreens.ProcessAddRemoveInserts();
			}
		}
		
		
		private void BackgroundWorkerThread()
		{
			
			LoadLevel.Invoke();
			
			// This assignment is the only thing the worker shares with the update thread.
			state = LoadingState.StartGame;
		}
		
	}
}
