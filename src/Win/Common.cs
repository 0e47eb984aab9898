/*
 * Shared client helpers. Static fields hold the service object and the current user. AccessDataSet
 * wraps an object code and that user into the InParameter table that a server call is built on.
 * Security adds a SecurityCondition table and asks the service. GetStyles reads layout rows from
 * Styles.xml beside the executable. StaticVariable must be filled, as Program.Start does, before
 * Security runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 客户端公共变量
	/// </summary>
	public class StaticVariable
	{
		public static ZENLEREX.WebService.ZENLEREXWebService sZENLEREXWebService;
		public static string UserCode = string.Empty;
		public static string MessageBoxTitle = "系统提示";
	}

	public class AccessDataSet
	{
		/// <summary>
		/// 调用Server对象的输入数据集：对象代码与当前用户代码
		/// </summary>
		public DataSet CreatInDataSet(string ObjectCode)
		{
			DataTable dt = new DataTable("InParameter");
			dt.Columns.Add("ObjectCode");
			dt.Columns.Add("UserCode");
			// One row with the user code as it is at call time, so a later change to
			// StaticVariable.UserCode affects only later calls.
			dt.Rows.Add(ObjectCode, StaticVariable.UserCode);
			DataSet ds = new DataSet();
			ds.Tables.Add(dt);
			return ds;
		}
	}

	public class MessageWindow
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}
	}

	public class CommonFunction
	{
		public static Control FindControl(Control parent, string name)
		{
			// Searches all descendants; with several matches the first found is returned, and with
			// none the result is null.
			Control[] found = parent.Controls.Find(name, true);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// 询问Server当前用户是否拥有权限RightCode，没有时提示用户
		/// </summary>
		public static bool Security(string RightCode)
		{
			DataSet dataSetIn = new AccessDataSet().CreatInDataSet("SYS_UserRight");
			DataTable dt = new DataTable("SecurityCondition");
			dt.Columns.Add("RightCode");
			dt.Rows.Add(RightCode);
			dataSetIn.Tables.Add(dt);

			DataSet o_DataSet = new DataSet();
			// When Execute returns false, the next line expects an Exception table whose first row
			// holds the Message to show.
			if (StaticVariable.sZENLEREXWebService.Execute(dataSetIn, ref o_DataSet)) return true;
			MessageWindow.Show(o_DataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// 样式文件Styles.xml中属于StylesCode的各行
		/// </summary>
		public static DataRow[] GetStyles(string StylesCode)
		{
			DataSet ds = new DataSet();
			// Styles.xml is reread on every call, so edits take effect without a restart. Matching
			// is exact and case-sensitive, and rows keep file order, which callers use as column
			// and field order.
			ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Styles.xml"));
			List<DataRow> styles = new List<DataRow>();
			foreach (DataRow style in ds.Tables["Style"].Rows)
				if (style["StylesCode"].ToString() == StylesCode) styles.Add(style);
			return styles.ToArray();
		}
	}
}
