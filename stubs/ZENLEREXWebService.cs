// Stand-in for the ZENLEREX web service, a server that cannot be had here: runs its server objects in
// process on the data of WebServiceData.xml, read at start and changed in memory only.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace ZENLEREX.WebService
{
	public class ZENLEREXWebService
	{
		private DataSet data = new DataSet();

		public ZENLEREXWebService()
		{
			data.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebServiceData.xml"));
		}

		/// <summary>
		/// Runs the object named in dsIn's InParameter for its user; false with table Exception(Message) in dsOut when it can't.
		/// </summary>
		public bool Execute(DataSet dsIn, ref DataSet dsOut)
		{
			DataRow parameter = dsIn.Tables["InParameter"].Rows[0];
			string user = parameter["UserCode"].ToString();
			dsOut = new DataSet();
			switch (parameter["ObjectCode"].ToString())
			{
				case "SYS_UserRight":
					return HasRight(user, dsIn.Tables["SecurityCondition"].Rows[0]["RightCode"].ToString(), dsOut);
				case "BM_BottleStatusChange_QueryAll":
					dsOut.Tables.Add(QueryAll(dsIn.Tables["QueryCondition"]));
					return true;
				case "BM_BottleStatusChange_Delete":
					return Delete(dsIn.Tables["DeleteCondition"].Rows[0], dsOut);
				case "BM_BottleStatusChange_Save":
					return HasRight(user, "BM_BottleStatusChange_Save", dsOut) && Save(dsIn.Tables["SaveCondition"].Rows[0], dsOut);
			}
			return Fail(dsOut, "没有此Server对象：" + parameter["ObjectCode"]);
		}

		private static bool Fail(DataSet dsOut, string message)
		{
			DataTable dt = dsOut.Tables.Add("Exception");
			dt.Columns.Add("Message");
			dt.Rows.Add(message);
			return false;
		}

		private bool HasRight(string user, string right, DataSet dsOut)
		{
			foreach (DataRow row in data.Tables["UserRight"].Rows)
				if (row["UserCode"].ToString() == user && row["RightCode"].ToString() == right) return true;
			return Fail(dsOut, "用户" + user + "没有权限：" + right);
		}

		/// <summary>
		/// Each bottle with its newest bill line, where the line passes every condition that has a value.
		/// </summary>
		private DataTable QueryAll(DataTable conditions)
		{
			Dictionary<string, string> condition = new Dictionary<string, string>();
			foreach (DataRow row in conditions.Rows)
				if (row["Value"].ToString() != "") condition[row["Name"].ToString()] = row["Value"].ToString();

			DataTable dt = new DataTable("BaseSetDataTable");
			foreach (string column in new string[] { "BottleCode", "BottleStatus", "LastOperationType", "BillMainID", "BillSubID", "OperationDate" })
				dt.Columns.Add(column);
			foreach (DataRow bottle in data.Tables["Bottle"].Rows)
			{
				string code = bottle["BottleCode"].ToString();
				DataRow last = null;
				foreach (DataRow line in data.Tables["BillLine"].Rows)
					if (line["BottleCode"].ToString() == code && (last == null || Date(line) > Date(last))) last = line;
				if (last == null
					|| (condition.ContainsKey("BottleCode") && !code.Contains(condition["BottleCode"]))
					|| (condition.ContainsKey("LastOperationType") && last["OperationType"].ToString() != condition["LastOperationType"])
					|| (condition.ContainsKey("BeginDate") && Date(last).Date < DateTime.Parse(condition["BeginDate"]).Date)
					|| (condition.ContainsKey("EndDate") && Date(last).Date > DateTime.Parse(condition["EndDate"]).Date)) continue;
				dt.Rows.Add(code, bottle["BottleStatus"], last["OperationType"], last["BillMainID"], last["BillSubID"], last["OperationDate"]);
			}
			return dt;
		}

		private static DateTime Date(DataRow line)
		{
			return DateTime.Parse(line["OperationDate"].ToString());
		}

		/// <summary>
		/// The bill line of the condition's bill; BillSubID 0 (复磅单) stands for every line of the bill.
		/// </summary>
		private static bool IsBillLine(DataRow line, DataRow condition)
		{
			return line["OperationType"].ToString() == condition["LastOperationType"].ToString()
				&& line["BillMainID"].ToString() == condition["BillMainID"].ToString()
				&& (condition["BillSubID"].ToString() == "0" || line["BillSubID"].ToString() == condition["BillSubID"].ToString());
		}

		private bool Delete(DataRow condition, DataSet dsOut)
		{
			DataTable lines = data.Tables["BillLine"];
			int count = lines.Rows.Count;
			for (int i = count - 1; i >= 0; i--)
				if (IsBillLine(lines.Rows[i], condition)) lines.Rows.RemoveAt(i);
			return lines.Rows.Count < count || Fail(dsOut, "没有此单据：" + condition["LastOperationType"] + " " + condition["BillMainID"]);
		}

		private bool Save(DataRow condition, DataSet dsOut)
		{
			string code = condition["BottleCode"].ToString();
			foreach (DataRow line in data.Tables["BillLine"].Rows)
			{
				if (line["BottleCode"].ToString() != code || !IsBillLine(line, condition)) continue;
				foreach (DataRow bottle in data.Tables["Bottle"].Rows)
				{
					if (bottle["BottleCode"].ToString() != code) continue;
					bottle["BottleStatus"] = condition["LastOperationType"];
					bottle["BillMainID"] = condition["BillMainID"];
					bottle["BillSubID"] = condition["BillSubID"];
					return true;
				}
			}
			return Fail(dsOut, "没有此钢瓶或单据：" + code + " " + condition["LastOperationType"] + " " + condition["BillMainID"]);
		}
	}
}
