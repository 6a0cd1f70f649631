/*
 * A Windows Forms dialog that collects a table name and a list of column definitions, then runs a
 * CREATE TABLE command through the Database it is given. Columns are added to and removed from a
 * two-column list view whose rows hold the column name and its type text. The create handler
 * checks the name, the existing tables and the column count, builds the command from the rows, and
 * closes the dialog once the command returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviNor.Data
{
	public class FormCreateTable : Form
	{
		private Button buttonAddColumn;
		private TextBox txtBoxColumnName;
		private ComboBox cboBoxColumnType;
		private TextBox txtBoxLength;
		private Button btnCreateTable;
		private ListView listView1;
		private TextBox txtBoxTableName;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label lblLength;
		private Button btnRemoveColumn;
		private Container components;
		private Label label4;
		private ComboBox comboBoxConstraint;
		private Database db;

		#region Init
		/// <summary>
		/// The argument is cast to Database, so any other type throws here. InitializeComponent
		/// must run before InitCreateTable, because the latter fills controls that the former
		/// creates.
		/// </summary>
		public FormCreateTable(object db)
		{
			this.db = (Database) db;
			InitializeComponent();
			InitCreateTable();
		}

		public void InitCreateTable()
		{
			// Each string is offered as a type choice and is copied into the CREATE TABLE command
			// as is.
			string[] typeColumn = { "TEXT", "MEMO", "SINGLE", "DOUBLE", "CURRENCY", "YESNO", "BYTE", "SHORT", "INTEGER", "DATETIME", "OLEOBJECT", "AUTOINCREMENT", "GUID", "LONGBINARY", "GENERAL", "LONGTEXT", "NOTE", "COUNTER", "LOGICAL" };
			foreach (string type in typeColumn)
				cboBoxColumnType.Items.Add(type);

			// Selecting TEXT here raises SelectedIndexChanged, which shows the length box. The 50
			// set next becomes the default length.
			cboBoxColumnType.SelectedItem = "TEXT";
			txtBoxLength.Text = "50";

			this.listView1.View = View.Details;
			listView1.FullRowSelect = true;
			{
				Graphics gp = CreateGraphics();
				// The name column gets half the form's width, and the width -2 lets the list view
				// size the type column itself.
				listView1.Columns.Add("Column Name", Size.Width / 2, HorizontalAlignment.Left);
				listView1.Columns.Add("Column Type", -2, HorizontalAlignment.Left);
				gp.Dispose();
			}
		}

		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing &&(components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Designer
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormCreateTable));
			this.buttonAddColumn = new Button();
			this.txtBoxColumnName = new TextBox();
			this.cboBoxColumnType = new ComboBox();
			this.txtBoxLength = new TextBox();
			this.btnCreateTable = new Button();
			this.listView1 = new ListView();
			this.txtBoxTableName = new TextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.lblLength = new Label();
			this.btnRemoveColumn = new Button();
			this.label4 = new Label();
			this.comboBoxConstraint = new ComboBox();
			this.SuspendLayout();
			// 
			// buttonAddColumn
			// 
			resources.ApplyResources(this.buttonAddColumn, "buttonAddColumn");
			this.buttonAddColumn.Name = "buttonAddColumn";
			this.buttonAddColumn.Click += new EventHandler(this.buttonAddColumn_Click);
			// 
			// txtBoxColumnName
			// 
			resources.ApplyResources(this.txtBoxColumnName, "txtBoxColumnName");
			this.txtBoxColumnName.Name = "txtBoxColumnName";
			// 
			// cboBoxColumnType
			// 
			this.cboBoxColumnType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboBoxColumnType.FormattingEnabled = true;
			resources.ApplyResources(this.cboBoxColumnType, "cboBoxColumnType");
			this.cboBoxColumnType.Name = "cboBoxColumnType";
			this.cboBoxColumnType.SelectedIndexChanged += new EventHandler(this.cboBoxColumnType_SelectedIndexChanged);
			// 
			// txtBoxLength
			// 
			resources.ApplyResources(this.txtBoxLength, "txtBoxLength");
			this.txtBoxLength.Name = "txtBoxLength";
			// 
			// btnCreateTable
			// 
			resources.ApplyResources(this.btnCreateTable, "btnCreateTable");
			this.btnCreateTable.Name = "btnCreateTable";
			this.btnCreateTable.Click += new EventHandler(this.btnCreateTable_Click);
			// 
			// listView1
			// 
			this.listView1.AllowDrop = true;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.AutoArrange = false;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView1.HideSelection = false;
			this.listView1.HoverSelection = true;
			this.listView1.Name = "listView1";
			this.listView1.View = View.Details;
			this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// txtBoxTableName
			// 
			resources.ApplyResources(this.txtBoxTableName, "txtBoxTableName");
			this.txtBoxTableName.Name = "txtBoxTableName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lblLength
			// 
			resources.ApplyResources(this.lblLength, "lblLength");
			this.lblLength.Name = "lblLength";
			// 
			// btnRemoveColumn
			// 
			resources.ApplyResources(this.btnRemoveColumn, "btnRemoveColumn");
			this.btnRemoveColumn.Name = "btnRemoveColumn";
			this.btnRemoveColumn.Click += new EventHandler(this.btnRemoveColumn_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// comboBoxConstraint
			// 
			this.comboBoxConstraint.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxConstraint.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxConstraint, "comboBoxConstraint");
			this.comboBoxConstraint.Name = "comboBoxConstraint";
			// 
			// FormCreateTable
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.comboBoxConstraint);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.btnRemoveColumn);
			this.Controls.Add(this.lblLength);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtBoxTableName);
			this.Controls.Add(this.txtBoxLength);
			this.Controls.Add(this.txtBoxColumnName);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.btnCreateTable);
			this.Controls.Add(this.cboBoxColumnType);
			this.Controls.Add(this.buttonAddColumn);
			this.Name = "FormCreateTable";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region EventHandler
		/// <summary>
		/// Wraps a name in brackets and doubles any "]" inside it, so "a]b" becomes "[a]]b]" and
		/// the name cannot end the quoted identifier early.
		/// </summary>
		private static string QuoteName(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}

		private void btnCreateTable_Click(object sender, EventArgs e)
		{
			// Only an exactly empty name is refused. A name of spaces passes and is
			// bracket-quoted.
			if (txtBoxTableName.Text == "")
			{
				MessageBox.Show("Table Name Empty, choose a name");
				return;
			}
			// The checks run in order: empty name, clash with an existing table, then at least one
			// column.
			List<string> listTable = db.ListTable();
			foreach (string table in listTable)
			{
				// Names are compared without regard to case.
				if (table.ToLower() == txtBoxTableName.Text.ToLower())
				{
					MessageBox.Show("Table Already Exist, choose a different name");
					return;
				}
			}
			if (listView1.Items.Count == 0)
			{
				MessageBox.Show("Empty Table Column");
				return;
			}
			{
				string commandText = "CREATE TABLE " + QuoteName(txtBoxTableName.Text) + " (";
				{
					string col = string.Empty;
					// Each row adds "[name] type,", so a row "Price" with type CURRENCY gives
					// "[Price] CURRENCY,".
					foreach (ListViewItem item in listView1.Items)
						col += QuoteName(item.SubItems[0].Text) + " " + item.SubItems[1].Text + ",";
					// Drops the trailing comma. The empty-list check above guarantees at least one
					// comma, e.g. "[A] TEXT(50),[B] INTEGER," becomes "[A] TEXT(50),[B] INTEGER".
					col = col.Remove((col.LastIndexOf(",")), 1);
					col += ")";
					commandText += col;

					db.ExecuteNonQuery(commandText);
					// Reached only if the command did not throw, so a failed create leaves the
					// dialog open.
					this.Close();
				}
			}
		}


		/// <summary>
		/// Column names are not checked against rows already listed, so a duplicate name is added
		/// as given.
		/// </summary>
		private void buttonAddColumn_Click(object sender, EventArgs e)
		{

			if (txtBoxColumnName.Text == "")
			{
				// An empty name gets a default name from the current count, so the third column
				// becomes "ColumnName2".
				txtBoxColumnName.Text = "ColumnName" + listView1.Items.Count;					

			}	
			ListViewItem LVitem = new ListViewItem(txtBoxColumnName.Text);
			// The type text goes into the SQL unquoted. It only ever comes from the fixed type
			// list, plus an integer length for TEXT.
			string type = cboBoxColumnType.SelectedItem.ToString();
			if (type =="TEXT")
			{
				int length;
				// A length that does not parse as an integer falls back to 50.
				if (!int.TryParse(txtBoxLength.Text, out length))
					length = 50;
				type += "(" + length + ")";
			}
			LVitem.SubItems.Add(type);

			listView1.Items.Add(LVitem);
			txtBoxColumnName.Text = "";
		}
		/// <summary>
		/// Does nothing when no row is selected. Otherwise each selected row is removed.
		/// </summary>
		private void btnRemoveColumn_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
				return;
			foreach (ListViewItem prop in listView1.SelectedItems)
				listView1.Items.Remove(prop);
		}

		/// <summary>
		/// Only TEXT uses a length, so the length box and its label are visible only while TEXT is
		/// selected.
		/// </summary>
		private void cboBoxColumnType_SelectedIndexChanged(object sender, EventArgs e)
		{
			string t = cboBoxColumnType.SelectedItem.ToString();
			if (t != "TEXT")
			{
				lblLength.Visible = false;
				txtBoxLength.Visible = false;
			}
			else
			{
				lblLength.Visible = true;
				// Switching back to TEXT resets the length to 50.
				txtBoxLength.Text = "50";
				txtBoxLength.Visible = true;
			}
		}
		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		#endregion
	}
}
