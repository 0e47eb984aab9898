/*
 * Start must run before the list form is built: it loads the user code from app settings and
 * creates the service object, which shared helpers such as Security read from StaticVariable.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.BM
{
	public static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(Start());
		}

		/// <summary>
		/// 设置当前用户与Server，生成钢瓶状态变更窗体
		/// </summary>
		public static Form Start()
		{
			StaticVariable.UserCode = ConfigurationManager.AppSettings["UserCode"];
			StaticVariable.sZENLEREXWebService = new ZENLEREX.WebService.ZENLEREXWebService();
			return new BM_BottleStatusChangeList();
		}
	}
}
