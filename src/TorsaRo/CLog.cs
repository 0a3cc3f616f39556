using System;
using System.Runtime.InteropServices;

namespace TorsaRo
{
	class CLog : IDisposable
	{
		//---------------------------------
		//	E X T E R N A L   D L L   R E F
		//---------------------------------

		private const string DLL_NAME = "UnicoMonitorClient.dll";

		//! ログ出力の初期化
		/*!
			@fn 	UInt32 StartLogPrinter(		string DestIPAdrs,		int DestPortNo,
												string Prefix,			int ConsoleSW)

			@param DestIPAdrs 出力先のIPアドレス(nullptr指定時: 127.0.0.1)
			@param DestPortNo 出力先ポート番号
			@param Prefix ログ出力プレフィックス
			@param ConsoleSW コンソール 1:出力する／0:出力しない

			@return LOG出力ハンドル

			@details
			ログ出力の初期化を行う。
		 */
		[DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
		private static extern UInt32 StartLogPrinter(string DestIPAdrs, int DestPortNo,
													 string Prefix, int ConsoleSW);


		//! ロガーの終了
		/*!
			@fn		uint32 StopLogPrinter(uint32 Handle)

			@param Handle LOG出力ハンドル

			@details
			ロガーの終了処理。
		 */
		[DllImport(DLL_NAME)]
		private static extern UInt32 StopLogPrinter(UInt32 Handle);


		//! モニターの準備が完了するまで指定時間待つ
		/*!
			@fn		uint32 WaitLogMonitorReady(uint32 Handle, uint32 TimoMsec)

			@return 1:準備完了済み／0:タイムアウトで準備未完
		*/
		[DllImport(DLL_NAME)]
		private static extern UInt32 WaitLogMonitorReady(UInt32 Handle, UInt32 TimoMsec);


		//! ログ出力用文字列バッファを出力
		/*!
			@fn uint32 LogPrint(uint32 Handle, string buff)

			@param Handle 	LOG出力ハンドル
			@param buff		出力するログメッセージ文字列

			@details
			引き渡したログ用文字列バッファの内容を、ログ出力する。
		*/
		[DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
		private static extern UInt32 LogPrint(UInt32 Handle, string buff);


		//------------------------------------
		//	P R I V A T E   M E M B E R	 
		//------------------------------------

		UInt32	m_Handle;	// 内部で保持するHandle値


		//------------------------------------
		//	P U B L I C   M E M B E R	 
		//------------------------------------

		//! コンストラクタ
		/*!
			@param DestIPAdrs 出力先のIPアドレス
			@param DestPortNo 出力先ポート番号
			@param Prefix ログ出力プレフィックス
			@param ConsoleSW コンソール 1:出力する／0:出力しない

			@details
			ログ出力の初期化を行う。
		 */
		public CLog(string DestIPAdrs, int DestPortNo, string Prefix, int ConsoleSW)
		{
			// A handle of zero is treated as "not started"; the finalizer skips the stop call for
			// it, and other calls still pass it on unchanged.
			m_Handle = StartLogPrinter(DestIPAdrs, DestPortNo, Prefix, ConsoleSW);
		}


		//! デストラクタ
		~CLog()
		{
			// The finalizer runs on the GC thread at an unspecified time, possibly at process
			// exit, so the stop call here is not tied to the last Print; Dispose stops at once.
			if (m_Handle != 0)
			{
				StopLogPrinter(m_Handle);
				// Zeroing the handle keeps a second finalizer pass from stopping the same handle
				// twice.
				m_Handle = 0;
			}
		}


		//! ロガーの終了
		public void Dispose()
		{
			if (m_Handle != 0)
			{
				StopLogPrinter(m_Handle);
				m_Handle = 0;
			}
			GC.SuppressFinalize(this);
		}


		//! モニターの起動待ち
		public UInt32 WaitMonitorReady(UInt32 TimoMsec)
		{
			// Returns 1 when the monitor is ready and 0 on timeout, per the native declaration.
			return WaitLogMonitorReady(m_Handle, TimoMsec);
		}


		//! ログ出力
		public UInt32 Print(string buff)
		{
			// The string is marshalled as ANSI, so characters outside the system code page may not
			// arrive intact.
			return LogPrint(m_Handle, buff);
		}

	};	// of class CLog	 
};	// of namespace TorsaRo
