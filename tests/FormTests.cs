/*
 * Drives real MainForm and OptionForm instances against stored registry state. The tests check the
 * tray menu layout, with services first, the user submenu at index 3, then settings and exit;
 * which account becomes active; and that switching users and saving the settings dialog persist
 * their choices and rebuild the menu.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using garlato.openyahoo.core;
using garlato.openyahoo.option;
using Xunit;

namespace garlato.openyahoo.tests
{
	public class FormTests : RegistryTest
	{
		private static string[] Texts(Menu menu)
		{
			// Collects each item's caption, including mnemonics and separators shown as "-".
			return menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray();
		}

		[Fact]
		public void MenuListsServicesAndAccountsWithStoredDefaultActive()
		{
			StoreTwoAccounts();
			AccountAccess.DefaultAccountSetReg(Account("花子", "p&2"));
			using (MainForm form = new MainForm())
			{
				ContextMenu menu = form.NewMenu;
				Assert.Equal(new[] { "メール(&M)", "オークション(&A)", "-", "ユーザ切り替え(&U)", "設定(&O)", "-", "終了(&X)" }, Texts(menu));
				Assert.Equal(new[] { "taro", "花子" }, Texts(menu.MenuItems[3]));
				// Only the stored default account is checked.
				Assert.Equal(new[] { false, true }, menu.MenuItems[3].MenuItems.Cast<MenuItem>().Select(item => item.Checked));
				Assert.Equal(Account("花子", "p&2"), form.activeAccount);
			}
		}

		[Fact]
		public void WithoutStoredDefaultTheFirstAccountIsActive()
		{
			StoreTwoAccounts();
			using (MainForm form = new MainForm())
			{
				Assert.Equal(Account("taro", "p1"), form.activeAccount);
			}
		}

		[Fact]
		public void SwitchingUserMakesItActiveStoredAndOnlyChecked()
		{
			StoreTwoAccounts();
			using (MainForm form = new MainForm())
			{
				Menu users = form.NewMenu.MenuItems[3];
				// Clicking a user both makes it active and stores it as the default.
				users.MenuItems[1].PerformClick();
				Assert.Equal(Account("花子", "p&2"), form.activeAccount);
				Assert.Equal(Account("花子", "p&2"), AccountAccess.DefaultAccountGetReg());
				Assert.Equal(new[] { false, true }, users.MenuItems.Cast<MenuItem>().Select(item => item.Checked));
			}
		}

		[Fact]
		public void SettingsDialogSavesAccountsAndDefaultServiceAndRebuildsMenu()
		{
			using (MainForm main = new MainForm())
			using (OptionForm dialog = new OptionForm())
			{
				dialog.Form = main;
				dialog.Show();
				// Rows go into the DataSet behind the grid, the same one OK serialises.
				DataTable table = ((DataSet)((DataGrid)dialog.Controls["dataGridAccount"]).DataSource).Tables["data"];
				table.Rows.Add("taro", "p1");
				table.Rows.Add("花子", "p2");
				((ComboBox)dialog.Controls["comboService"]).SelectedIndex = 1;
				((Button)dialog.Controls["buttonOK"]).PerformClick();

				Assert.Equal(new object[] { Account("taro", "p1"), Account("花子", "p2") }, AccountAccess.GetUserAccount().ToArray());
				Assert.Equal(1, ServiceAccess.GetDefaultServiceIndex());
				// The menu was rebuilt: its first account is now the active one.
				Assert.Equal(Account("taro", "p1"), main.activeAccount);
				// Reading NewMenu again rebuilds the menu from the saved accounts.
				Assert.Equal(new[] { "taro", "花子" }, Texts(main.NewMenu.MenuItems[3]));
			}
		}
	}
}
