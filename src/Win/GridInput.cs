/*
 * Grid whose columns come from a style code and whose rows are copied from a DataTable. Setting
 * GridStylesCode rebuilds all columns from Styles.xml. GridDataSource then sizes the rows and
 * copies values by column name, so the style code must be set first for any data to appear. The
 * other properties only store values, and nothing in this class reads them.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 按样式显示数据表的网格
	/// </summary>
	public class GridInput : C1.Win.C1FlexGrid.C1FlexGrid
	{
		private string _GridStylesCode = string.Empty;
		private DataTable _GridDataSource;

		public Image CellButtonImage { get; set; }
		public DataTable Colmns { get; set; }
		public bool CopyOperation { get; set; }
		public int DataRows { get; set; }
		public string DataTableName { get; set; }
		public int FixedRowHeigth { get; set; }
		public int OperationState { get; set; }
		public bool Print { get; set; }
		public bool ReferenceDataOperation { get; set; }
		public bool Resume { get; set; }
		public bool ReturnData { get; set; }
		public int RowHeigth { get; set; }
		public string SelectColumnName { get; set; }
		public bool ShowDelete { get; set; }
		public bool ShowErrMessage { get; set; }
		public bool ShowFixedRowInput { get; set; }
		public bool ShowInsert { get; set; }
		public bool ShowSelectColumn { get; set; }
		public bool ShowSumGrid { get; set; }
		public DataTable StylesData { get; set; }
		public DataTable StylesDataColmns { get; set; }
		public DataSet StylesDatas { get; set; }
		public Color SumGridBackColor { get; set; }
		public string SumLabel { get; set; }

		/// <summary>
		/// 网格样式代码：每个样式行一列，列名为ControlName，标题为Caption
		/// </summary>
		public string GridStylesCode
		{
			get { return _GridStylesCode; }
			set
			{
				_GridStylesCode = value;
				// Earlier columns are dropped, so setting the same code twice gives the same
				// columns rather than duplicates.
				Columns.Clear();
				// Columns.Add returns the new column's index, which is used to set its width from
				// the style's Width.
				foreach (DataRow style in CommonFunction.GetStyles(value))
					Columns[Columns.Add(style["ControlName"].ToString(), style["Caption"].ToString())].Width = Convert.ToInt32(style["Width"]);
			}
		}

		/// <summary>
		/// 网格显示的数据表：与网格列同名的数据列填入网格
		/// </summary>
		public DataTable GridDataSource
		{
			get { return _GridDataSource; }
			set
			{
				_GridDataSource = value;
				// Null is stored but leaves the existing rows as they were.
				if (value == null) return;
				// Rows.Fixed counts header rows: with one fixed row and 4 data rows, Count is 5
				// and the data sits in rows 1 to 4.
				Rows.Count = Rows.Fixed + value.Rows.Count;
				// Grid columns that the table lacks stay empty, and table columns with no grid
				// column are ignored. Values are copied once, so later changes to the table don't
				// reach the grid.
				for (int i = 0; i < value.Rows.Count; i++)
					foreach (DataGridViewColumn column in Columns)
						if (value.Columns.Contains(column.Name))
							this[Rows.Fixed + i, column.Name] = value.Rows[i][column.Name];
			}
		}
	}
}
