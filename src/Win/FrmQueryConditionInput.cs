/*
 * Dialog that builds one label and one text box per style row of InputControlsStylesCode when it
 * loads. It fills the boxes with their default values, and CreateQueryConditionString turns them
 * into a QueryCondition table of Name/Value pairs. InputControlsStylesCode must be set before the
 * form loads. OkButton and DefaultButton start hidden, are not added to Controls and get no click
 * handlers in this class.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 查询条件窗体：按样式为每个条件生成标签与输入框，确定后生成查询条件
	/// </summary>
	public class FrmQueryConditionInput : Form
	{
		public Button OkButton = new Button();
		public Button DefaultButton = new Button();
		private string _InputControlsStylesCode = string.Empty;
		private DataSet _QueryCondition;
		/// <summary>
		/// Set in OnLoad; InputControlResume and CreateQueryConditionString loop over it, so both
		/// throw if called before the form loads.
		/// </summary>
		private DataRow[] styles;

		public FrmQueryConditionInput()
		{
			this.Text = "查询条件";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.OkButton.Text = "确定";
			this.OkButton.Location = new Point(150, 190);
			this.OkButton.Visible = false;
			this.DefaultButton.Text = "默认";
			this.DefaultButton.Location = new Point(250, 190);
			this.DefaultButton.Visible = false;
		}

		public string InputControlsStylesCode
		{
			get { return _InputControlsStylesCode; }
			set { _InputControlsStylesCode = value; }
		}

		/// <summary>
		/// 查询条件：表QueryCondition(Name, Value)，确定之前为null
		/// </summary>
		public DataSet QueryCondition
		{
			get { return _QueryCondition; }
		}

		protected override void OnLoad(EventArgs e)
		{
			// Fields stack 30 pixels apart in Styles.xml order: the third field (i = 2) gets its
			// box at y 80 and its label at y 83, which lines the label up with the box text.
			styles = CommonFunction.GetStyles(InputControlsStylesCode);
			for (int i = 0; i < styles.Length; i++)
			{
				Label label = new Label();
				label.Text = styles[i]["Caption"].ToString();
				label.Location = new Point(20, 23 + i * 30);
				label.AutoSize = true;
				TextBox box = new TextBox();
				// The box's Name is the key used later to find it in Controls, and it becomes the
				// condition's Name.
				box.Name = styles[i]["ControlName"].ToString();
				box.Location = new Point(120, 20 + i * 30);
				box.Width = Convert.ToInt32(styles[i]["Width"]);
				this.Controls.Add(label);
				this.Controls.Add(box);
			}
			// Defaults are filled in before base.OnLoad raises Load, so Load handlers see filled
			// boxes.
			InputControlResume();
			base.OnLoad(e);
		}

		/// <summary>
		/// 输入框恢复为样式的默认值
		/// </summary>
		public void InputControlResume()
		{
			foreach (DataRow style in styles)
				this.Controls[style["ControlName"].ToString()].Text = style["DefaultValue"].ToString();
		}

		/// <summary>
		/// 生成查询条件；日期输入不是日期时提示并返回false
		/// </summary>
		public bool CreateQueryConditionString()
		{
			DataTable dt = new DataTable("QueryCondition");
			dt.Columns.Add("Name");
			dt.Columns.Add("Value");
			DateTime date;
			foreach (DataRow style in styles)
			{
				Control box = this.Controls[style["ControlName"].ToString()];
				string value = box.Text.Trim();
				// Only DateTime fields are checked. An empty date passes through as an empty
				// value, and TryParse uses the current culture.
				if (style["DataType"].ToString() == "DateTime" && value != "" && !DateTime.TryParse(value, out date))
				{
					MessageWindow.Show(style["Caption"] + "不是有效的日期！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					box.Focus();
					// Returns before _QueryCondition is replaced, so an earlier successful
					// condition stays readable.
					return false;
				}
				// One row per field, in style order, including fields left empty.
				dt.Rows.Add(box.Name, value);
			}
			_QueryCondition = new DataSet();
			_QueryCondition.Tables.Add(dt);
			return true;
		}
	}
}
