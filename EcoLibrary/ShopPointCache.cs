/*
 * Caches each account's shop point balance and its nearest expiry for the rest of the calendar
 * day, reading them from a shop point page loaded in a shared DocumentBrowser. SetShopPoints
 * either rereads every given account or fills accounts from the cache, reading any that are
 * uncached. ReadShopPoint parses the balance label and the earliest month-end date in the point
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EcoLibrary
{
	using System.Text.RegularExpressions;

	internal class ShopPointCache
	{
		private static ShopPointCache _instance = null;
		public static ShopPointCache Instance {
			get {
				if (_instance == null) {
					_instance = new ShopPointCache();
				}
				return _instance;
			}
		}


		private DateTime _lastRefresh = DateTime.MinValue;
		private Dictionary<string, ShopPoint> _cache = new Dictionary<string, ShopPoint>();

		private readonly DocumentBrowser m_browser = new DocumentBrowser();

		private ShopPointCache()
		{
			;
		}


		public bool NeedRefresh {
			get {
				// True unless the last full reread happened today; the initial MinValue makes the
				// first call reread.
				return (DateTime.Today - _lastRefresh != TimeSpan.Zero);
			}
		}

		
		public void SetShopPoints(AttractionIdData[] accs, bool forceRefreshShopPoints)
		{
			if (forceRefreshShopPoints || this.NeedRefresh) {
				this.ReadShopPoints(accs);
			} else {
				this.SetShopPointsFromCache(accs);
			}
		}

		private void ReadShopPoints(AttractionIdData[] accs)
		{
			foreach (AttractionIdData acc in accs) {
				// The old entry is removed first, so an account whose read fails drops out of the
				// cache.
				_cache.Remove(acc.ID);
				this.ReadShopPoint(acc);

				// "-" marks a failed read; a balance such as "1,234" is stored as 1234.
				if (acc.ShopPoint != "-") {
					ShopPoint cache = new ShopPoint();
					if (int.TryParse(acc.ShopPoint.Replace(",", ""), out cache.Points)) {
						cache.Expiration = acc.NearestShopPointExpiration;
						_cache.Add(acc.ID, cache);
					}
				}
			}
			_lastRefresh = DateTime.Today;
		}

		private void SetShopPointsFromCache(AttractionIdData[] accs)
		{
			ShopPoint cache;
			foreach (AttractionIdData acc in accs) {
				if (! _cache.TryGetValue(acc.ID, out cache)) {
					// Accounts read here are not added to the cache, so they are read again on
					// every later call until a full refresh.
					this.ReadShopPoint(acc);
				} else {
					// Points are reformatted with thousands separators, for example 1234 becomes
					// "1,234".
					acc.ShopPoint = cache.Points.ToString("#,0");
					acc.NearestShopPointExpiration = cache.Expiration;
				}
			}
		}

		private void ReadShopPoint(AttractionIdData acc)
		{
			// The balance is reset to "-" first, so any early return leaves it marked as unread.
			acc.ShopPoint = "-";
			if (! m_browser.NavigateSync(LaunchData.ConfirmShopPointUrl + "?" + acc.Query)) {
				return;
			}

			HtmlElement shopPointLabel = m_browser.Document.GetElementById("MainContent_TopContent_labShopPoint");
			if (shopPointLabel == null) {
				return;
			}

			Match shopPointMatch = Regex.Match(shopPointLabel.InnerText, "[0-9,]+", RegexOptions.Compiled);
			if (shopPointMatch == null || ! shopPointMatch.Success) {
				return;
			}

			acc.ShopPoint = shopPointMatch.Value;
			// MaxValue means no expiry date has been found yet.
			acc.NearestShopPointExpiration = DateTime.MaxValue;

			HtmlElement shopPointGrid = m_browser.Document.GetElementById("MainContent_TopContent_ShopPointDataGrid");
			if (shopPointGrid == null) {
				return;
			}

			DateTime expiration = DateTime.MaxValue;
			
			foreach (HtmlElement tag in DomAPI.FindAll(shopPointGrid, tag => (tag.TagName.ToLower() == "td"))) {
				// Cells of the form year年month月末日 give the end of that month; the earliest month
				// is kept.
				Match match = Regex.Match(tag.InnerText, @"^(\d+)年(\d+)月末日$", RegexOptions.Compiled);
				if (match != null && match.Success) {
					int year = int.Parse(match.Groups[1].Value);
					int month = int.Parse(match.Groups[2].Value);
					DateTime curExp = new DateTime(year, month, 1);
					if (curExp < expiration) {
						expiration = curExp;
					}
				}
			}

			if (expiration != DateTime.MaxValue) {
				DateTime exp = expiration.AddMonths(1);
				// Turns the earliest month into its last day: month 2 becomes day 1 of month 3,
				// minus one day, which is day 28 or 29 of month 2.
				expiration = new DateTime(exp.Year, exp.Month, 1).AddDays(-1);
				acc.NearestShopPointExpiration = expiration;
			}
		}

		
		private struct ShopPoint
		{
			public int Points;
			public DateTime Expiration;
		}
	}
}
