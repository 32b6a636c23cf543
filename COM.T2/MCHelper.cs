using COM.Model;
using HSUCF.Communication;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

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
			IMC2Subscriber subscriber = null;
			if (!dicMc.ContainsKey(topic))
			{
				try
				{
					subscriber = UcfContext.GetSubscriber(topic, 30000);
					// The handler is attached before subscribing so no push that arrives right
					// after the subscribe is missed.
					subscriber.OnPublished += Recieved.Invoke;
					SubTopic(subscriber, topic);
					dicMc.Add(topic, subscriber);
				}
				catch (MC2Exception ex)
				{
					UcfContext.LogError(ex.ToString());
					if (subscriber != null)
					{
						((IDisposable)subscriber).Dispose();
						subscriber = null;
					}
				}
			}
			else
			{
				subscriber = dicMc[topic];
			}
			return subscriber;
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
			IT2UnPacker unPacker = new T2UnPacker(data);
			if (unPacker.IsEmpty)
			{
				return null;
			}
			DataTable dataTable = unPacker.ToDataTable();
			if (dataTable == null || dataTable.Rows.Count < 1)
			{
				UcfContext.LogInfo("MC Return Error Msg");
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("MC Get Return");
				int count = dataTable.Columns.Count;
				DataRow dataRow = dataTable.Rows[0];
				// Only row zero is logged, its column values joined with no separator.
				for (int i = 0; i < count; i++)
				{
					stringBuilder.Append(dataRow[i].ToString());
				}
				UcfContext.LogInfo(stringBuilder.ToString());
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
			using (IMC2SubscribeParameter parameter = new MC2SubscribeParameter())
			{
				parameter.TopicName = topicName;
				parameter.FromNow = true;
				parameter.Replace = true;
				parameter.SendInterval = sendInterval;
				if ("EXCH_ACCOUC_STATE_NOTICE" == topicName)
				{
					parameter.SetFilter("positionAccount", GlobalData.UserId);
					parameter.SetReturnField("op_ip");
					parameter.SetReturnField("op_entrust_way");
					parameter.SetReturnField("positionAccount");
				}
				else if ("exchange.uft.entrust.swap.remind" == topicName)
				{
					// With no market 11112 in MarketDic no filter is set, so the subscription is
					// unfiltered.
					if (GlobalData.MarketDic.ContainsKey(11112))
					{
						string marketId = GlobalData.MarketDic[11112];
						string tradeAccount = "";
						List<TradeAccountModel> marketTradeAccount = GlobalData.GetMarketTradeAccount(marketId);
						// When the market has no trade account the filter is set to an empty
						// string rather than left off.
						if (marketTradeAccount.Count > 0)
						{
							tradeAccount = marketTradeAccount[0].TradeAccount;
						}
						parameter.SetFilter("market_id", marketId);
						parameter.SetFilter("trade_account", tradeAccount);
					}
				}
				else if ("exchange.uft.report.ys.advance" == topicName)
				{
					if (GlobalData.MarketDic.ContainsKey(11115))
					{
						string marketId = GlobalData.MarketDic[11115];
						parameter.SetFilter("market_id", marketId);
						parameter.SetReturnField("goods_code");
						parameter.SetReturnField("buyer_account_no");
						parameter.SetReturnField("seller_account_no");
					}
				}
				else if ("exchange.uft.market.status" == topicName)
				{
					parameter.SetReturnField("market_id");
					parameter.SetReturnField("trade_mode");
					parameter.SetReturnField("market_status");
				}
				else if (topicName == "exchange.ct.message.notify")
				{
					if (GlobalData.MarketDic.ContainsKey(11112))
					{
						string marketId = GlobalData.MarketDic[11112];
						parameter.SetFilter("market_id", marketId);
						parameter.SetFilter("user_id", GlobalData.RootUserId);
					}
				}
				else if (topicName == "notice.update.notify.message")
				{
					parameter.SetReturnField("market_id");
					parameter.SetReturnField("notice_code");
					parameter.SetReturnField("notice_type");
					parameter.SetReturnField("notice_title");
					// Notices are the only topic that also receives messages published before the
					// subscribe.
					parameter.FromNow = false;
				}
				else if (topicName == "webmsg.update.notify.message")
				{
					parameter.SetFilter("user_id", GlobalData.UserId);
				}
				else if (topicName == "exchange.uft.entrust.status")
				{
					parameter.SetFilter("user_id", GlobalData.UserId);
					parameter.SetReturnField("entrust_no");
					parameter.SetReturnField("withdraw_no");
				}
				else if ("exchange.uft.report.lx.match" == topicName)
				{
					if (GlobalData.MarketDic.ContainsKey(11112))
					{
						string tradeAccount = "";
						string marketId = GlobalData.MarketDic[11112];
						List<TradeAccountModel> marketTradeAccount = GlobalData.GetMarketTradeAccount(marketId);
						if (marketTradeAccount.Count > 0)
						{
							tradeAccount = marketTradeAccount[0].TradeAccount;
						}
						parameter.SetFilter("market_id", marketId);
						parameter.SetFilter("trade_account", tradeAccount);
						parameter.SetReturnField("market_id");
						parameter.SetReturnField("trade_account");
						parameter.SetReturnField("entrust_no");
						parameter.SetReturnField("business_no");
						parameter.SetReturnField("business_time");
						parameter.SetReturnField("business_price");
						parameter.SetReturnField("business_price_t");
						parameter.SetReturnField("business_amount");
						parameter.SetReturnField("entrust_bs");
					}
				}
				else
				{
					parameter.SetReturnField("goods_code");
				}
				try
				{
					// Waits up to 3000 ms. A failure is logged and passed on to the caller.
					subscriber.Subscribe(parameter, 3000u);
				}
				catch (MC2Exception ex)
				{
					UcfContext.LogError(ex.ToString());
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
					UcfContext.LogError(ex.ToString());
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
			IMC2Subscriber subscriber = null;
			if (dicMc.ContainsKey(topicName))
			{
				subscriber = dicMc[topicName];
				dicMc.Remove(topicName);
			}
			else
			{
				return;
			}
			try
			{
				subscriber.CancelSubscribe(topicName);
			}
			catch (MC2Exception ex)
			{
				UcfContext.LogError(ex.ToString());
			}
			finally
			{
				((IDisposable)subscriber).Dispose();
			}
		}
	}
}
