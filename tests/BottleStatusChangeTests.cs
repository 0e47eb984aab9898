using System;
using System.Reflection;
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
	static void Answer(params Action<Form>[] answers)
	{
		int next = 0;
		Form last = null;
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			Form top = null;
			foreach (Form f in Application.OpenForms)
				if (f.Modal && f.Visible) top = f;
			if (top == null || top == last) return;
			last = top;
			Action<Form> answer = answers[next++];
			if (next == answers.Length) timer.Stop();
			top.BeginInvoke(answer, top);
		};
		timer.Start();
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
				Answer(answers);
				typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(button) });
			}
	}

	[Fact]
	public void QueryListsEachMatchingBottleWithItsLastOperation()
	{
		Form list = Open("B00");
		GridInput grid = Grid(list);
		Assert.Equal("最后操作", grid.Columns["LastOperationType"].HeaderText);
		Assert.Equal(5, grid.Rows.Count);
		Assert.Equal("B001", grid[1, "BottleCode"]);
		Assert.Equal("发瓶单", grid[1, "LastOperationType"]);
		Assert.Equal("2001", grid[1, "BillMainID"]);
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
				qc.Close();
			});
		list.Show();
		Assert.Equal("开始日期不是有效的日期！", message);
		Assert.Equal("abc", dateAfterMessage);
		Assert.Equal("B", codeAfterDefault);
		Assert.Equal("", dateAfterDefault);
		Assert.Null(Grid(list).GridDataSource);
		list.Close();
	}
}
