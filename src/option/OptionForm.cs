/*
 * Dialog that edits the stored accounts in a grid and picks the default service. The constructor
 * loads the stored account XML into a DataSet whose names match it and fills the combo from the
 * service list. OK validates and saves both, then rebuilds the tray menu through the MainForm held
 * in Form, which must be set before OK is clicked.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using garlato.openyahoo.core;

namespace garlato.openyahoo.option
{
	/// <summary>
	/// アカウントとデフォルトのサービスを設定するダイアログです。
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form
	{
		private MainForm mainForm = null;
		private System.Data.DataSet dataSetAccount;
		private System.Data.DataTable dataTableData;
		private System.Data.DataColumn dataColumnUserName;
		private System.Data.DataColumn dataColumnPassword;
		private System.Windows.Forms.DataGrid dataGridAccount;
		private System.Windows.Forms.Label labelService;
		private System.Windows.Forms.ComboBox comboService;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public OptionForm()
		{
			InitializeComponent();

			// 保存されているアカウントを、定義済みの表に読み込む
			TextReader reader = AccountAccess.AccountGetReg();
			if (reader != null)
			{
				// ReadXml fills the predefined data table because the element names account, data,
				// username and password match the set, table and columns.
				dataSetAccount.ReadXml(reader);
			}

			foreach (ServiceInfo info in ServiceAccess.GetServiceList())
			{
				comboService.Items.Add(info.caption);
			}
			// Combo entries follow service-list order, so the selected index is also the service
			// index.
			comboService.SelectedIndex = ServiceAccess.GetDefaultServiceIndex();
		}

		/// <summary>
		/// このダイアログを開いたメインフォーム
		/// </summary>
		public MainForm Form
		{
			get{ return mainForm; }
			set{ mainForm = value; }
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.dataSetAccount = new System.Data.DataSet();
			this.dataTableData = new System.Data.DataTable();
			this.dataColumnUserName = new System.Data.DataColumn();
			this.dataColumnPassword = new System.Data.DataColumn();
			this.dataGridAccount = new System.Windows.Forms.DataGrid();
			this.labelService = new System.Windows.Forms.Label();
			this.comboService = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// dataSetAccount
			// 
			this.dataSetAccount.DataSetName = "account";
			this.dataSetAccount.Tables.AddRange(new System.Data.DataTable[] { this.dataTableData });
			// 
			// dataTableData
			// 
			this.dataTableData.TableName = "data";
			this.dataTableData.Columns.AddRange(new System.Data.DataColumn[] { this.dataColumnUserName, this.dataColumnPassword });
			this.dataColumnUserName.ColumnName = "username";
			this.dataColumnPassword.ColumnName = "password";
			// 
			// dataGridAccount
			// 
			this.dataGridAccount.CaptionText = "アカウント";
			this.dataGridAccount.DataSource = this.dataSetAccount;
			this.dataGridAccount.DataMember = "data";
			this.dataGridAccount.Location = new System.Drawing.Point(8, 8);
			this.dataGridAccount.Name = "dataGridAccount";
			this.dataGridAccount.Size = new System.Drawing.Size(376, 184);
			this.dataGridAccount.TabIndex = 0;
			// 
			// labelService
			// 
			this.labelService.Location = new System.Drawing.Point(8, 204);
			this.labelService.Name = "labelService";
			this.labelService.Size = new System.Drawing.Size(120, 16);
			this.labelService.Text = "デフォルトのサービス";
			// 
			// comboService
			// 
			this.comboService.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboService.Location = new System.Drawing.Point(128, 200);
			this.comboService.Name = "comboService";
			this.comboService.Size = new System.Drawing.Size(256, 20);
			this.comboService.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(228, 236);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(309, 236);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "キャンセル";
			// 
			// OptionForm
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(392, 268);
			this.Controls.Add(this.dataGridAccount);
			this.Controls.Add(this.labelService);
			this.Controls.Add(this.comboService);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "設定";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// アカウントとデフォルトのサービスを保存し、メニューを作り直して閉じます。
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// 編集中の行を表に確定する
			this.BindingContext[dataSetAccount, "data"].EndCurrentEdit();
			string xml = dataSetAccount.GetXml();
			// Validating first means nothing is saved when a row lacks a name or password.
			if (!AccountAccess.IsSafeAccountXML(xml))
			{
				MessageBox.Show("ユーザ名とパスワードを両方入力してください。", "Open Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			AccountAccess.AccountSetReg(xml);
			ServiceAccess.SetDefaultServiceIndex(comboService.SelectedIndex);
			// Reading NewMenu rebuilds the tray menu so it lists the saved accounts.
			object newMenu = mainForm.NewMenu;
			this.Close();
		}
	}
}
