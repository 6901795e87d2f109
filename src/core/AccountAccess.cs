/*
 * Stores the account list and the default account as encrypted binary values under one
 * HKEY_CURRENT_USER key, and reads them back. The account list is XML: account/data elements, each
 * with username and password children. GetUserAccount turns that XML into AccountInfo objects
 * after AccountGetRegString decrypts it. The default account is a single escaped "user$password"
 * string, written by DefaultAccountSetReg and split again by DefaultAccountGetReg.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using garlato.util;
using garlato.openyahoo.core;
using garlato.openyahoo.menu;

namespace garlato.openyahoo.core
{
	/// <summary>
	/// AccountAccess の概要の説明です。
	/// </summary>
	public class AccountAccess
	{

		public static ArrayList GetUserAccount()
		{
			XmlDocument dom = new XmlDocument();
			// With no resolver, LoadXml cannot fetch external DTDs or entities named in the stored
			// text.
			dom.XmlResolver = null;
			ArrayList ret = new ArrayList();
			string accountXml = AccountGetRegString();

			// Returns an empty list, not null, when nothing is stored or decryption yields an
			// empty string.
			if (accountXml != null && !accountXml.Equals(""))
			{
				dom.LoadXml(accountXml);
				XmlNodeList nodes = dom.SelectNodes("account/data");
				foreach(XmlNode node in nodes)
				{
					AccountInfo account = new AccountInfo();
					XmlNode userNode = node.SelectSingleNode("child::username");
					XmlNode passNode = node.SelectSingleNode("child::password");
					account.UserName = userNode.InnerText;
					account.Password = passNode.InnerText;
					ret.Add(account);
				}
			}
			dom = null;
			return ret;
		}

		/// <summary>
		/// Returns false as soon as one account/data entry lacks a username or password child, or
		/// has an empty one. A document with no such entries passes, and malformed XML throws from
		/// LoadXml rather than returning false.
		/// </summary>
		public static bool IsSafeAccountXML(string xml)
		{
			XmlDocument dom = new XmlDocument();
			dom.XmlResolver = null;

			dom.LoadXml(xml);
			XmlNodeList nodes = dom.SelectNodes("account/data");
			foreach(XmlNode node in nodes)
			{
				XmlNode userNode = node.SelectSingleNode("child::username");
				XmlNode passNode = node.SelectSingleNode("child::password");
				if ( userNode == null || userNode.InnerText.Equals("") || 
					 passNode == null || passNode.InnerText.Equals("") )
				{
					return false;
				}
			}
			return true;
		}

		public static void AccountSetReg(string data)
		{
			string encryptStr;
			byte[] dist;

			// The encrypted text is turned into bytes with the system default code page before it
			// is written as a binary value.
			encryptStr = Encryption.Encrypt(data);
			dist = Encoding.Default.GetBytes(encryptStr);
			HandlingRegistry.Write("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "Account", dist);
		}

		public static TextReader AccountGetReg()
		{
			string encString = AccountGetRegString();
			if (encString ==  null || encString.Equals(""))
			{
				return null;
			}
			byte[] byteString = Encoding.Default.GetBytes(encString);
			MemoryStream strm = new MemoryStream(byteString);
			TextReader txtReader = new StreamReader(strm);
			return txtReader;

		}

		public static string AccountGetRegString()
		{
			object obj = HandlingRegistry.Read("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "Account");
			byte[] byteData = obj as byte[];

			// A missing value, or one not stored as a byte array, gives null rather than an
			// exception.
			if (byteData == null)
			{
				return null;
			}
			MemoryStream strm = new MemoryStream(byteData);
			TextReader txtReader = new StreamReader(strm);
			string encString = txtReader.ReadToEnd();
			return Encryption.Decrypt(encString);
		}

		public static AccountInfo DefaultAccountGetReg()
		{
			object obj = HandlingRegistry.Read("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "DefaultAccount");
			byte[] byteData = obj as byte[];

			if (byteData == null)
			{
				// Without a stored default an empty AccountInfo is returned, so callers never get
				// null.
				return new AccountInfo();
			}
			MemoryStream strm = new MemoryStream(byteData);
			TextReader txtReader = new StreamReader(strm);
			string encString = txtReader.ReadToEnd();
			AccountInfo account = new AccountInfo();
			// Stored as "user$password" with the user name URL-escaped, so the first '$' splits
			// them even when either contains '$'.
			string[] strarr = (Encryption.Decrypt(encString)).Split(new char[] {'$'}, 2);
			account.UserName = Uri.UnescapeDataString(strarr[0]);
			account.Password = strarr[1];
			return account;
		}

		/// <summary>
		/// デフォルトのアカウントをレジストリに保存します。
		/// </summary>
		/// <param name="account"></param>
		public static void DefaultAccountSetReg(AccountInfo account)
		{
			string encryptStr;
			byte[] dist;

			// The user name is escaped, so a '$' in it becomes %24 and cannot be taken for the
			// separator. The password is left as is because it comes after the first '$'.
			encryptStr = Encryption.Encrypt(Uri.EscapeDataString(account.UserName) + '$' + account.Password);
			dist = Encoding.Default.GetBytes(encryptStr);
			HandlingRegistry.Write("HKEY_CURRENT_USER\\Software\\GarlaTo\\Open Yahoo", "DefaultAccount", dist);
		}
	}
}
