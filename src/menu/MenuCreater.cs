/*
 * Builds the tray context menu from the service definitions and stored accounts, and handles its
 * clicks. GetMenu stores the MainForm and lists one ServiceMenu per service. It then adds the
 * user-switch submenu, settings and exit items, picks the checked user from the registry default
 * and sets the form's activeAccount. Clicking a service fills its {0} and {1} placeholders from
 * activeAccount and opens it through WebOpener. Clicking a user makes it active, saves it as the
 * default and moves the check mark.
 */
using System;
using System.Collections;
using System.Net;
using garlato.util;
using garlato.openyahoo.core;
using garlato.openyahoo.menu;

namespace garlato.openyahoo.menu
{
	using System.Windows.Forms;

	/// <summary>
	/// MenuCreater の概要の説明です。
	/// </summary>
	public class MenuCreater
	{
		/// <summary>
		/// GetMenu sets this and the click handlers use it, so GetMenu must run before any menu
		/// item is clicked.
		/// </summary>
		private MainForm mainForm = null;
		private MenuItem menuChangeUser = null;

		public MenuCreater()
		{
		}

		/// <summary>
		/// Menuアイテムを返します。
		/// </summary>
		/// <returns></returns>
		public ContextMenu GetMenu(MainForm form)
		{
			mainForm = form;
			ContextMenu retContextMenu = new ContextMenu();

			// GetServiceList throws GarlaToException for a missing or malformed definition file,
			// and that exception leaves GetMenu to its caller.
			ArrayList services = ServiceAccess.GetServiceList();
			foreach (ServiceInfo serviceInfo in services)
			{
				ServiceMenu item = new ServiceMenu(serviceInfo);
				item.Click += new EventHandler(menuService_Click);
				retContextMenu.MenuItems.Add(item);
			}

			// セパレータ１
			MenuItem itemSP1 = new MenuItem();
			itemSP1.Text = "-";
			retContextMenu.MenuItems.Add(itemSP1);

			// ユーザ切り替え
			menuChangeUser = new MenuItem("ユーザ切り替え(&U)");
			retContextMenu.MenuItems.Add(menuChangeUser);

			// 設定
			MenuItem itemEdit = new MenuItem("設定(&O)");
			itemEdit.Click +=new EventHandler(menuOption_Click);
			retContextMenu.MenuItems.Add(itemEdit);

			// セパレータ２
			MenuItem itemSP2 = new MenuItem();
			itemSP2.Text = "-";
			retContextMenu.MenuItems.Add(itemSP2);

			// 終了
			MenuItem itemExit = new MenuItem("終了(&X)");
			itemExit.Click +=new EventHandler(menuExit_Click);
			retContextMenu.MenuItems.Add(itemExit);

			ArrayList users = AccountAccess.GetUserAccount();

			ArrayList userAccounts = AccountAccess.GetUserAccount();
			// Contains compares with AccountInfo.Equals. When the stored default is not among the
			// accounts, the first account becomes the default; with no accounts the default is
			// left unchanged.
			if (!userAccounts.Contains(AccountAccess.DefaultAccountGetReg()))
			{
				if (userAccounts.Count > 0)
				{
					AccountAccess.DefaultAccountSetReg((AccountInfo)userAccounts[0]);
				}
			}
			AccountInfo account = AccountAccess.DefaultAccountGetReg();

			//選択すべきユーザメニュー
			for(int i = 0;i < users.Count;i++)
			{
				AccountInfo info = (AccountInfo)users[i];

				UserMenu item = new UserMenu(info);
				item.Click +=new EventHandler(userItem_Click);
				menuChangeUser.MenuItems.Add(item);

				// Only an item equal to the default is checked and made active. With no accounts,
				// activeAccount is not set here.
				if (account.Equals(info))
				{
					item.Checked = true;
					AccountAccess.DefaultAccountSetReg(info);
					form.activeAccount = info;
				}
			}

			return retContextMenu;
		}

		/// <summary>
		/// メニュー[終了]
		/// メニュー終了
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			// アプリケーションを終了する
			System.Windows.Forms.Application.Exit();
		}

		private void menuOption_Click(object sender, System.EventArgs e)
		{
			try
			{
				garlato.openyahoo.option.OptionForm form = new garlato.openyahoo.option.OptionForm();
				form.Form = mainForm;
				form.ShowDialog(mainForm);
				form = null;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		protected void ChangeCheck(UserMenu menu)
		{
			object newMenu = mainForm.NewMenu;
			Menu.MenuItemCollection items = menuChangeUser.MenuItems;
			
			if (items == null)
				return;

			// Unchecking every other item keeps exactly one user checked, like a radio group.
			foreach (MenuItem item in items)
			{
				if (item.Equals(menu))
				{
					item.Checked = true;
				}
				else
				{
					item.Checked = false;
				}
			}
		}

		private void userItem_Click(object sender, System.EventArgs e)
		{
			UserMenu menu = sender as UserMenu;
			mainForm.activeAccount = menu.Account;
			AccountAccess.DefaultAccountSetReg(menu.Account);
			ChangeCheck(menu);
		}

		/// <summary>
		/// メニュー[サービス]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuService_Click(object sender, System.EventArgs e)
		{
			try
			{
				ServiceMenu menu = sender as ServiceMenu;
				AccountInfo account = mainForm.activeAccount;
				if (menu.Method == enumMethod.GET)
				{
					// GET values are URL-escaped for the query string, so a user name of a b
					// becomes a%20b.
					WebOpener.Open(string.Format(menu.URL, EscapeUrl(account.UserName), EscapeUrl(account.Password)));
				}
				else
				{
					// POST values go into value="..." attributes of the generated page, so they
					// are HTML-encoded; a quote mark in a password becomes &quot;.
					WebOpener.OpenPost(string.Format(menu.Info.html, EscapeHtml(account.UserName), EscapeHtml(account.Password)));
				}
			}
			catch(GarlaToException ex)
			{
				MessageBox.Show(ex.Message, "Open Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch(Exception)
			{
				// Errors other than GarlaToException are treated as fatal and end the UI thread's
				// message loop.
				MessageBox.Show("予期せぬエラーが発生しました。","Open Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.ExitThread();
			}
		}

		private static string EscapeUrl(string value)
		{
			// Null passes through, and string.Format then writes it as an empty string.
			return value == null ? null : Uri.EscapeDataString(value);
		}

		private static string EscapeHtml(string value)
		{
			return value == null ? null : WebUtility.HtmlEncode(value);
		}
	}

	public class ServiceMenu :MenuItem
	{
		protected enumMethod method;
		protected ServiceInfo sinfo;
		protected string url = null;
		protected string html = null;

		/// <summary>
		/// The caption is the service name. POST pages are read through Info.html, since only the
		/// URL template is copied.
		/// </summary>
		public ServiceMenu(ServiceInfo info) : base(info.caption)
		{
			url = info.url;
			method = info.method;
			sinfo = info;
		}

		public string URL
		{
			get{ return url; }
		}

		public enumMethod Method
		{
			get{ return method; }
		}


		public ServiceInfo Info
		{
			get { return sinfo;}
		}
	}

	public class UserMenu :MenuItem
	{
		protected AccountInfo accountInfo;

		/// <summary>
		/// The item's text is the user name, and the click handler reads the AccountInfo back
		/// through Account.
		/// </summary>
		public UserMenu(AccountInfo account) : base(account.UserName)
		{
			accountInfo = account;
		}

		public AccountInfo Account
		{
			get{ return accountInfo; }
		}

	}
}
