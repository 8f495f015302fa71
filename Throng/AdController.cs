/*
 * Keeps app-wide ad state: a flag saying whether ads may be shown, an event raised when that flag
 * changes, and a hook that other code sets to handle refresh requests. RefreshAds only forwards to
 * whatever handler is in OnAdsRefreshRequested.
 */
using System;
namespace Throng
{
	public static class AdController
	{
		private static Action<bool> m_CanShowAdsChanged;

		public static event Action<bool> CanShowAdsChanged
		{
			add
			{
				Action<bool> current = AdController.m_CanShowAdsChanged;
				Action<bool> expected;
				// This is a lock-free subscribe. It retries until no other thread has replaced the
				// delegate between the read and the CompareExchange.
				do
				{
					expected = current;
					Action<bool> updated = (Action<bool>)Delegate.Combine(expected, value);
					current = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref AdController.m_CanShowAdsChanged, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				Action<bool> current = AdController.m_CanShowAdsChanged;
				Action<bool> expected;
				do
				{
					expected = current;
					Action<bool> updated = (Action<bool>)Delegate.Remove(expected, value);
					current = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref AdController.m_CanShowAdsChanged, updated, expected);
				}
				while (current != expected);
			}
		}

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
				// Assigning the current value raises nothing, so handlers hear only real changes.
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
