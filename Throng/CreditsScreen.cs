/*
 * Builds and runs a scrolling credits screen: a backdrop fades in, a stacked column of text and
 * sprite items scrolls upward, and then everything fades out. Initialize creates the backdrop and
 * appends each item to Items in top-to-bottom order. Update then moves through three phases in the
 * state field: FadeIn raises the backdrop alpha, Scroll shifts every item by one shared offset,
 * and FadeOut lowers every alpha. CloseCredits is the only way into FadeOut. It is reached by user
 * input or by the scroll passing its end, and it reactivates the parent screen and deactivates
 * this one. OnDeactivate then removes the "Credits" registry entry.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Arands.Core;
using Arands.Util;
using Arands.GameState;

namespace Throng
{
   /// <summary>
   /// The backdrop Sprite and the Items list are created once in Initialize. Update reads and
   /// changes them every frame, and the time field counts seconds since the current phase began.
   /// </summary>
   public class CreditsScreen : GameScreen
   {
      #region Public Methods

      // -----------------------------------------------------------------------------
      /// <summary>
      /// Constructor
      /// </summary>
      public CreditsScreen()
      {
         // PassDraw is true in the constructor, in OnActivate and in CloseCredits, and false only
         // once the backdrop reaches full alpha. So it is off exactly while the backdrop is fully
         // opaque during scrolling.
         PassUpdate = false;
         PassDraw = true;
      }

      // -----------------------------------------------------------------------------
      protected override void OnActivate()
      {
         PassDraw = true;
         PassUpdate = false;
         // Only the scroll position is reset here; time and state keep whatever values the last
         // run left them with.
         scrollPos = 0;
         base.OnActivate();
      }

      // ----------------------------------------------------------------------------
      /// <summary>
      /// Initialisation call
      /// </summary>
      public override void Initialize()
      {
         // The backdrop's alpha starts at 0 so that the FadeIn phase of Update can raise it to
         // 255.
         base.Initialize();

         // Load credit backdrop
         OverlayImageSettings overlaySettings = new OverlayImageSettings();
         {
            overlaySettings.TextureName = TextureContent;
            // Width 16/9 against height 1 gives the overlay a widescreen aspect ratio.
            overlaySettings.Size = new Vector2(16f / 9f, 1f);
         }
         // The cast assumes the overlay settings create a Component2DSprite; any other component
         // type would throw here.
         Sprite = (Component2DSprite)overlaySettings.CreateComponent(this);
         Sprite.Initialize();
         Sprite.Alpha = 0;
         AddComponent(Sprite);

         // yPos is the running vertical cursor for the stacked layout. Each item is placed at the
         // current value, and the cursor then advances by a multiple of fontHeight (0.08): title
         // at 0.5, alien at 0.5 + 6×0.08 = 0.98, art heading at 0.98 + 3×0.08 = 1.22.
         float yPos = 0.5f;

         {
            // Load Throng logo
            Component2DSprite titleSprite = AddSprite("UI/menu_title", new Vector2(0.96805555f, 0.125f),
               new Vector2(0, yPos), new Vector2(0.5f, 0f), true);
            titleSprite.Initialize();
            Items.Add(new CreditsItem(titleSprite));
            // The gap after an item is chosen from its height, so changing a sprite's size or the
            // number of lines in a text block needs a matching change to its increment.
            yPos += fontHeight * 6;
         }

         {
            // Load alien
            Component2DSprite alienSprite = AddSprite("Enemies/alien", new Vector2(0.15f, 0.15f),
               new Vector2(0, yPos), new Vector2(0.5f), true, new Vector4(0, 0.5f, 0.25f, 1));
            alienSprite.Initialize();
            Items.Add(new CreditsItem(alienSprite));
            yPos += fontHeight * 3;
         }

         //Art
         {
            // Load text - Art title
            string heading = Engine.Instance.Resources.GetString("CreditsArt");

            // Headings start at x = -0.8 with width 1.6, so they span -0.8 to 0.8 and are centred
            // on x = 0, like the sprites placed at x 0.
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            AddComponent(textHolder);
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text - Art credit
            {
               // Name blocks are narrower than headings, spanning -0.4 to 0.4, and their height of
               // two font heights fits the two lines in the string.
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Alex Carter\nSam Rivera", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               AddComponent(textHolder2);
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 5;
            }
            {
               // Load alien asset
               Component2DSprite alienSprite2 = AddSprite("Enemies/alienPickup_hit", new Vector2(0.15f, 0.15f),
                  new Vector2(0, yPos), new Vector2(0.5f), true);
               alienSprite2.Initialize();
               Items.Add(new CreditsItem(alienSprite2));
               yPos += fontHeight * 3;
            }
         }

         //Code
         {
            string heading = Engine.Instance.Resources.GetString("CreditsCode");

            // Load text - Credit type
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text - Credit
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Jordan Blake", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 4;
            }
            {
               // Load alien asset
               Component2DSprite alienSprite3 = AddSprite("Enemies/alienBomb", new Vector2(0.3f, 0.3f),
                  new Vector2(0, yPos), new Vector2(0.5f), true, new Vector4(0, 0, 0.5f, 1));
               alienSprite3.Initialize();
               Items.Add(new CreditsItem(alienSprite3));
               yPos += fontHeight * 3;
            }
         }

         //SoundAuthoring
         {
            string heading = Engine.Instance.Resources.GetString("CreditsSoundAuthoring");

            // Load text - Credit type
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            AddComponent(textHolder);
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text - Credit
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Casey Morgan", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               AddComponent(textHolder2);
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 4;
            }
            {
               // Load alien asset
               Component2DSprite alienSprite4 = AddSprite("Enemies/alienShooter", new Vector2(0.15f, 0.15f),
                  new Vector2(0, yPos), new Vector2(0.5f), true, new Vector4(0, 0, 0.25f, 0.5f));
               alienSprite4.Initialize();
               Items.Add(new CreditsItem(alienSprite4));
               yPos += fontHeight * 3;
            }
         }

         //Composition
         {
            string heading = Engine.Instance.Resources.GetString("CreditsComposition");

            // Load text - Credit type
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text - Credit
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Robin Hayes", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 2;
            }

            // Load text - Credit type
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", Engine.Instance.Resources.GetString("CreditsCoComposition"), Color.YellowGreen,
                  new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
                  HorizontalAlignment.Center, true);
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 1.5f;
            }
            {
               // Load text - Credit
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Taylor Reed\nMorgan Price", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 6;
            }
            {
               // Load enemy asset
               Component2DSprite shipSprite = AddSprite("Enemies/spaceship_move", new Vector2(0.45f, 0.45f),
                  new Vector2(0, yPos), new Vector2(0.5f), true, new Vector4(0, 0, 0.2f, 0.25f));
               shipSprite.Initialize();
               Items.Add(new CreditsItem(shipSprite));
               yPos += fontHeight * 3;
            }
         }

         //QA
         {
            string heading = Engine.Instance.Resources.GetString("CreditsQALead");

            // Load text - Credit type
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text - Credit
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Drew Collins", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 2;
            }

            // Load text - Credit type
            {
               Component2DText marketingHolder = AddText("UI\\HeadingFont", "Marketing", Color.YellowGreen,
                  new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
                  HorizontalAlignment.Center, true);
               marketingHolder.Initialize();
               Items.Add(new CreditsItem(marketingHolder));
               yPos += fontHeight * 2;
            }

            // Load text - Credit
            {
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Jamie Foster", Color.White,
                  new Vector2(fontHeight), new Vector2(-0.4f, yPos), new Vector2(0.8f, fontHeight * 2),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 6;
            }
            {
               // Load enemy asset
               Component2DSprite shipSprite = AddSprite("Enemies/spaceship_nasty_move", new Vector2(0.65f, 0.65f),
                  new Vector2(0, yPos), new Vector2(0.5f), true, new Vector4(0, 0, 0.2f, 0.25f));
               shipSprite.Initialize();
               Items.Add(new CreditsItem(shipSprite));
               yPos += fontHeight * 5;
            }
         }

         //Libraries
         {
            string heading = Engine.Instance.Resources.GetString("CreditsLibraries");

            // Load text
            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text
            {
               // The library list uses 85% of the font height and a box five font heights tall for
               // its four lines. The 7×fontHeight advance leaves space below the block before the
               // next section.
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "XNA/MonoGame\nFarseer Physics\nMogade\nEasyStorage", Color.White,
                  new Vector2(fontHeight * 0.85f), new Vector2(-0.6f, yPos), new Vector2(1.2f, fontHeight * 5),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 7;
            }
         }

         // Translators
         {
            string heading = Engine.Instance.Resources.GetString("CreditsTranslators");

            Component2DText textHolder = AddText("UI\\HeadingFont", heading, Color.YellowGreen,
               new Vector2(fontHeight), new Vector2(-0.8f, yPos), new Vector2(1.6f, fontHeight),
               HorizontalAlignment.Center, true);
            textHolder.Initialize();
            Items.Add(new CreditsItem(textHolder));
            yPos += fontHeight * 1.5f;

            // Load text
            {
               // This block gets the same reduced font and a box three font heights tall for three
               // lines. The cursor then advances a full 8×fontHeight before the final sprite.
               Component2DText textHolder2 = AddText("UI\\HeadingFont", "Lucia Serrano Vidal\nKlaus Weber\nMarco Bellini", Color.White,
                  new Vector2(fontHeight * 0.85f), new Vector2(-0.6f, yPos), new Vector2(1.2f, fontHeight * 3),
                  HorizontalAlignment.Center, true, "Arands.Core.AnimatedText");
               textHolder2.Initialize();
               Items.Add(new CreditsItem(textHolder2));
               yPos += fontHeight * 8;
            }
         }

         {
            // Load Mad Scientist
            Component2DSprite scientistSprite = AddSprite("UI/madScientist", new Vector2(0.2f, 0.5f),
               new Vector2(0, yPos), new Vector2(0.5f), true);
            // The last item is added without advancing yPos. Its placement together with the -8.4
            // scroll limit in Update decides where the credits end.
            scientistSprite.Initialize();
            Items.Add(new CreditsItem(scientistSprite));
         }
      }

      // --------------------------------------------------------------------------
      /// <summary>
      /// Frame move call.
      /// </summary>
      public override void Update()
      {
         // time grows by the frame delta in every phase, and each transition resets it to 0, so
         // each phase measures its own duration.
         base.Update();

         time += Engine.Instance.TimeDelta;

         switch (state)
         {
            case CreditState.FadeIn:
               if (time < FadeTime)
               {
                  // Fade in the backing texture
                  float percentage = time / FadeTime;

                  // The alpha is linear in elapsed time: at 0.75 s of a 1.5 s fade the fraction is
                  // 0.5, and 127.5 truncates to byte 127.
                  Sprite.Alpha = (byte)(percentage * 255);
               }
               else
               {
                  // Fully faded in
                  Sprite.Alpha = 255;
                  // Resetting time and switching to Scroll here means the song starts only once,
                  // on the frame the fade completes.
                  time = 0;
                  state = CreditState.Scroll;
                  PassDraw = false;
                  // Start playing the credits song
                  Engine.Instance.Audio.PlaySong(4, 1);
               }
               break;

            case CreditState.Scroll:
               {
                  // A cancel or back press, or a touch tap counted as quick by LastTapTime < 1.0,
                  // ends the credits at once. Holding the action button or any touch triples the
                  // speed, from 0.2 to 0.6 screen heights per second.
                  if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel) ||
                     Input.ButtonJustDownGeneric(ButtonGeneric.Back) ||
                     (TouchTwinStick.JustTapped && TouchTwinStick.LastTapTime < 1.0))
                  {
                     CloseCredits();
                  }
                  else if (Input.ButtonDownMapped(Input.ButtonID.Action) || TouchTwinStick.TouchCount > 0)
                  {
                     // Speed up the scrolling if the button is pressed
                     scrollSpeedCurrent = ScrollSpeed * 3;
                  }
                  else
                  {
                     // This branch restores the base speed once the button or touch is released,
                     // so the faster speed lasts only while input is held.
                     scrollSpeedCurrent = ScrollSpeed;
                  }

                  // Scroll the credits up
                  scrollPos -= scrollSpeedCurrent * Engine.Instance.TimeDelta;

                  // End of scroll, unless a tap already closed the credits this frame
                  if (state == CreditState.Scroll && scrollPos < -8.4f)
                  {
                     // At the base speed, scrollPos falls from 0 to -8.4 in 42 seconds, or 14
                     // seconds if sped up the whole time. The state check stops a second
                     // CloseCredits call on the same frame.
                     CloseCredits();
                  }

                  // scrollPos is measured in screen heights, so multiplying by ScreenHeight gives
                  // a pixel offset. For example, -1.5 on a 720-pixel screen gives -1080. The value
                  // is negative as the credits move up.
                  float negScrollPosDelta = scrollPos * Engine.Instance.ScreenHeight;

                  // Every item gets the same offset, so their relative spacing from Initialize is
                  // kept. The loop also runs on the frame CloseCredits fires, which fixes the
                  // items at their final offset.
                  for (int i = 0; i < Items.Count; i++)
                  {
                     Items[i].SetScreenOffset(negScrollPosDelta);
                  }
               }

               break;

            case CreditState.FadeOut:
               {
                  // The fade window is FadeOutTime plus 0.2 s, or 0.7 s, and no scrolling happens
                  // in this phase.
                  if (time < (FadeOutTime + 0.2f))
                  {
                     // Fade down the credits background texture
                     float alpha = (float)Math.Min(255d, 255 * (FadeOutTime + 0.2 - time) / FadeOutTime);
                     // Alpha is 255×(0.7 − time)/0.5 capped at 255. It holds full opacity for the
                     // first 0.2 s, gives 127 at 0.45 s, and approaches 0 near 0.7 s. After the
                     // window, alpha stays at its last value.
                     Sprite.Alpha = (byte)alpha;

                     // Every credits item fades together with the backdrop, using the same alpha
                     // value each frame.
                     foreach (CreditsItem item in Items)
                     {
                        item.Item.Alpha = (byte)alpha;
                     }
                  }
               }
               break;

            default:
               break;
         }
      }

      #endregion Public Methods

      #region Private Methods

      // ----------------------------------------------------------------------------
      /// <summary>
      /// Close the credits screen
      /// </summary>
      void CloseCredits()
      {
         // Resetting time starts the FadeOut clock from this call. Setting PassDraw to true again
         // matches its value during the fade-in.
         time = 0;
         state = CreditState.FadeOut;
         PassDraw = true;

         // Without a parent state, the screen still enters FadeOut and fades. It is not
         // deactivated and no sound plays.
         if (ParentState != null)
         {
            ParentState.Activate();
            Engine.Instance.Audio.Play("menu_back");
            // The deactivation uses FadeOutTime (0.5 s), while the alpha fade in Update runs for
            // FadeOutTime + 0.2 s.
            Deactivate(FadeOutTime);
         }
      }

      /// <summary>
      /// Removing the "Credits" entry from AllStates means later lookups by that key will not find
      /// this screen instance.
      /// </summary>
      protected override void OnDeactivate()
      {
         base.OnDeactivate();
         // Remove this from future use
         Engine.Instance.GameScreens.AllStates.Remove("Credits");
      }

      #endregion Private Methods

      #region Private Members

      /// <summary>
      /// This is the backdrop created in Initialize. Update changes its alpha in both fade phases,
      /// so Update must not run before Initialize.
      /// </summary>
      private Component2DSprite Sprite;
      private Component2DText Text;
      private string TextureContent = "UI/blackSquare";

      /// <summary>
      /// Items are held in the order they are stacked on screen. Update uses the list for the
      /// scroll offset and for the fade-out alpha.
      /// </summary>
      private List<CreditsItem> Items = new List<CreditsItem>();
      private List<Vector2> ItemPositions = new List<Vector2>();

      /// <summary>
      /// Seconds the FadeIn phase takes to raise the backdrop from alpha 0 to 255.
      /// </summary>
      private float FadeTime = 1.5f;          // Fade time of background texture
      /// <summary>
      /// Used both in the fade-out alpha formula and as the Deactivate duration in CloseCredits.
      /// </summary>
      private float FadeOutTime = 0.5f;          // Fade out time of background texture
      /// <summary>
      /// Screen heights per second, because scrollPos is multiplied by ScreenHeight; the speed-up
      /// input multiplies this by 3.
      /// </summary>
      private float ScrollSpeed = 0.2f;            // Scroll speed of the text
      /// <summary>
      /// Overwritten on the first Scroll frame before it is used, so its starting value has no
      /// effect.
      /// </summary>
      private float scrollSpeedCurrent = 0.1f;       // Scroll speed of the text
      private float height = 10;             // Start position of the players text.
      /// <summary>
      /// Starts at 0 in OnActivate and falls while scrolling; the credits close once it drops below
      /// -8.4.
      /// </summary>
      private float scrollPos;
      /// <summary>
      /// The unit for all vertical spacing and text sizes in Initialize; changing it rescales the
      /// whole layout.
      /// </summary>
      private float fontHeight = 0.08f;       // Font height
      /// <summary>
      /// Seconds since the current phase began, reset at each phase change.
      /// </summary>
      private float time;
      /// <summary>
      /// Chooses the Update branch; it moves FadeIn → Scroll → FadeOut and never goes back within
      /// Update.
      /// </summary>
      private CreditState state;

      #endregion Private Members
   }
}
