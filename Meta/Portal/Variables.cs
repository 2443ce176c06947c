/*
 * Resolves [@...] variables in text. Replace finds each marker, copies the tag attributes into a
 * collection and calls GetVariableValue. GetVariableValue tries each '|' alternative in turn and
 * returns the first non-empty result, or "" when none gives one.
 */
using System;
using Attributes = Meta.Generating.Tags.Attributes;
using System.Collections.Generic;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using Meta.Portal.Tags;
using ChannelParameter = Meta.Contents.ChannelParameter;

namespace Meta.Portal
{
	/// <summary>
	/// 变量解析类
	/// </summary>
	public class Variables
	{
		/// <summary>
		/// 取变量值
		/// </summary>
		/// <param name="variable">变量名</param>
		/// <param name="param">url参数(可通过ExtPage或Page中的Query获取)</param>
		/// <returns>变量字符串</returns>
		public static string GetVariableValue(string variable, NameValueCollection param)
		{
			string[] arr = variable.Split('|');
			foreach (string var in arr)
			{
				if (var.IndexOf(":") > 0)
				{
					string[] varDefin = var.Split(':');
					// A "channelId:code" alternative reads a channel parameter. It applies when
					// the request's channelid equals that id or ChannelManager.IsChild holds for
					// them. A matching code returns its value, while no match returns "" and stops
					// the remaining alternatives. Example: "5:title" with channelid 5 returns
					// channel 5's "title" parameter.
					if (varDefin.Length == 2)
					{
						int cid = Utils.ToInt(varDefin[0]);
						int acid = Utils.ToInt(param["channelid"]);
						if (cid > -1)
						{
							Channel c = ChannelManager.GetChannel(acid);
							if (acid == cid || (c != null && ChannelManager.IsChild(c, cid)))
							{
								List<ChannelParameter> cps = ChannelManager.GetParams(cid);
								foreach (ChannelParameter cp in cps)
								{
									if (cp.ParamCode.ToLower() == varDefin[1].ToLower())
									{
										return cp.ParamValue;
									}
								}
								return "";
							}
						}
					}
				}

				// Otherwise '&' splits the alternative into parts joined in order. "u:path"
				// replaces the value so far with the theme URL, prefixed by the host when
				// AbsoluteUrl is on. A named parameter adds its value, and "d:text" adds the
				// literal text. Anything else asks the variable provider, and an empty answer ends
				// the parts.
				string[] vars = var.Split('&');
				string vaule = "";
				foreach (string v in vars)
				{
					if (String.IsNullOrEmpty(v))
						break;

					if (v.ToLower() == "u:path")
					{
						vaule = Utils.ResolveUrl(MContext.Current.ApplicationPath, Channels.PageHelper.GetThemePath());
						if (Channels.PageHelper.AbsoluteUrl)
						{
							vaule =MContext.Current.HostPath+ vaule;
						}
					}
					else
					{
						string tempStr = param[v];
						if (!string.IsNullOrEmpty(tempStr))
						{
							vaule += tempStr;
						}
						else
						{
							if (v.Length > 2 && v.Substring(0, 2).ToLower() == "d:")
							{
								vaule += v.Substring(2);
							}
							else
							{
								// The provider receives only this part.
								tempStr = VariableProvider.Instance().GetVariableValue(v, param);
								if (!string.IsNullOrEmpty(tempStr))
								{
									vaule += tempStr;
								}
								else { break; }
							}
						}
					}
				}
				if (!String.IsNullOrEmpty(vaule))
				{
					return vaule;
				}
			}//foreach end
			return "";
		}


		/// <summary>
		/// 取标签(xml,tagname)
		/// </summary>
		/// <param name="text">被解析的文本</param>
		/// <param name="atts">坐标属性集合</param>
		/// <returns>替换过的文本</returns>
		public static string Replace(string text, Attributes atts)
		{
			string patten = @"\[@(?<def>[^\]]+?)\]";

			//取得要替换的TAG
			string newText = text;
			Regex rg = new Regex(patten, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
			Match m = rg.Match(text);
			while (m.Success)
			{
				string tagStr = m.Groups["def"].Value;

				NameValueCollection nvc = new NameValueCollection();
				foreach (string key in atts)
				{
					nvc.Add(key, atts[key]);
				}
				// String.Replace swaps every occurrence of the marker, so later matches of the
				// same marker find nothing left to replace.
				newText = newText.Replace(m.Value,
					GetVariableValue(tagStr, nvc));
				m = m.NextMatch();
			}
			return newText;
		}
	}
}
