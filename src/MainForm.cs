/*
 * Runs as a tray-only application. Main checks the service definition file, then runs a form that
 * never shows a window and exists to own the tray icon. The icon's context menu is built by
 * MenuCreater, which is handed this form and sets activeAccount; NewMenu rebuilds it when settings
 * change. Double-clicking the icon clicks the default service's menu item, and disposing the form
 * removes the icon and the temporary POST page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using garlato.util;
using garlato.openyahoo.core;
using garlato.openyahoo.menu;

namespace garlato.openyahoo
{
	/// <summary>
	/// ウィンドウを表示せず、タスクトレイのアイコンとそのメニューだけを持つメインフォームです。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// サービスを開くときのアカウント。MenuCreaterが設定します。
		/// </summary>
		public AccountInfo activeAccount = new AccountInfo();

		private System.Windows.Forms.NotifyIcon notifyIcon;

		public MainForm()
		{
			InitializeComponent();
			// notifyIcon exists only after InitializeComponent has run, so the menu must be built
			// second.
			notifyIcon.ContextMenu = new MenuCreater().GetMenu(this);
		}

		protected override void Dispose( bool disposing )
		{
			// トレイアイコンと、POSTの一時ページを消す
			if( disposing )
			{
				notifyIcon.Dispose();
				WebOpener.DeletePost();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.notifyIcon = new System.Windows.Forms.NotifyIcon();
			// 
			// notifyIcon
			// 
			this.notifyIcon.Icon = SystemIcons.Application;
			this.notifyIcon.Text = "Open Service";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// MainForm
			// 
			this.ShowInTaskbar = false;
			this.Text = "Open Service";
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (!ServiceAccess.IsServiceDefFile())
			{
				return;
			}
			try
			{
				// 終了時にトレイアイコンを消す
				using (MainForm form = new MainForm())
				{
					Application.Run(form);
				}
			}
			catch(GarlaToException ex)
			{
				// Only GarlaToException is shown to the user; any other exception leaves Main
				// uncaught.
				MessageBox.Show(ex.Message, "Open Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// ウィンドウは表示しません。ハンドルは終了（Application.Exit）の通知先として作ります。
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if (!IsHandleCreated)
			{
				CreateHandle();
			}
			// Application.Run asks to show the form; passing false on every call keeps it hidden.
			base.SetVisibleCore(false);
		}

		/// <summary>
		/// メニューを作り直してトレイアイコンに設定し、それを返します。
		/// </summary>
		public ContextMenu NewMenu
		{
			get
			{
				notifyIcon.ContextMenu = new MenuCreater().GetMenu(this);
				return notifyIcon.ContextMenu;
			}
		}

		/// <summary>
		/// ダブルクリックでデフォルトのサービスを開きます。
		/// </summary>
		private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			// The default service's index is used directly as a menu position, so this relies on
			// the service items coming first in the menu, in service-list order.
			notifyIcon.ContextMenu.MenuItems[ServiceAccess.GetDefaultServiceIndex()].PerformClick();
		}
	}
}
