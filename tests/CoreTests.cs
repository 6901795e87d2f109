/*
 * xUnit tests for account storage, the service definition file and the temporary POST page.
 * Parallel runs are disabled because the tests share a registry key, the definition file next to
 * the executable and the temp page. Registry tests derive from RegistryTest to start from an empty
 * key, and the definition-file test restores the shipped file whatever happens.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using garlato.util;
using garlato.openyahoo.core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace garlato.openyahoo.tests
{
	/// <summary>
	/// Each test starts with no stored accounts or settings.
	/// </summary>
	public abstract class RegistryTest
	{
		protected RegistryTest()
		{
			// Passing false makes the delete do nothing when the key is already absent.
			Registry.CurrentUser.DeleteSubKeyTree("Software\\GarlaTo", false);
		}

		protected static AccountInfo Account(string user, string password)
		{
			AccountInfo account = new AccountInfo();
			account.UserName = user;
			account.Password = password;
			return account;
		}

		protected static void StoreTwoAccounts()
		{
			// The XML has the same account/data/username/password shape as the settings dialog's
			// DataSet; the escaped ampersand and non-ASCII name check that values come back
			// unchanged.
			AccountAccess.AccountSetReg("<account><data><username>taro</username><password>p1</password></data>"
				+ "<data><username>花子</username><password>p&amp;2</password></data></account>");
		}
	}

	public class AccountTests : RegistryTest
	{
		[Fact]
		public void StoredAccountsComeBackInOrder()
		{
			StoreTwoAccounts();
			Assert.Equal(new object[] { Account("taro", "p1"), Account("花子", "p&2") }, AccountAccess.GetUserAccount().ToArray());
		}

		[Fact]
		public void DefaultAccountRoundTripsAndIsEmptyWhenNoneStored()
		{
			// With nothing stored, the default is an AccountInfo with both fields null.
			Assert.Equal(new AccountInfo(), AccountAccess.DefaultAccountGetReg());
			// Names and passwords containing "$" and non-ASCII characters must round-trip
			// unchanged.
			AccountAccess.DefaultAccountSetReg(Account("花$子", "p$2"));
			Assert.Equal(Account("花$子", "p$2"), AccountAccess.DefaultAccountGetReg());
		}

		/// <summary>
		/// An empty or missing field is rejected, while a list with no rows is accepted.
		/// </summary>
		[Theory]
		[InlineData("<account><data><username></username><password>p</password></data></account>", false)]
		[InlineData("<account><data><username>u</username></data></account>", false)]
		[InlineData("<account><data><username>u</username><password>p</password></data></account>", true)]
		[InlineData("<account />", true)]
		public void IsSafeAccountXMLNeedsBothFields(string xml, bool safe)
		{
			Assert.Equal(safe, AccountAccess.IsSafeAccountXML(xml));
		}
	}

	public class ServiceTests
	{
		private static readonly string DefFile = Path.Combine(Application.StartupPath, "YahooService.xml");

		[Fact]
		public void ShippedServicesBuildGetUrlAndPostPage()
		{
			ServiceInfo get = (ServiceInfo)ServiceAccess.GetServiceList()[0];
			ServiceInfo post = (ServiceInfo)ServiceAccess.GetServiceList()[1];
			Assert.Equal(enumMethod.GET, get.method);
			// The placeholders {0} and {1} stay unreplaced in the parsed definition.
			Assert.Equal("http://mail.page.example/login?lang=ja&login={0}&passwd={1}", get.url);
			Assert.Equal(enumMethod.POST, post.method);
			Assert.Contains("<form name=OpenYahoo method=POST action=http://auctions.page.example/login>"
				+ "<input type=hidden name=login value=\"{0}\"><input type=hidden name=passwd value=\"{1}\">"
				+ "<input type=hidden name=done value=\"http://auctions.page.example/\"></form>", post.html);
		}

		[Theory]
		[InlineData("<service><data name=\"P\"><action>http://p.example/</action><password-key>pw</password-key></data></service>", null)]
		[InlineData(null, "サービス定義ファイルが見つかりませんでした。")]
		[InlineData("<service>", "サービス定義ファイルが不正な形式です。")]
		[InlineData("<service />", "サービス定義ファイルにサービスが登録されていません。")]
		public void DefinitionFileCases(string xml, string error)
		{
			// The shipped file is read first so the finally block can put it back whichever case
			// runs.
			string shipped = File.ReadAllText(DefFile);
			try
			{
				File.Delete(DefFile);
				// A null xml leaves the file deleted, which drives the not-found case.
				if (xml != null)
				{
					File.WriteAllText(DefFile, xml);
				}
				if (error == null)
				{
					// A password-only entry puts the password, {1}, in its place.
					Assert.Equal("http://p.example/?pw={1}", ((ServiceInfo)ServiceAccess.GetServiceList()[0]).url);
				}
				else
				{
					Assert.Equal(error, Assert.Throws<GarlaToException>(() => ServiceAccess.GetServiceList()).Message);
				}
			}
			finally
			{
				File.WriteAllText(DefFile, shipped);
			}
		}

		[Fact]
		public void OpenPostWritesUtf8PageWithByteOrderMarkThatExitDeletes()
		{
			string page = Path.Combine(Path.GetTempPath(), "OpenYahoo.html");
			File.Delete(page);
			try
			{
				// Only the written file is checked, so a failure to hand the page to a browser,
				// reported as GarlaToException, is tolerated.
				WebOpener.OpenPost("<p>花子</p>");
			}
			catch (GarlaToException)
			{
				// Mono 6.8 cannot hand the page to a browser (README).
			}
			Assert.Equal(new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes("<p>花子</p>")), File.ReadAllBytes(page));
			// Disposing a MainForm runs WebOpener.DeletePost, and the page must be gone
			// afterwards.
			new MainForm().Dispose();
			Assert.False(File.Exists(page));
		}
	}
}
