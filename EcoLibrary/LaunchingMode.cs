using System;

namespace EcoLibrary
{
	/// <summary>
	/// ECO の起動方法を指定します。
	/// </summary>
	public enum LaunchingMode
	{
		/// <summary>
		/// ランチャーを経由して起動します。
		/// </summary>
		LauncherExecute,
		/// <summary>
		/// ランチャーを経由せず、クライアントを直接起動します。
		/// </summary>
		DirectForced,
		/// <summary>
		/// 更新があるときだけランチャーを経由し、それ以外はクライアントを直接起動します。
		/// </summary>
		DirectWithUpdate,
	}
}
