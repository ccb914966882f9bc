using System;
using System.Diagnostics;

namespace EcoLibrary
{
	/// <summary>
	/// ECO のプロセスの種類を指定します。
	/// </summary>
	public enum EcoProcessType
	{
		/// <summary>
		/// ランチャー（eco_launch.exe）を指定します。
		/// </summary>
		Launcher,
		/// <summary>
		/// クライアント（eco.exe）を指定します。
		/// </summary>
		Client,
	}

	/// <summary>
	/// 実行中の ECO のプロセスを表します。
	/// </summary>
	public class EcoProcess
	{
		/// <summary>
		/// プロセスと種類を指定して初期化します。
		/// </summary>
		public EcoProcess(Process process, EcoProcessType type)
		{
			this.Process = process;
			this.Type = type;
		}

		/// <summary>
		/// プロセスを取得します。
		/// </summary>
		public Process Process { get; private set; }
		/// <summary>
		/// プロセスの種類を取得します。
		/// </summary>
		public EcoProcessType Type { get; private set; }

		/// <summary>
		/// プロセスを強制終了し、終了を待ちます。
		/// </summary>
		public void Kill()
		{
			if (! this.Process.HasExited) {
				this.Process.Kill();
			}
			this.Process.WaitForExit();
		}

		/// <summary>
		/// 実行中のクライアント、又はランチャーを探します。
		/// </summary>
		/// <returns>見つかったときはそのプロセスを、見つからないときは null を参照します。</returns>
		public static EcoProcess FindRunning()
		{
			Process[] clients = Process.GetProcessesByName("eco");
			if (clients.Length > 0) {
				return new EcoProcess(clients[0], EcoProcessType.Client);
			}
			Process[] launchers = Process.GetProcessesByName("eco_launch");
			if (launchers.Length > 0) {
				return new EcoProcess(launchers[0], EcoProcessType.Launcher);
			}
			return null;
		}
	}
}
