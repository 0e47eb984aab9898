/*
 * Base form for input windows. It shows F1 help from a text file named after the form, passes a
 * style code and an operation state to every GridInput nested anywhere in the form, and prints a
 * DataGridView through one shared PrintDocument. PrintViewOperation or PrintOperation first sets
 * the grid to print. BeginPrint then resets the row cursor, and each PrintPage call draws as many
 * rows as fit and asks for another page until all rows are out.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 录入窗体基类：网格样式、帮助(F1)与打印
	/// </summary>
	public class FrmBaseInput : Form
	{
		/// <summary>
		/// One document serves setup, preview and print, so page settings chosen in
		/// PrintSetupOperation carry over to the later preview or print.
		/// </summary>
		private PrintDocument printDocument = new PrintDocument();
		private DataGridView printGrid;
		/// <summary>
		/// Index of the next grid row to print; it is kept across PrintPage calls so each page
		/// continues where the last one stopped.
		/// </summary>
		private int printRow;

		public FrmBaseInput()
		{
			// KeyPreview lets the form see F1 before the focused control does.
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(this.FrmBaseInput_KeyDown);
			// Reset on BeginPrint so that each new print or preview starts again at row 0.
			this.printDocument.BeginPrint += delegate { printRow = 0; };
			this.printDocument.PrintPage += new PrintPageEventHandler(this.printDocument_PrintPage);
		}

		/// <summary>
		/// 窗体中的网格取得样式与操作状态
		/// </summary>
		public void CommonlyInputInitialize(string StylesCode, int OperationState)
		{
			InitializeGrid(this, StylesCode, OperationState);
		}

		private static void InitializeGrid(Control parent, string StylesCode, int OperationState)
		{
			foreach (Control c in parent.Controls)
			{
				GridInput grid = c as GridInput;
				if (grid != null)
				{
					grid.GridStylesCode = StylesCode;
					grid.OperationState = OperationState;
				}
				// Recurses into every child, so grids inside panels or tabs are reached too.
				InitializeGrid(c, StylesCode, OperationState);
			}
		}

		/// <summary>
		/// F1：显示与窗体同名的帮助文本
		/// </summary>
		private void FrmBaseInput_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.F1) return;
			// A form whose Name is X reads X.txt from the executable's folder.
			string help = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.Name + ".txt"));
			MessageWindow.Show(help, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void PrintSetupOperation(string StylesCode)
		{
			PageSetupDialog dialog = new PageSetupDialog();
			dialog.Document = printDocument;
			dialog.ShowDialog(this);
		}

		public void PrintViewOperation(string StylesCode, Control grid)
		{
			// The grid must be a DataGridView or the cast throws; it stays set for the later
			// PrintPage calls.
			printGrid = (DataGridView)grid;
			PrintPreviewDialog dialog = new PrintPreviewDialog();
			dialog.Document = printDocument;
			dialog.ShowDialog(this);
		}

		public void PrintOperation(string StylesCode, Control grid)
		{
			printGrid = (DataGridView)grid;
			PrintDialog dialog = new PrintDialog();
			dialog.Document = printDocument;
			if (dialog.ShowDialog(this) == DialogResult.OK) printDocument.Print();
		}

		/// <summary>
		/// 每页打印列标题与网格各行，列宽按纸宽缩放，一页放不下时续页
		/// </summary>
		private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Drawn in points (MarginBounds are hundredths of an inch): Mono's printer takes its Display units as points.
			e.Graphics.PageUnit = GraphicsUnit.Point;
			// MarginBounds are in hundredths of an inch and a point is 1/72 inch, so multiplying
			// by 0.72 converts them: a margin area 650 wide becomes 468 points.
			RectangleF bounds = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f, e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
			float height = this.Font.GetHeight(e.Graphics) + 3;
			float width = 0;
			foreach (DataGridViewColumn column in printGrid.Columns)
				width += column.Width;
			// Columns shrink to fit the paper but never widen: total widths of 600 on 468 points
			// give a scale of 0.78, and 300 give 1.
			float scale = Math.Min(1f, bounds.Width / width);
			float y = bounds.Top;
			// Row -1 draws the header, so it repeats at the top of every page.
			PrintLine(e.Graphics, bounds.Left, y, scale, -1);
			// Stops at the last row or when the next line would cross the bottom margin; printRow
			// advances only for rows that are drawn.
			for (y += height; printRow < printGrid.RowCount && y + height <= bounds.Bottom; y += height)
				PrintLine(e.Graphics, bounds.Left, y, scale, printRow++);
			e.HasMorePages = printRow < printGrid.RowCount;
		}

		private void PrintLine(Graphics g, float x, float y, float scale, int row)
		{
			foreach (DataGridViewColumn column in printGrid.Columns)
			{
				// Cell values go through Convert.ToString, so a null value prints as empty.
				string text = row < 0 ? column.HeaderText : Convert.ToString(printGrid.Rows[row].Cells[column.Index].Value);
				g.DrawString(text, this.Font, Brushes.Black, x, y);
				x += column.Width * scale;
			}
		}
	}
}
