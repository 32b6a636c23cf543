/*
 * Logs sent T2 commands for the message window and matches replies to them. AddCMDInfo builds a
 * model, appends it to a pending list under lockObj and hands it to the view model.
 * ChangeCMDDateTable sets the reply on the oldest pending model with that function ID, then drops
 * it, so a model gets at most one reply.
 */
using COM.Model;
using COM.Model.TradeModel;
using COM.XmlOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace COM.T2
{
	public class T2Helper
	{
		private static object lockObj = new object();

		private static List<WinT2MessageModel> lstT2CMD = null;

		public static void AddCMDInfo(int functionId, string descripe, List<string> funcPara, List<object> funcValue)
		{
			// When this returns false nothing is logged, and a later reply for that function finds
			// no pending model.
			if (WinT2MessageViewModel.CanAddModel())
			{
				WinT2MessageModel winT2MessageModel = new WinT2MessageModel();
				winT2MessageModel.FunctionID = functionId;
				winT2MessageModel.Description = descripe;
				winT2MessageModel.SendMsg = funcPara;
				winT2MessageModel.SendMsgValue = funcValue;
				winT2MessageModel.Date = DateTime.Now;
				lock (lockObj)
				{
					if (lstT2CMD == null)
					{
						lstT2CMD = new List<WinT2MessageModel>();
					}
					lstT2CMD.Add(winT2MessageModel);
				}
				WinT2MessageViewModel.GetInstance(null).AddModel(winT2MessageModel);
			}
		}

		public static void ChangeCMDDateTable(int functionID, DataTable dt)
		{
			if (lstT2CMD != null)
			{
				// The same lock guards AddCMDInfo's append.
				lock (lockObj)
				{
					// With two pending calls to one function, the first reply goes to the first
					// sent.
					WinT2MessageModel winT2MessageModel = lstT2CMD.FirstOrDefault((WinT2MessageModel a) => a.FunctionID == functionID);
					if (winT2MessageModel != null)
					{
						winT2MessageModel.AcceptMsg = dt;
						lstT2CMD.Remove(winT2MessageModel);
					}
				}
			}
		}
	}
}
