using System;

namespace EcoLibrary
{
	/// <summary>
	/// ガンホーID に含まれるアトラクションID の情報を表します。
	/// </summary>
	public class AttractionIdData
	{
		/// <summary>
		/// アトラクションID を取得・設定します。
		/// </summary>
		public string ID { get; set; }
		/// <summary>
		/// アトラクションID の名前を取得・設定します。
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// ショップポイントのページへのリンクの '?' 以降（aid=...）を取得・設定します。
		/// </summary>
		public string Query { get; set; }
		/// <summary>
		/// ショップポイントの残高（"1,234" の形式、読み込めないときは "-"）を取得・設定します。
		/// </summary>
		public string ShopPoint { get; set; }
		/// <summary>
		/// 最も近いショップポイントの有効期限を取得・設定します。
		/// </summary>
		public DateTime NearestShopPointExpiration { get; set; }
	}
}
