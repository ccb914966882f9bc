using System;
using System.Diagnostics;
using System.IO;

namespace EcoLibrary
{
	/// <summary>
	/// プログラムを起動するメソッドを提供します。
	/// </summary>
	internal static class Shell
	{
		/// <summary>
		/// 指定されたプログラムを、そのプログラムのフォルダを作業フォルダとして起動します。
		/// </summary>
		/// <param name="path">起動するプログラムのパスを指定します。</param>
		/// <param name="arguments">コマンドライン引数を指定します。</param>
		/// <returns>起動したプロセスを参照します。</returns>
		public static Process CreateProcess(string path, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(path, arguments);
			info.UseShellExecute = false;
			info.WorkingDirectory = Path.GetDirectoryName(path);
			Process process = Process.Start(info);
			if (process == null) {
				throw new InvalidOperationException(path);
			}
			return process;
		}
	}
}
