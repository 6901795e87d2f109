/*
 * Reads the YahooService.xml service definitions beside the executable and turns each service/data
 * entry into a ServiceInfo. It also keeps the index of the default service in the registry.
 * LoadServiceDefFile reports a missing or unparsable file as a GarlaToException, which
 * GetServiceList passes on. Each GET entry becomes a URL template and each POST entry an
 * auto-submitting HTML page. Both carry {0} for the user name and {1} for the password, to be
 * filled in later with string.Format.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using garlato.util;
using garlato.openyahoo.core;
using garlato.openyahoo.menu;

namespace garlato.openyahoo.core
{
	/// <summary>
	/// ServiceAccess の概要の説明です。
	/// </summary>
	public class ServiceAccess
	{
		#region ■サービス定義ファイル関係
		/// <summary>
		/// Unlike LoadServiceDefFile, this shows the error to the user itself and returns false
		/// instead of throwing.
		/// </summary>
		public static bool IsServiceDefFile()
		{
			string xmlPath = Path.Combine(Application.StartupPath, "YahooService.xml");
			if (!File.Exists(xmlPath))
			{
				MessageBox.Show("サービス定義ファイルが見つかりませんでした。", "Open Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// サービス定義ファイルを読み込んでXmlDocumentを返す
		/// </summary>
		/// <returns>XmlDocument</returns>
		public static XmlDocument LoadServiceDefFile()
		{
			string xmlPath = Path.Combine(Application.StartupPath, "YahooService.xml");
			XmlDocument dom = new XmlDocument();
			dom.XmlResolver = null;

			if (!File.Exists(xmlPath))
			{
				throw new GarlaToException("サービス定義ファイルが見つかりませんでした。");
			}

			try
			{
				dom.Load(xmlPath);
			}
			catch(XmlException)
			{
				throw new GarlaToException("サービス定義ファイルが不正な形式です。");
			}
			return dom;
		}

		/// <summary>
		/// サービス定義ファイルから使用可能なサービスを取得し、
		/// ServiceInfoのリストを返す
		/// </summary>
		/// <returns>サービスのリスト</returns>
		public static ArrayList GetServiceList()
		{
			XmlDocument dom = LoadServiceDefFile();
			XmlNodeList nodeServices = dom.SelectNodes("service/data");
			ArrayList ret = new ArrayList();

			// An empty list counts as an error, so a caller that gets a result always has at least
			// one service.
			if (nodeServices.Count == 0)
			{
				throw new GarlaToException("サービス定義ファイルにサービスが登録されていません。");
			}

			// Any exception while reading one entry, such as a missing name attribute, action
			// element or input key attribute, becomes the same malformed-file GarlaToException,
			// and the whole list fails.
			foreach(XmlNode nodeService in nodeServices)
			{
				try
				{
					ServiceInfo item = new ServiceInfo();
					StringBuilder url = new StringBuilder();

					item.caption = nodeService.Attributes["name"].InnerText;

					XmlNode urlNode = nodeService.SelectSingleNode("action");
					XmlNodeList inputNodes = nodeService.SelectNodes("input");
					XmlNode userNode = nodeService.SelectSingleNode("user-key");
					XmlNode passNode = nodeService.SelectSingleNode("password-key");
					XmlNode methodNode = nodeService.SelectSingleNode("method");

					if (methodNode != null && methodNode.InnerText == "POST")
					{
						item.method = enumMethod.POST;
						// The saved-from-url comment is the Mark of the Web. It has Internet
						// Explorer run the local temp page in the internet zone instead of the
						// local machine zone.
						url.Append("<!-- saved from url=(0029)http://www.page.example/home/ -->\r\n");
						// onLoad submits the form at once, so opening the page posts the hidden
						// fields to the action URL.
						url.Append("<html><body onLoad=\"document.OpenYahoo.submit()\">");
						url.Append("<form name=OpenYahoo method=POST action=");
						url.Append(urlNode.InnerText);
						url.Append(">");
						
						if (userNode != null)
						{
							url.Append("<input type=hidden name=");
							url.Append(userNode.InnerText);
							url.Append(" value=\"{0}\">");
							url.Append("<input type=hidden name=");
							url.Append(passNode.InnerText);
							url.Append(" value=\"{1}\">");
						}

						foreach (XmlNode inputNode in inputNodes)
						{
							url.Append("<input type=hidden name=");
							url.Append(inputNode.Attributes["key"].InnerText);
							url.Append(" value=\"");
							url.Append(inputNode.InnerText);
							url.Append("\">");
						}
						url.Append("</form></body></html>");
						item.html = url.ToString();
					}
					else
					{
						item.method = enumMethod.GET;
						url.Append(urlNode.InnerText);
						url.Append("?");
						foreach(XmlNode inputNode in inputNodes)
						{
							url.Append(inputNode.Attributes["key"].InnerText);
							url.Append("=");
							url.Append(inputNode.InnerText);
							url.Append("&");
						}
						if (userNode != null)
						{
							url.Append(userNode.InnerText);
							url.Append("={0}");
							if (passNode != null)
							{
								url.Append("&");
								url.Append(passNode.InnerText);
								url.Append("={1}");
							}
						}
						else if(passNode != null)
						{
							url.Append(passNode.InnerText);
							url.Append("={1}");
						}
						item.url = url.ToString();
					}

					ret.Add(item);
				}
				catch(Exception)
				{
					throw new GarlaToException("サービス定義ファイルが不正な形式です。");
				}
			}

			return ret;
		}
		#endregion

		#region ■デフォルトサービス関係
	
		/// <summary>
		/// レジストリに保存されているサービスのインデックスを返します。
		/// </summary>
		public static int GetDefaultServiceIndex()
		{
			object obj = HandlingRegistry.Read("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "DefaultService");
			if (obj == null)
			{
				// With no stored index, the first service is the default.
				return 0;
			}
			return (int)obj;
		}

		/// <summary>
		/// サービスのインデックスをレジストリに保存します。
		/// </summary>
		/// <param name="index"></param>
		public static void SetDefaultServiceIndex(int index)
		{
			HandlingRegistry.Write("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "DefaultService", index);
		}
		#endregion
	}
}
