/*
 * UI tests that open the bottle status change list as Program does, then drive it through toolbar
 * buttons and key presses while a timer answers each modal dialog. Answer must be registered
 * before the action that opens a dialog, because ShowDialog blocks the calling code until the
 * timer's handler closes the dialog. Message box text is read through a non-public field of the
 * runtime's message box form. Tests run one at a time, since they change static fields such as
 * StaticVariable.UserCode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.BM;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BottleStatusChangeTests
{
	// Answers the modal dialogs in the order they come up, from a WinForms Timer, as a user would.
	static System.Windows.Forms.Timer Answer(params Action<Form>[] answers)
	{
		// next indexes the answers, and last remembers the form already answered, so one dialog is
		// not answered again on later ticks.
		int next = 0;
		Form last = null;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			Form top = null;
			foreach (Form f in Application.OpenForms)
				if (f.Modal && f.Visible) top = f;
			if (top == null || top == last) return;
			last = top;
			Action<Form> answer = answers[next++];
			// Stops after the final answer; any dialog beyond the given answers stays open.
			if (next == answers.Length) timer.Stop();
			// BeginInvoke runs the answer after the tick returns, inside the dialog's own message
			// loop.
			top.BeginInvoke(answer, top);
		};
		timer.Start();
		return timer;
	}

	static string MessageText(Form box)
	{
		return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
	}

	static void Ok(Form qc)
	{
		((FrmQueryConditionInput)qc).OkButton.PerformClick();
	}

	// Starts the list as Program does, answering its query dialog with the bottle code.
	static Form Open(string bottleCode)
	{
		Form list = Program.Start();
		// Registered before Show, because the test expects showing the list to open the query
		// dialog at once; this answers it with the code and OK.
		Answer(qc => { qc.Controls["BottleCode"].Text = bottleCode; Ok(qc); });
		list.Show();
		return list;
	}

	static GridInput Grid(Form list)
	{
		return (GridInput)CommonFunction.FindControl(list, "gridInputAddRow");
	}

	static void Click(Form list, string tag, params Action<Form>[] answers)
	{
		ToolBar toolBar = (ToolBar)CommonFunction.FindControl(list, "toolBarBase");
		foreach (ToolBarButton button in toolBar.Buttons)
			if (tag.Equals(button.Tag))
			{
				if (answers.Length > 0) Answer(answers);
				// Calls the protected OnButtonClick as a real click would; every button whose tag
				// matches is clicked.
				typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(button) });
			}
	}

	static void Press(Form list, Keys key, params Action<Form>[] answers)
	{
		Answer(answers);
		// Raises KeyDown on the form itself, so form-level key handling such as F1 help runs.
		typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(key) });
	}

	[Fact]
	public void QueryListsEachMatchingBottleWithItsLastOperation()
	{
		Form list = Open("B00");
		GridInput grid = Grid(list);
		Assert.Equal("最后操作", grid.Columns["LastOperationType"].HeaderText);
		// The count includes the fixed header row, so 5 means four matching bottles.
		Assert.Equal(5, grid.Rows.Count);
		Assert.Equal("B001", grid[1, "BottleCode"]);
		Assert.Equal("发瓶单", grid[1, "LastOperationType"]);
		Assert.Equal("2001", grid[1, "BillMainID"]);
		Click(list, "QueryButton", qc => { qc.Controls["BottleCode"].Text = "C"; qc.Controls["LastOperationType"].Text = "复磅单"; Ok(qc); });
		// Header plus one matching row.
		Assert.Equal(2, grid.Rows.Count);
		Assert.Equal("C001", grid[1, "BottleCode"]);
		list.Close();
	}

	[Fact]
	public void QueryDialogRefusesABadDateRestoresDefaultsAndRunsNoQueryWhenClosed()
	{
		Form list = Program.Start();
		string message = null, dateAfterMessage = null, codeAfterDefault = null, dateAfterDefault = null;
		Answer(qc => { qc.Controls["BottleCode"].Text = "C"; qc.Controls["BeginDate"].Text = "abc"; Ok(qc); },
			box => { message = MessageText(box); box.DialogResult = DialogResult.OK; },
			qc =>
			{
				dateAfterMessage = qc.Controls["BeginDate"].Text;
				((FrmQueryConditionInput)qc).DefaultButton.PerformClick();
				codeAfterDefault = qc.Controls["BottleCode"].Text;
				dateAfterDefault = qc.Controls["BeginDate"].Text;
				// Closing without OK leaves QueryCondition null; the refresh below then finds no
				// data source set.
				qc.Close();
			});
		list.Show();
		Assert.Equal("开始日期不是有效的日期！", message);
		Assert.Equal("abc", dateAfterMessage);
		Assert.Equal("B", codeAfterDefault);
		Assert.Equal("", dateAfterDefault);
		Click(list, "RefreshButton");
		Assert.Null(Grid(list).GridDataSource);
		list.Close();
	}

	[Fact]
	public void DeleteAsksFirstAndOnOkDeletesTheLastOperation()
	{
		Form list = Open("B001");
		GridInput grid = Grid(list);
		string question = null;
		// Cancel must leave the data unchanged, which the refresh below checks.
		Click(list, "DelButton", box => { question = MessageText(box); box.DialogResult = DialogResult.Cancel; });
		Assert.Equal("请确认是否删除当前记录？", question);
		Click(list, "RefreshButton");
		Assert.Equal("发瓶单", grid[1, "LastOperationType"]);
		Click(list, "DelButton", box => box.DialogResult = DialogResult.OK);
		// With the 发瓶单 line deleted, the bottle's newest remaining line is the 充装单 one.
		Assert.Equal("充装单", grid[1, "LastOperationType"]);
		Assert.Equal("1001", grid[1, "BillMainID"]);
		list.Close();
	}

	[Fact]
	public void SaveWithTheRightSetsTheStatusSeenAfterRefresh()
	{
		Form list = Open("B001");
		string message = null;
		Click(list, "SaveButton", box => { message = MessageText(box); box.DialogResult = DialogResult.OK; });
		Assert.Equal("保存完毕！", message);
		Click(list, "RefreshButton");
		Assert.Equal("发瓶单", Grid(list)[1, "BottleStatus"]);
		list.Close();
	}

	[Fact]
	public void SaveByF6WithoutTheRightTellsTheUserAndSavesNothing()
	{
		Form list = Open("B001");
		// Changed after the list opened, so only the F6 save runs as guest; Program.Start in the
		// next test reads the setting again.
		StaticVariable.UserCode = "guest";
		string message = null;
		Press(list, Keys.F6, box => { message = MessageText(box); box.DialogResult = DialogResult.OK; });
		Assert.Equal("用户guest没有权限：BM_BottleStatusChange_Save", message);
		Click(list, "RefreshButton");
		Assert.Equal("充装单", Grid(list)[1, "BottleStatus"]);
		list.Close();
	}

	[Fact]
	public void ServerRefusalIsShown()
	{
		Form list = Open("B001");
		// Only the grid is edited, so delete and save send a bill number that the service does not
		// have.
		Grid(list)[1, "BillMainID"] = "9999";
		string message = null;
		// The delete confirmation comes first, then the refusal message.
		Click(list, "DelButton", box => box.DialogResult = DialogResult.OK, box => { message = MessageText(box); box.DialogResult = DialogResult.OK; });
		Assert.Equal("没有此单据：发瓶单 9999", message);
		int boxes = 0;
		Action<Form> refused = box => { message = MessageText(box); boxes++; box.DialogResult = DialogResult.OK; };
		// Two answers are given but one box is expected: the spare answer shows that Save raises
		// only the refusal. It is stopped by hand below because it goes unused.
		System.Windows.Forms.Timer timer = Answer(refused, refused);
		Click(list, "SaveButton");
		timer.Stop();
		Assert.Equal("没有此钢瓶或单据：B001 发瓶单 9999", message);
		Assert.Equal(1, boxes);
		list.Close();
	}

	[Fact]
	public void PrintPutsTheListedRowsOnPaper()
	{
		// Expects a printer that writes PDFs to ~/PDF, and polls up to 60 times 500 ms apart (30
		// s) until a PDF written since start contains B004.
		string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
		DateTime start = DateTime.Now.AddSeconds(-1);
		Form list = Open("B00");
		Click(list, "PrintButton", dialog => dialog.DialogResult = DialogResult.OK);
		list.Close();
		string text = "";
		for (int i = 0; i < 60 && !text.Contains("B004"); i++)
		{
			Thread.Sleep(500);
			if (Directory.Exists(folder))
				foreach (string file in Directory.GetFiles(folder, "*.pdf"))
					if (File.GetLastWriteTime(file) >= start)
						text = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
		}
		Assert.Contains("钢瓶编码", text);
		Assert.Matches(@"B004\s+回瓶单\s+回瓶单\s+3001\s+2", text);
	}

	[Fact]
	public void F1ShowsTheHelpText()
	{
		Form list = Open("B001");
		string message = null;
		Press(list, Keys.F1, box => { message = MessageText(box); box.DialogResult = DialogResult.OK; });
		// The text comes from the form's Name.txt file beside the executable.
		Assert.StartsWith("钢瓶状态变更", message);
		list.Close();
	}

	[Fact]
	public void ExitClosesTheWindow()
	{
		Form list = Open("B001");
		Click(list, "ExitButton");
		// ExitButton must dispose the form, not just hide it.
		Assert.True(list.IsDisposed);
	}
}
