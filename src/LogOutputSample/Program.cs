/*
 * Sends 100 pairs of messages through two CLog loggers after waiting for the monitor to report
 * ready. Both loggers use the same address and port and differ only in prefix. If the wait returns
 * 0, it shows an error dialog, disposes both loggers and exits before logging anything.
 */
using System;
using TorsaRo;
using System.Windows.Forms;

namespace LogOutputSample
{
	class Program
	{
		static void Main(string[] args)
		{
			uint ret;
			uint Timeout	= 5000;				/* モニター起動完了待ち時間 */
			string Prefix_A	= "MA";				/* Mainログ出力プレフィックス */
			string Prefix_B	= "SU";				/* Subログ出力プレフィックス */
			string DestIPAdrs = "127.0.0.1";	/* 出力先IPアドレス */
			int DestPortNo = 5588;				/* 出力先ポート番号 */
			int ConsoleSW=0;					/* コンソール出力しない */
			string message;
			int i;

			// Mainログの構築
			CLog mainLog = new CLog(DestIPAdrs, DestPortNo, Prefix_A, ConsoleSW);
			// Subログの構築
			CLog subLog = new CLog(DestIPAdrs, DestPortNo, Prefix_B, ConsoleSW);

			// The ready check runs once, through mainLog only; subLog uses the same address and
			// port.
			ret = mainLog.WaitMonitorReady(Timeout);
			if (ret == 0)
			{
				// モニター起動していない場合は、Windowダイアログを表示
				MessageBox.Show("UnicoMonitor が起動していません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				mainLog.Dispose();
				subLog.Dispose();
				return;
			}

			// ログ出力
			for (i=0; i<100; i++)
			{
				// MainLogへの出力
				message = String.Format("(x86 C#) Test Message for Main : [{0}]", i+1);
				mainLog.Print(message);
				// SubLogへの出力
				message = String.Format("(x86 C#) 01234567890123456789 for Sub : [{0}]", i+1);
				subLog.Print(message);
			}

			// ロガーの終了
			mainLog.Dispose();
			subLog.Dispose();
		}
	}
} // of namespace LogOutputSample
