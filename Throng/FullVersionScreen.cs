/*
 * Shows a purchase prompt for the full version, laid out from the Screens/FullVersion settings
 * file. It has buy and cancel buttons, which the Action and Cancel inputs mirror in Update. Buying
 * logs a stat and asks BillingHelper for the purchase. The screen navigates back once
 * BillingHelper reports that item bought while the screen is active. Cancelling navigates back
 * first and then runs OnCancelAction if one is set.
 */
using Arands.GameState;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using Arands.Core;

namespace Throng
{
    public class FullVersionScreen : GameScreen
    {
        public Action OnPurchaseAction = null;
        public Action OnCancelAction = null;

        public FullVersionScreen()
            : base()
        {
            PassUpdate = false;
            PassDraw = false;
            minAspectRatio = 5f / 3f;

            // The handler is subscribed in the constructor, so purchase results arrive even while
            // the screen is inactive; the IsActivated check filters those out.
            BillingHelper.OnPurchaseStateChange += OnPurchaseStateChange;
        }

        public void OnPurchaseStateChange(string itemId, bool isPurchased)
        {
            if (isPurchased && itemId == BillingHelper.FULL_VERSION && IsActivated)
            {
                NavigateBack();
            }
        }

        public override void Initialize()
        {
            ObjectSettingsFile = "Screens/FullVersion";
            // ObjectSettingsFile is set before base.Initialize, and the BtnBuy and BtnCancel
            // lookups come after it.
            base.Initialize();

            Arands.Core.ClickableAnimatedText buyButton = Get<Arands.Core.ClickableAnimatedText>("BtnBuy");
            buyButton.AnimationEnabled = false;
            buyButton.ClickedAction = (pos) =>
            {
                OnPurchase();
            };

            Arands.Core.ClickableAnimatedText cancelButton = Get<Arands.Core.ClickableAnimatedText>("BtnCancel");
            cancelButton.ClickedAction = (pos) =>
                {
                    NavigateBack();

                    if (OnCancelAction != null)
                    {
                        OnCancelAction();
                    }
                };
        }

        /// <summary>
        /// Overridden empty, without calling base.OnActivate.
        /// </summary>
        protected override void OnActivate()
        {
        }

        public void OnPurchase()
        {
            // Any exception from logging the stat or requesting the purchase is swallowed, which
            // leaves the screen open.
            try
            {
                OnlineScores.LogStat(OnlineScores.CustomStat.FullVersionTapped);
                BillingHelper.RequestPurchase(BillingHelper.FULL_VERSION);
            }
            catch { }
        }

        private void CloseScreen(IAsyncResult iar)
        {
            NavigateBack();
        }
        public override void Update()
        {
            base.Update();

            if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
            {
                NavigateBack();

                if (OnCancelAction != null)
                {
                    OnCancelAction();
                }
            }
            else if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
            {
                OnPurchase();
            }
        }
    }
}
