using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using garlato.util;
using garlato.openyahoo.core;
using garlato.openyahoo.menu;

namespace garlato.openyahoo.core
{
	/// <summary>
	/// WebOpener の概要の説明です。
	/// </summary>
	public class WebOpener
	{
		public static void Open(string url)
		{
			Process p = new Process();
			ProcessStartInfo ps = new ProcessStartInfo(url);
			p.StartInfo = ps;
			try
			{
				p.Start();
			}
			catch(System.ComponentModel.Win32Exception ex)
			{
				// 1155 is ERROR_NO_ASSOCIATION, which is reported when no program is associated with
				// the target; ErrorCode is always E_FAIL, so the Win32 code is in NativeErrorCode.
				if (ex.NativeErrorCode == 1155)
				{
					throw new GarlaToException("ブラウザを起動することができませんでした。\n拡張子「.html」をブラウザに関連付けしてください。 ",ex);
				}
				else
				{
					throw new GarlaToException("サービスの開始に失敗しました。",ex);
				}
			}
			catch(Exception ex)
			{
				throw new GarlaToException("サービスの開始に失敗しました。",ex);
			}
		}

		public static void OpenPost(string html)
		{
			string tempPath = Path.GetTempPath();
			tempPath = Path.Combine(tempPath, "OpenYahoo.html");

			// Always the same temp file name, so each POST overwrites the previous page;
			// DeletePost removes it when the program ends.
			FileStream strm = new FileStream(tempPath,FileMode.Create);
			// The UTF-8 byte-order mark goes first so the browser detects the page as UTF-8;
			// GetBytes itself never writes it.
			byte[] bom = new UTF8Encoding(true).GetPreamble();
			byte[] msg = new UTF8Encoding(true).GetBytes(html);

			strm.Write(bom,0,bom.Length);
			strm.Write(msg,0,msg.Length);
			// The file must be closed before launching, otherwise the browser may find it locked
			// or incomplete.
			strm.Close();

			ProcessStartInfo ps = new ProcessStartInfo(tempPath);
			Process p = new Process();
			p.StartInfo = ps;
			try
			{
				p.Start();
			}
			catch(System.ComponentModel.Win32Exception ex)
			{
				if (ex.NativeErrorCode == 1155)
				{
					throw new GarlaToException("ブラウザを起動することができませんでした。\n拡張子「.html」をブラウザに関連付けしてください。 ",ex);
				}
				else
				{
					throw new GarlaToException("サービスの開始に失敗しました。",ex);
				}
			}
			catch(Exception ex)
			{
				throw new GarlaToException("サービスの開始に失敗しました。",ex);
			}
		}

		/// <summary>
		/// OpenPostの一時ページを削除します。アカウントが平文で書かれているためです。
		/// </summary>
		public static void DeletePost()
		{
			File.Delete(Path.Combine(Path.GetTempPath(), "OpenYahoo.html"));
		}
	}
}
