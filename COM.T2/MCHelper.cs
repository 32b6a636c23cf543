using HSUCF.Communication;
using System;
using System.Collections.Generic;
using System.Data;

namespace COM.T2
{
	public class MCHelper
	{
		/// <summary>
		/// Cache of live subscribers keyed by topic name. A topic is added only after its subscribe
		/// call has been made, and is removed on cancel.
		/// </summary>
		private static Dictionary<string, IMC2Subscriber> dicMc = new Dictionary<string, IMC2Subscriber>();

		/// <summary>
		/// Returns the cached subscriber for a topic or creates, wires and subscribes a new one.
		/// Returns null when creation or the subscribe fails with an MC2Exception, so callers must
		/// check; the topic is then not cached and a later call tries again. A second call for the
		/// same topic returns the cached subscriber and never attaches its handler.
		/// </summary>
		public static IMC2Subscriber InitMCSubscriber(string topic, OnReceivedPubMsgEventHandler Recieved)
		{
			IMC2Subscriber iMC2Subscriber = null;
			if (!dicMc.ContainsKey(topic))
			{
				try
				{
					iMC2Subscriber = HSUCF.WPF.Core.UcfContext.GetSubscriber(topic, 30000);
					// The handler is attached before subscribing so no push that arrives right
					// after the subscribe is missed.
					iMC2Subscriber.OnPublished += Recieved.Invoke;
					SubTopic(iMC2Subscriber, topic);
					dicMc.Add(topic, iMC2Subscriber);
				}
				catch (MC2Exception ex)
				{
					HSUCF.WPF.Core.UcfContext.LogError(ex.ToString());
					if (iMC2Subscriber != null)
					{
						((IDisposable)iMC2Subscriber).Dispose();
						iMC2Subscriber = null;
					}
				}
			}
			else
			{
				iMC2Subscriber = dicMc[topic];
			}
			return iMC2Subscriber;
		}

