// Stand-in for C1.Win.C1FlexGrid, a commercial grid that no registry serves: WinForms' own DataGridView
// with only the members this client calls. Row numbers count the header row as row 0.
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public enum AllowMergingEnum { Spill }
	public enum AllowSortingEnum { None }
	public enum KeyActionEnum { None }

	public class CellStyleCollection
	{
		// The style definitions are not applied: the grid keeps DataGridView's own look.
		public CellStyleCollection(string definitions) { }
	}

	public class C1FlexGrid : DataGridView
	{
		private RowCollection rows;

		public C1FlexGrid()
		{
			rows = new RowCollection(this);
			AllowUserToAddRows = false;
		}

		public AllowMergingEnum AllowMerging { get; set; }
		public AllowSortingEnum AllowSorting { get; set; }
		public string ColumnInfo { get; set; }
		public KeyActionEnum KeyActionEnter { get; set; }
		public CellStyleCollection Styles { get; set; }

		public new RowCollection Rows
		{
			get { return rows; }
		}

		public int Row
		{
			get { return CurrentCellAddress.Y + rows.Fixed; }
			set { CurrentCell = value < rows.Fixed ? null : base.Rows[value - rows.Fixed].Cells[Math.Max(CurrentCellAddress.X, 0)]; }
		}

		// Col = -1 leaves the cell being edited, keeping its value.
		public int Col
		{
			get { return CurrentCellAddress.X; }
			set { if (value < 0) EndEdit(); else CurrentCell = base.Rows[CurrentCellAddress.Y].Cells[value]; }
		}

		public object this[int row, string column]
		{
			get { return base.Rows[row - rows.Fixed].Cells[column].Value; }
			set { base.Rows[row - rows.Fixed].Cells[column].Value = value; }
		}
	}

	public class RowCollection
	{
		private DataGridView grid;

		internal RowCollection(DataGridView grid)
		{
			this.grid = grid;
		}

		public int Fixed
		{
			get { return 1; }
		}

		public int Count
		{
			get { return grid.RowCount + Fixed; }
			set { grid.RowCount = value - Fixed; }
		}

		public Row this[int index]
		{
			get { return new Row(grid.Rows[index - Fixed]); }
		}
	}

	public class Row
	{
		private DataGridViewRow row;

		internal Row(DataGridViewRow row)
		{
			this.row = row;
		}

		public object this[string column]
		{
			get { return row.Cells[column].Value; }
		}
	}
}
