using System;
namespace Throng
{
	public static class AdController
	{
		private static Action<bool> m_CanShowAdsChanged;

		/// <summary>
		/// Adds and removes the handler with a compare-and-swap loop, so a concurrent subscribe or
		/// unsubscribe retries and is never lost.
		/// </summary>
		public static event Action<bool> CanShowAdsChanged
		{
			add
			{
				Action<bool> action = AdController.m_CanShowAdsChanged;
				Action<bool> action2;
				do
				{
					action2 = action;
					Action<bool> value2 = (Action<bool>)Delegate.Combine(action2, value);
					action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref AdController.m_CanShowAdsChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<bool> action = AdController.m_CanShowAdsChanged;
				Action<bool> action2;
				do
				{
					action2 = action;
					Action<bool> value2 = (Action<bool>)Delegate.Remove(action2, value);
					action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref AdController.m_CanShowAdsChanged, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// At most one useful target is expected; RefreshAds does nothing while this is null.
		/// </summary>
		public static Action OnAdsRefreshRequested;

		private static bool canShowAds;

		public static bool CanShowAds
		{
			get
			{
				return AdController.canShowAds;
			}
			set
			{
				// Handlers fire only when the value actually changes; setting the same value again
				// raises nothing.
				if (AdController.canShowAds != value)
				{
					AdController.canShowAds = value;
					if (AdController.m_CanShowAdsChanged != null)
					{
						AdController.m_CanShowAdsChanged(value);
					}
				}
			}
		}

		public static void RefreshAds()
		{
			if (AdController.OnAdsRefreshRequested != null)
			{
				AdController.OnAdsRefreshRequested();
			}
		}
	}
}
