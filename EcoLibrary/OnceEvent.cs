using System;
using System.Reflection;

namespace EcoLibrary
{
	/// <summary>
	/// 一度だけ呼び出されるイベントハンドラを登録するメソッドを提供します。
	/// </summary>
	public static class OnceEvent
	{
		/// <summary>
		/// 指定されたイベントに、最初の発生時にだけ呼び出されて削除されるハンドラを登録します。
		/// </summary>
		/// <param name="target">イベントを持つオブジェクトを指定します。</param>
		/// <param name="eventName">イベントの名前を指定します。</param>
		/// <param name="handler">呼び出すハンドラを指定します。</param>
		public static void Add(object target, string eventName, EventHandler handler)
		{
			EventInfo info = target.GetType().GetEvent(eventName);
			EventHandler once = null;
			once = (sender, e) => {
				info.RemoveEventHandler(target, once);
				handler(sender, e);
			};
			info.AddEventHandler(target, once);
		}
	}
}