		/// <summary>
		/// Unpacks a pushed payload into a table and logs the first row. Returns null for missing
		/// data, 20 bytes or less, or an empty unpacker. An empty table is still returned, with
		/// only an error line logged.
		/// </summary>
		public static DataTable GetPublishedMsg(int subscribeID, byte[] data, SubscribeRecvData appendData)
		{
			if (data == null || data.Length <= 20)
			{
				return null;
			}
			IT2UnPacker iT2UnPacker = new T2UnPacker(data);
			if (iT2UnPacker.IsEmpty)
			{
				return null;
			}
			DataTable dataTable = iT2UnPacker.ToDataTable();
			if (dataTable == null || dataTable.Rows.Count < 1)
			{
				HSUCF.WPF.Core.UcfContext.LogInfo("MC Return Error Msg");
			}
			else
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append("MC Get Return");
				int count = dataTable.Columns.Count;
				DataRow dataRow = dataTable.Rows[0];
				// Only row zero is logged, its column values joined with no separator.
				for (int i = 0; i < count; i++)
				{
					stringBuilder.Append(dataRow[i].ToString());
				}
				HSUCF.WPF.Core.UcfContext.LogInfo(stringBuilder.ToString());
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the subscribe parameters for one topic. FromNow skips past messages and Replace
		/// takes over an existing subscription on the same topic. Each known topic gets its own
		/// filters and return fields. Any other topic only returns goods_code.
		/// </summary>
		private static void SubTopic(IMC2Subscriber subscriber, string topicName)
		{
			int sendInterval = 0;
			using (IMC2SubscribeParameter iMC2SubscribeParameter = new MC2SubscribeParameter())
			{
				iMC2SubscribeParameter.TopicName = topicName;
				iMC2SubscribeParameter.FromNow = true;
				iMC2SubscribeParameter.Replace = true;
				iMC2SubscribeParameter.SendInterval = sendInterval;
				if ("EXCH_ACCOUC_STATE_NOTICE" == topicName)
				{
					iMC2SubscribeParameter.SetFilter("positionAccount", COM.Model.GlobalData.UserId);
					iMC2SubscribeParameter.SetReturnField("op_ip");
					iMC2SubscribeParameter.SetReturnField("op_entrust_way");
					iMC2SubscribeParameter.SetReturnField("positionAccount");
				}
				else if ("exchange.uft.entrust.swap.remind" == topicName)
				{
					// With no market 11112 in MarketDic no filter is set, so the subscription is
					// unfiltered.
					if (COM.Model.GlobalData.MarketDic.ContainsKey(11112))
					{
						string text = COM.Model.GlobalData.MarketDic[11112];
						string tradeAccount = "";
						List<COM.Model.TradeAccountModel> marketTradeAccount = COM.Model.GlobalData.GetMarketTradeAccount(text);
						// When the market has no trade account the filter is set to an empty
						// string rather than left off.
						if (marketTradeAccount.Count > 0)
						{
							tradeAccount = marketTradeAccount[0].TradeAccount;
						}
						iMC2SubscribeParameter.SetFilter("market_id", text);
						iMC2SubscribeParameter.SetFilter("trade_account", tradeAccount);
					}
				}
				else if ("exchange.uft.report.ys.advance" == topicName)
				{
					if (COM.Model.GlobalData.MarketDic.ContainsKey(11115))
					{
						string value = COM.Model.GlobalData.MarketDic[11115];
						iMC2SubscribeParameter.SetFilter("market_id", value);
						iMC2SubscribeParameter.SetReturnField("goods_code");
						iMC2SubscribeParameter.SetReturnField("buyer_account_no");
						iMC2SubscribeParameter.SetReturnField("seller_account_no");
					}
				}
				else if ("exchange.uft.market.status" == topicName)
				{
					iMC2SubscribeParameter.SetReturnField("market_id");
					iMC2SubscribeParameter.SetReturnField("trade_mode");
					iMC2SubscribeParameter.SetReturnField("market_status");
				}
				else if (topicName == "exchange.ct.message.notify")
				{
					if (COM.Model.GlobalData.MarketDic.ContainsKey(11112))
					{
						string value2 = COM.Model.GlobalData.MarketDic[11112];
						iMC2SubscribeParameter.SetFilter("market_id", value2);
						iMC2SubscribeParameter.SetFilter("user_id", COM.Model.GlobalData.RootUserId);
					}
				}
				else if (topicName == "notice.update.notify.message")
				{
					iMC2SubscribeParameter.SetReturnField("market_id");
					iMC2SubscribeParameter.SetReturnField("notice_code");
					iMC2SubscribeParameter.SetReturnField("notice_type");
					iMC2SubscribeParameter.SetReturnField("notice_title");
					// Notices are the only topic that also receives messages published before the
					// subscribe.
					iMC2SubscribeParameter.FromNow = false;
				}
				else if (topicName == "webmsg.update.notify.message")
				{
					iMC2SubscribeParameter.SetFilter("user_id", COM.Model.GlobalData.UserId);
				}
				else if (topicName == "exchange.uft.entrust.status")
				{
					iMC2SubscribeParameter.SetFilter("user_id", COM.Model.GlobalData.UserId);
					iMC2SubscribeParameter.SetReturnField("entrust_no");
					iMC2SubscribeParameter.SetReturnField("withdraw_no");
				}
				else if ("exchange.uft.report.lx.match" == topicName)
				{
					if (COM.Model.GlobalData.MarketDic.ContainsKey(11112))
					{
						string tradeAccount2 = "";
						string text2 = COM.Model.GlobalData.MarketDic[11112];
						List<COM.Model.TradeAccountModel> marketTradeAccount2 = COM.Model.GlobalData.GetMarketTradeAccount(text2);
						if (marketTradeAccount2.Count > 0)
						{
							tradeAccount2 = marketTradeAccount2[0].TradeAccount;
						}
						iMC2SubscribeParameter.SetFilter("market_id", text2);
						iMC2SubscribeParameter.SetFilter("trade_account", tradeAccount2);
						iMC2SubscribeParameter.SetReturnField("market_id");
						iMC2SubscribeParameter.SetReturnField("trade_account");
						iMC2SubscribeParameter.SetReturnField("entrust_no");
						iMC2SubscribeParameter.SetReturnField("business_no");
						iMC2SubscribeParameter.SetReturnField("business_time");
						iMC2SubscribeParameter.SetReturnField("business_price");
						iMC2SubscribeParameter.SetReturnField("business_price_t");
						iMC2SubscribeParameter.SetReturnField("business_amount");
						iMC2SubscribeParameter.SetReturnField("entrust_bs");
					}
				}
				else
				{
					iMC2SubscribeParameter.SetReturnField("goods_code");
				}
				try
				{
					// Waits up to 3000 ms. A failure is logged and passed on to the caller.
					subscriber.Subscribe(iMC2SubscribeParameter, 3000u);
				}
				catch (MC2Exception ex)
				{
					HSUCF.WPF.Core.UcfContext.LogError(ex.ToString());
					throw;
				}
			}
		}

		/// <summary>
		/// Cancels and disposes every cached subscriber. A failure on one topic is logged and the
		/// loop goes on. Subscribers whose cancel threw are disposed and dropped too.
		/// </summary>
		public static void CancelAllTopic()
		{
			foreach (KeyValuePair<string, IMC2Subscriber> item in dicMc)
			{
				try
				{
					item.Value.CancelSubscribe(item.Key);
				}
				catch (MC2Exception ex)
				{
					HSUCF.WPF.Core.UcfContext.LogError(ex.ToString());
				}
				finally
				{
					((IDisposable)item.Value).Dispose();
				}
			}
			dicMc.Clear();
		}

		/// <summary>
		/// Removes the topic from the cache before cancelling, so a failed cancel still drops it.
		/// The subscriber is then disposed, as in CancelAllTopic. Unknown topics are ignored.
		/// </summary>
		public static void CancelTopic(string topicName)
		{
			IMC2Subscriber iMC2Subscriber = null;
			if (dicMc.ContainsKey(topicName))
			{
				iMC2Subscriber = dicMc[topicName];
				dicMc.Remove(topicName);
			}
			else
			{
				return;
			}
			try
			{
				iMC2Subscriber.CancelSubscribe(topicName);
			}
			catch (MC2Exception ex)
			{
				HSUCF.WPF.Core.UcfContext.LogError(ex.ToString());
			}
			finally
			{
				((IDisposable)iMC2Subscriber).Dispose();
			}
		}
	}
}
