/*
 * Collects content from a configured source and stores it as site content, and also handles posted
 * guest-message forms. Collecter compiles the collect item's capture and ad-clearing patterns once
 * in its constructor. Import then reads records from a lazily built data source and hands them out
 * to channels in turn. For each record, CreateContent runs every capture pattern and routes each
 * named group through SetContentValue into a reflected property, a plugin or an extended row. Msg
 * turns a posted form into a Message record, uploading any files, and answers with a script that
 * returns the browser to the referring page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Security;
using Meta;
using Meta.Contents;
using Meta.Data;
using Meta.Diagnostics;
using Meta.Generating;
using Meta.Passport;


namespace Meta.Plugin
{
	/// <summary>
	/// 采集数据功能
	/// </summary>
	public class Collecter :
		ICollecter
	{
		/// <summary>
		/// Backing delegate for Collected; Import raises it once per record read, after currentSrc
		/// has been updated.
		/// </summary>
		private System.EventHandler collectedHandler;

		/// <summary>
		/// 
		/// </summary>
		public event EventHandler Collected
		{
			// Lock-free add: if another thread replaces the delegate between the read and
			// CompareExchange, the exchange returns a different value and the loop retries with
			// that newer delegate.
			add
			{
				System.EventHandler original;
				System.EventHandler collected = this.collectedHandler;
				do
				{
					original = collected;
					System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, value);
					collected = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.collectedHandler, updated, original);
				}
				while ((collected != original));
			}
			// Same compare-and-swap retry as add, using Delegate.Remove so concurrent removals
			// cannot overwrite each other.
			remove
			{
				System.EventHandler original;
				System.EventHandler collected = this.collectedHandler;
				do
				{
					original = collected;
					System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, value);
					collected = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.collectedHandler, updated, original);
				}
				while ((collected != original));
			}
		}

		/// <summary>
		/// Fixed field values taken from the "default" setting; CreateContent applies them before
		/// any captured value, so a capture group of the same name overrides them.
		/// </summary>
		private System.Collections.Specialized.NameValueCollection defaultValues;
		private List<Regex> regs = new List<Regex>();
		/// <summary>
		/// Ad-clearing patterns; ClearAd removes each one's matches from a captured value, in list
		/// order.
		/// </summary>
		private List<Regex> cregs = new List<Regex>();
		private CollectItem collect;
		private System.Type contentType;
		private SiteConfig config = SiteConfig.GetConfig();
		private List<Channel> channels;
		private ExtendRow exrow;
		private TextResources tr;

		/// <summary>
		/// Pattern for the next-page link, which must expose an "href" group; null when "nexturl"
		/// is not set, and that turns off multi-page joining.
		/// </summary>
		private string nextUrl;
		/// <summary>
		/// Name of the field whose value is joined across following pages; compared without regard
		/// to case.
		/// </summary>
		private string nextpro;
		private string pagebreak;
		/// <summary>
		/// Extended-row fields whose text is replaced by a dictionary item id before storing.
		/// </summary>
		private string[] datafields;
		private string[] attfields;

		/// <summary>
		/// 采集数据
		/// </summary>
		/// <param name="ci"></param>
		public Collecter(CollectItem ci)
		{
			this.collect = ci;
			// Patterns are entered one per line; splitting on '\r' leaves a '\n' at the start of
			// later entries, and empty entries are skipped.
			String[] regArray = ci.ContentPatterns.Split('\r');
			String reg;
			foreach (String s in regArray)
			{
				if (String.IsNullOrEmpty(s))
					continue;

				reg = CollectHelper.ToRegular(s);
				this.regs.Add(new Regex(reg, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline));
			}

			if (!String.IsNullOrEmpty(ci.Clear))
			{
				String[] clearArray = ci.Clear.Split('\r');
				String clear;
				foreach (String s in clearArray)
				{
					if (String.IsNullOrEmpty(s))
						continue;

					clear = CollectHelper.ToRegular(s);
					this.cregs.Add(new Regex(clear, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline));
				}
			}

			//实例化内容
			this.contentType = ContentConfig.GetConfig().Get(this.collect.ContentType).Type;

			//载入繁体转换
			if (ci.ReplaceType > 0)
				this.tr = new Meta.Contents.TextResources(Locations.Fomat(SiteConfig.GetConfig().Synonyms), 0);

			//初始化默认值
			this.defaultValues = new System.Collections.Specialized.NameValueCollection();
			// Each line reads "name=value". Only the first '=' separates the two, so "note=a=b"
			// gives the value "a=b". Leftover '\n' characters are stripped from both parts.
			String[] propvalus = (ci["default"] ?? "").Split('\r');
			foreach (string pv in propvalus)
			{
				if (String.IsNullOrEmpty(pv))
					continue;

				string[] kp = pv.Split('=');
				if (kp.Length > 1 && this.defaultValues[kp[0]] == null)
					this.defaultValues.Add(kp[0].Replace("\n", ""), pv.Replace(kp[0] + "=", "").Replace("\n", ""));
			}

			String datafield = this.collect["datafields"];
			String attfield = this.collect["attfields"];
			this.datafields = !String.IsNullOrEmpty(datafield) ? datafield.Split(',') : new string[0];
			this.attfields = !String.IsNullOrEmpty(attfield) ? attfield.Split(',') : new string[0];
			this.nextpro = collect["nextpage"];
			this.pagebreak = collect["pagebreak"];

			// Field used to detect duplicates before saving; "subject" is used when none is
			// configured.
			this.valifield = collect.Settings["valifield"];
			if (String.IsNullOrEmpty(valifield))
				valifield = "subject";

			if (!String.IsNullOrEmpty(collect["nexturl"]))
			{
				this.nextUrl = CollectHelper.ToRegularForHref(collect["nexturl"]);
			}
			// With no channel list, every channel of the content type is used. Otherwise ids that
			// parse to -1 or below, and ids with no channel, are dropped.
			if (String.IsNullOrEmpty(collect.ChannelIds))
				this.channels = Channels.GetChannels(-1, collect.ContentType, true);
			else
			{
				this.channels = new List<Channel>();
				String[] chls = collect.ChannelIds.Split(',');
				Int32 chlid;
				Channel channel;
				foreach (String chlidstr in chls)
				{
					chlid = TypeParse.ToInt(chlidstr);
					if (chlid > -1)
					{
						channel = Channels.GetChannel(chlid);
						if (channel != null)
							this.channels.Add(channel);
					}
				}
			}
		}

		/// <summary>
		/// 当前的原始数据
		/// </summary>
		public String CurrentSrc
		{
			get
			{
				return this.currentSrc;
			}
		}

		/// <summary>
		/// 采集规则名称
		/// </summary>
		public String CollectName
		{
			get
			{
				return this.collect.Name;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private IDataSource DataSource
		{
			// Built on first use and then kept for the object's lifetime, so settings, listing,
			// href pattern and optional charset are applied only once.
			get
			{
				if (this.src == null)
				{
					this.src = CollectHelper.CreateSource(this.collect.Source);
					this.src.Settings = this.collect.Settings;
					this.src.Listing = this.collect.Listing;
					this.src.Pattern = CollectHelper.ToRegularForHref(this.collect.Pattern);
					if (!String.IsNullOrEmpty(collect["charset"]))
					{
						this.src.Charset = collect["charset"];
					}
				}
				return this.src;
			}
		}
		/// <summary>
		/// 测试采集数据
		/// </summary>
		/// <returns></returns>
		public string Test()
		{
			// Returns a readable report instead of saving anything: source diagnostics, the first
			// record's address, default values, then each capture group with ad clearing and word
			// conversion applied.
			try
			{
				StringBuilder sb = new StringBuilder();
				DateTime dt = DateTime.Now;
				String data = "";
				sb.Append(this.DataSource.Test());
				sb.Append("=======================================================\r\n\r\n");
				if (this.DataSource.Read(ref data))
				{
					sb.Append("测试地址：" + this.DataSource.Current + "\r\n");
					sb.Append("=======================================================\r\n\r\n");
					//
					try
					{
						foreach (string field in this.defaultValues.Keys)
						{
							sb.Append(field + "：" + this.defaultValues[field] + "\r\n");
						}
						sb.Append("------------------------------------------------\r\n");
						foreach (Regex reg in this.regs)
						{
							string source = data;
							Match m = reg.Match(source);
							if (m.Success)
							{
								foreach (string name in reg.GetGroupNames())
								{
									if (name != "0")
									{
										string gval = ClearAd(m.Groups[name].Value);
										if (this.collect.ReplaceType > 0)
										{
											gval = this.tr.Replace(gval, (this.collect.ReplaceType == 2));
										}
										sb.Append(name + "\r\n");
										sb.Append(gval + "\r\n");
										// Only for the next-page field: reports the first
										// next-link found on the test page, without following it.
										if (!string.IsNullOrEmpty(nextpro) && nextpro.ToLower() == name.ToLower() && !string.IsNullOrEmpty(this.nextUrl))
										{
											Match m2 = Regex.Match(data, nextUrl, RegexOptions.IgnoreCase | RegexOptions.Multiline);
											if (m2.Success)
											{
												sb.Append("----------------------------------------------------\r\n");
												sb.Append(name + "包含下一页URL：" + m2.Groups["href"].Value + "\r\n");
											}
										}
										sb.Append("----------------------------------------------------\r\n");
									}
								}
							}
							else
							{
								// On a failed match, each group is listed as not found; groups "0"
								// and "1" are left out.
								foreach (string name in reg.GetGroupNames())
								{
									if (name != "0" && name != "1")
									{
										sb.Append(name + "\r\n");
										sb.Append("--未找到--\r\n");
									}
								}
							}
						}
						sb.Append("=======================================================\r\n\r\n");
						sb.Append("采集测试成功,耗时" + (DateTime.Now - dt).Milliseconds + "毫秒!");
					}
					catch (Exception ex)
					{
						sb.Append("采集发生错误：\r\n" + ex.ToString());
					}
				}
				else
				{
					sb.Append("地址：" + this.DataSource.Current + "\r\n");
					sb.Append("未采集到内容！\r\n");
				}
				return sb.ToString();
			}
			catch (Exception ex)
			{
				return "错误：" + ex.ToString();
			}
		}
		/// <summary>
		/// 导入数据
		/// </summary>
		public void Import()
		{
			// Starts at -1 so the first record goes to channels[0], the next to channels[1], and
			// so on, wrapping back to 0.
			Int32 idx = -1;
			Channel channel = null;
			String data = "";

			try
			{
				while (this.DataSource.Read(ref data))
				{
					// Set before the event fires so handlers and AppendMorePage see the address of
					// the record being handled.
					this.currentSrc = this.DataSource.Current;
					if (this.collectedHandler != null)
						this.collectedHandler(this, new System.EventArgs());

					idx++;
					try
					{
						// Errors here are logged per record and reading continues; an empty
						// channel list makes every record fail at the next line.
						if (idx == channels.Count)
							idx = 0;

						channel = channels[idx];

						int lastid = channel.ChannelId;
						// Channels marked OnlyIndex take no content and are passed over. Example:
						// with [A(OnlyIndex), B], a record aimed at A goes to B. If the search
						// comes back to the starting channel, Import returns at once and skips
						// page generation.
						while (channel.OnlyIndex)
						{
							idx++;
							if (idx == channels.Count)
								idx = 0;
							channel = channels[idx];

							if (channel.ChannelId == lastid)
								return;
						}

						CreateContent(data, channel);

					}
					catch (Exception ee)
					{
						Log.WriteError(DateTime.Now.ToString() + "采集发生错误：\r" + ee.ToString());
					}
				}
			}
			catch (Exception ee)
			{
				DateTime now = DateTime.Now;
				Log.WriteError(now.ToString() + "采集发生错误[终止]：\r" + ee.ToString());
			}


			// Static pages are built only when the site is not serving dynamic pages.
			if (this.config.AspxPage)
				return;

			//静态页面
			foreach (Channel c in channels)
			{
				try
				{
					// Each target channel's page is rebuilt, then every ancestor's via ParentId,
					// until a parent of -1 or a missing channel; the home page follows once at the
					// end.
					GeneratHtml.GeneratChannelPage(c);

					Channel tmpch = c;
					while (tmpch != null && tmpch.ParentId > -1)
					{
						tmpch = Channels.GetChannel(tmpch.ParentId);
						if (tmpch != null)
							GeneratHtml.GeneratChannelPage(tmpch);
					}
				}
				catch (Exception ee)
				{
					Log.WriteError(DateTime.Now.ToString() + "采集发生错误：\r" + ee.ToString());
				}
			}
			GeneratHtml.GeneratIndexPage();
		}
		/// <summary>
		/// 创建内容
		/// </summary>
		/// <param name="data"></param>
		/// <param name="channel"></param>
		private void CreateContent(String data, Channel channel)
		{
			//实例化内容
			Content ct = (Content)this.contentType.Assembly.CreateInstance(this.contentType.FullName);
			ct.ContentId = Guid.NewGuid();
			// A channel of a different content type gets its id shifted by ContentChannelFactor.
			if (channel.ContentType == this.collect.ContentType)
				ct.ChannelId = channel.ChannelId;
			else
				ct.ChannelId = channel.ChannelId + Channels.ContentChannelFactor;

			ct.AutoDescription = true;
			ct.Dateline = DateTime.Now;
			ct.State = ApproveState.Including;
			// An extended row is prepared only when both the content type and the channel allow
			// it; captured fields with no matching property go into this row.
			if (ct.AllowExtend && channel.Extended)
			{
				this.exrow = new ExtendRow();
				exrow.OwnerType = channel.ChannelId;
				exrow.DataType = channel.ExtendId;
			}

			foreach (string field in this.defaultValues.Keys)
			{
				this.SetContentValue(ct, field, this.defaultValues[field], null, null);
			}

			string contentCode = ContentConfig.GetConfig().Get(this.collect.ContentType).Code;

			foreach (Regex reg in this.regs)
			{
				string source = data;
				Match m = reg.Match(source);
				if (m.Success)
				{
					foreach (string name in reg.GetGroupNames())
					{
						if (name != "0")
						{
							string gval = ClearAd(m.Groups[name].Value);

							// Duplicate check on subject: the record is dropped when content with
							// the same subject already exists in the target channel.
							if (name.ToLower() == "subject" && this.valifield == "subject")
							{
								List<Content> ctnts = Meta.Contents.Accessor.GetContents(contentCode, gval);
								foreach (var ctso in ctnts)
									if (ctso.ChannelId == ct.ChannelId)
										return;
							}

							else if (name.ToLower() == valifield)
							{
								try
								{
									ObjectSet os = Accessor.GetContents(contentCode, -1, null, null, DateTime.MinValue, DateTime.MinValue, "cast(" + valifield + " as varchar)='" + (gval ?? "").Replace("'", "''") + "'", 1, 1, new SortOrder());
									if (os.HasData)
										return;
								}
								catch (Exception ex)
								{
									Log.WriteErrorX(ex.ToString());
								}
							}

							if (this.collect.ReplaceType > 0)
							{
								gval = this.tr.Replace(gval, (this.collect.ReplaceType == 2));
							}
							// Remote images are downloaded unless the "downimg" setting is exactly
							// "false".
							if (this.collect.Settings["downimg"] != "false")
							{
								gval = this.LocalImages(gval);
							}

							this.SetContentValue(ct, name, gval, source, reg);
						}
					}
				}
				else
				{
					// When a pattern does not match, each of its groups is still set, to an empty
					// string, so the plugin and next-page handling still run for them.
					foreach (string name in reg.GetGroupNames())
					{
						if (name != "0")
						{
							this.SetContentValue(ct, name, "", data, reg);
						}
					}
				}
			}
			// A record with no subject after all patterns have run is not saved.
			if (String.IsNullOrEmpty(ct.Subject))
				return;

			//一定要传值给ApproveBy否则后台提交不按审核算
			if (ct.UserId < 1)
			{
				// Content without a user is saved as user 1 and given an approver, so back-office
				// saving treats it as approved.
				ct.UserId = 1;
				ct.UserName = "Anonymous";
				ct.ApprovedBy = "admin";
			}

			//提取关键字
			if (String.IsNullOrEmpty(ct.Tags))
			{
				double seglen;
				// Tags are derived from the subject: segments of two or more characters, each kept
				// once, joined with commas.
				string[] seglist = Meta.Contents.WordSeger.SegText(ct.Subject, out seglen);
				System.Collections.Generic.List<string> list = new List<string>();
				foreach (string seg in seglist)
				{
					if (seg.Length > 1 && !StringHelper.InArray(seg, list.ToArray(), true))
					{
						list.Add(seg);
					}
				}
				ct.Tags = string.Join(",", list.ToArray());
			}

			// The extended row needs the new content id, so it can be inserted only after the
			// content. It is then cleared so the next record starts fresh.
			int cid = Accessor.Access(ct, ActionType.Insert);
			if (this.exrow != null)
			{
				this.exrow.OwnerId = cid;
				this.exrow.DataType = channel.ExtendId;
				this.exrow.OwnerType = channel.ChannelId;
				DataExtend.ExtendRowAction(this.exrow, ActionType.Insert);
				this.exrow = null;
			}

			if (!this.config.AspxPage)
			{
				GeneratHtml.GeneratContent(Accessor.GetContent(contentCode, ct.ContentId), channel);
				SearchIndexs.IndexContent(ct);
			}
		}

		/// <summary>
		/// A value passes through stages in order: next-page joining, the content's own
		/// ICollectContent hook (which can consume it), an optional plugin that may rewrite it,
		/// then a writable property matched by lower-cased name, and otherwise the extended row.
		/// </summary>
		private void SetContentValue(Content ct, String field, String value, String source, Regex reg)
		{
			ICollectContent cCtnt = ct as ICollectContent;

			if (!string.IsNullOrEmpty(nextpro) && nextpro.ToLower() == field.ToLower() && !string.IsNullOrEmpty(this.nextUrl))
			{
				value = AppendMorePage(value, source, reg);
			}
			if (cCtnt != null && cCtnt.SetOriginalValue(field, ref value))
				return;

			//采集插件扩展字段
			if (!String.IsNullOrEmpty(collect.Settings["plugin"]))
			{
				String plugin = collect.Settings["plugin"];
				
				String fields = collect.Settings[plugin];
				// The plugin runs only for fields listed in the setting named after the plugin. It
				// can change the value, and the value then goes on to normal property handling.
				if (!String.IsNullOrEmpty(fields) && StringHelper.InArray(field, fields.Split(','), true))
				{
					ICollectPlugin cplugin = Assemblies.GetAssemblie(plugin) as ICollectPlugin;
					if (cplugin != null)
						cplugin.SetField(ref value, field, this.CurrentSrc, ct, this.exrow);
				}
			}

			Hashtable htProps = this.GetPropertyInfo();

			PropertyInfo pi = htProps[field.ToLower()] as PropertyInfo;
			if (pi != null)
			{
				object v = value;
				// Text is converted to the property's type. Example: for a DateTime property,
				// "Dateline" is found under the key "dateline" and its text goes through
				// TypeParse.ToDateTime. A malformed Guid or unconvertible text throws here.
				if (pi.PropertyType == typeof(DateTime))
				{
					v = TypeParse.ToDateTime(value);
				}
				else if (pi.PropertyType == typeof(Int32))
				{
					v = TypeParse.ToInt(value);
				}
				else if (pi.PropertyType == typeof(Guid))
				{
					v = new Guid(value);
				}
				else if (pi.PropertyType == typeof(Double))
				{
					v = TypeParse.ToDouble(value, 0);
				}
				else if (pi.PropertyType == typeof(Decimal))
				{
					v = TypeParse.ToDecimal(value, 0);
				}
				else if (pi.PropertyType == typeof(Single))
				{
					v = TypeParse.ToFloat(value, 0);
				}
				else
				{
					//Int16/Byte
					v = System.Convert.ChangeType(value, pi.PropertyType);
				}

				pi.SetValue(ct, v, null);
				return;
			}

			if (this.exrow != null)
				this.SetExrowValue(field, value);
		}

		private void SetExrowValue(String field, String value)
		{
			if (this.exrow == null)
				return;

			if (StringHelper.InArray(field, this.datafields, true))
			{
				//开始处理数据关联
				Meta.Data.EnumItem[] ddis = Meta.Data.Dictionarys.GetDDItem(value);
				// The first dictionary item found for the text supplies the id; if none is found,
				// "-1" is stored.
				if (ddis.Length > 0)
					value = ddis[0].Id.ToString();
				else
					value = "-1";
			}
			this.exrow[field] = value;
		}
		/// <summary>
		/// 添加分页
		/// </summary>
		/// <param name="provalue"></param>
		/// <param name="source"></param>
		/// <param name="reg"></param>
		/// <returns></returns>
		private string AppendMorePage(object provalue, string source, Regex reg)
		{
			string pval = provalue.ToString();
			Match m2 = Regex.Match(source, nextUrl, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			// Seeded with the current page so a next link pointing back to it stops the loop. Each
			// followed link is recorded, so the loop also ends on a repeat or an empty href.
			HashSet<string> read = new HashSet<string> { this.currentSrc };

			while (m2.Success)
			{
				if (string.IsNullOrEmpty(m2.Groups["href"].Value) || !read.Add(m2.Groups["href"].Value))
					break;

				string data = DataSource.ReadData(m2.Groups["href"].Value);
				// Each following page is matched with the same pattern; its group named by nextpro
				// is cleaned, images are made local, words are converted, and the result is
				// appended after the page-break marker.
				Match m1 = reg.Match(data);
				if (m1.Success)
				{
					if (this.pagebreak != null)
						pval += this.pagebreak;

					string gval = m1.Groups[nextpro].Value;
					gval = ClearAd(gval);
					gval = LocalImages(gval);
					if (this.collect.ReplaceType > 0)
					{
						gval = this.tr.Replace(gval, (this.collect.ReplaceType == 2));
					}

					pval += gval;
				}
				// The next link is looked for on the page just read, even when the capture pattern
				// did not match there.
				m2 = Regex.Match(data, nextUrl, RegexOptions.IgnoreCase | RegexOptions.Multiline);

			}

			return pval;
		}

		/// <summary>
		/// 清除广告
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private String ClearAd(string s)
		{
			String v = s;
			foreach (Regex creg in this.cregs)
			{
				v = creg.Replace(v, "");
			}
			return v;
		}
		/// <summary>
		/// 字符集转换
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		private String EncodingConvert(String data)
		{
			// Returns the text unchanged when no charset is configured or it equals the site
			// charset. Otherwise the text is encoded with the source charset, the bytes are
			// converted to the site charset, and they are decoded again.
			string charset = "";
			if (string.IsNullOrEmpty(charset = collect["charset"]))
				return data;
			if (charset.ToLower() == SiteConfig.GetConfig().Charset.ToLower())
				return data;

			System.Text.Encoding src = System.Text.Encoding.GetEncoding(charset);
			System.Text.Encoding desc = System.Text.Encoding.GetEncoding(SiteConfig.GetConfig().Charset);
			byte[] bytSource = src.GetBytes(data);
			byte[] bytDesc = System.Text.Encoding.Convert(src, desc, bytSource);
			char[] ret = new char[desc.GetCharCount(bytDesc, 0, bytDesc.Length)];
			desc.GetChars(bytDesc, 0, bytDesc.Length, ret, 0);
			return new string(ret);
		}
		/// <summary>
		/// 图片地址
		/// </summary>
		private static string imgRegexp = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<picture>[^\\[^>]*?\\.(?:gif|jpg|jpeg|jpe|png|bmp))\\2(?<Attributes2>[\\s\\S]*?)>";

		private string LocalImages(string s)
		{
			string v = s;
			try
			{
				// An exception from any download aborts the whole Replace, so every image in this
				// value keeps its remote address.
				v = System.Text.RegularExpressions.Regex.Replace(s, imgRegexp, new MatchEvaluator(SaveImg), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
			}
			catch { }
			return v;
		}

		private string SaveImg(Match match)
		{
			string url = match.Groups["picture"].Value;

			// The downloaded image is optionally cropped, watermarked, saved under the upload
			// folder, and its address in the tag is replaced with the local one.
			HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
			httpRequest.Method = "GET";

			HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
			Stream stream = httpResponse.GetResponseStream();

			System.Drawing.Image img;
			try
			{
				img = System.Drawing.Image.FromStream(stream);
			}
			catch
			{
				httpResponse.Close();
				stream.Close();
				throw;
			}
			//相对坐标
			if (!string.IsNullOrEmpty(this.collect["pic"]))
			{
				// The "pic" setting is read as y,x,w,h; a single number applies to all four.
				// Example: pic "10" on a 200x100 image gives a 180x80 canvas drawn from the source
				// at (10,10).
				string[] xywh = this.collect["pic"].Split(',');
				int y = 0, x = 0, w = 0, h = 0;
				if (xywh.Length == 1)
				{
					y = TypeParse.ToInt(xywh[0], 0);
					x = y;
					w = y;
					h = y;
				}
				else
				{
					y = TypeParse.ToInt(xywh[0], 0);
					if (xywh.Length > 1) x = TypeParse.ToInt(xywh[1], 0);
					if (xywh.Length > 2) w = TypeParse.ToInt(xywh[2], 0);
					if (xywh.Length > 3) h = TypeParse.ToInt(xywh[3], 0);
				}

				System.Drawing.Image bkimg = new System.Drawing.Bitmap(img.Width - h - x, img.Height - y - w);
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bkimg);
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High; //设置高质量插值法
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality; //设置高质量,低速度呈现平滑程度
				g.Clear(System.Drawing.Color.White); //清空画布并以白色背景色填充
				g.DrawImage(img, new System.Drawing.Rectangle(0, 0, bkimg.Width, bkimg.Height), new System.Drawing.Rectangle(h, y, bkimg.Width, bkimg.Height), System.Drawing.GraphicsUnit.Pixel);
				img = bkimg;
			}

			Watermarks.DoWatermark(img);

			string urlpath = SiteConfig.GetConfig().UploadfilesPath;
			if (!urlpath.EndsWith("/"))
				urlpath += "/";
			// Files go into a per-month folder named yyyyMM, which is created if missing. The file
			// name is the current file time plus the original extension.
			urlpath += DateTime.Now.ToString("yyyyMM");
			string dirpath = MContext.MapPath(urlpath);
			if (!Directory.Exists(dirpath))
				Directory.CreateDirectory(dirpath);
			string fileName = DateTime.Now.ToFileTime().ToString() + Path.GetExtension(url);

			img.Save(Path.Combine(dirpath, fileName));
			img.Dispose();
			httpResponse.Close();
			stream.Close();
			return match.Value.Replace(url, Urls.ResolveUrl(urlpath + "/" + fileName));
		}
		/// <summary>
		/// 获取属性
		/// </summary>
		/// <returns></returns>
		private Hashtable GetPropertyInfo()
		{
			// Built once per Collecter and keyed by lower-cased name, which makes field lookup
			// case-insensitive; read-only properties are left out.
			if (this.propertys == null)
			{
				this.propertys = new Hashtable();
				PropertyInfo[] pis = this.contentType.GetProperties();
				foreach (PropertyInfo pi in pis)
				{
					if (pi.CanWrite)
						this.propertys.Add(pi.Name.ToLower(), pi);
				}
			}
			return this.propertys;
		}
		/// <summary>
		/// 属性
		/// </summary>
		private Hashtable propertys;
		/// <summary>
		/// 当前的原始数据
		/// </summary>
		private string currentSrc;
		/// <summary>
		/// 当前数据源
		/// </summary>
		private IDataSource src;
		/// <summary>
		/// 验证字段
		/// </summary>
		private string valifield;
	}


	/// <summary>
	/// 全局留言插件
	/// </summary>
	public class Msg :
		global::Meta.Generating.Tags.FormTag
	{
		/// <summary>
		/// 咨询留言
		/// </summary>
		public Msg()
			: base("")
		{
		}
		/// <summary>
		/// 咨询留言
		/// </summary>
		/// <param name="expression"></param>
		public Msg(string expression)
			: base(expression)
		{
		}
		/// <summary>
		/// 咨询留言
		/// </summary>
		/// <param name="att"></param>
		/// <param name="par"></param>
		public Msg(string att, string par)
			: base(att, par)
		{
		}

		/// <summary>
		/// 提交地址
		/// </summary>
		/// <returns></returns>
		protected override String GetPostPage()
		{
			// Adds the form's "gid" attribute so the post handler knows the message group.
			return base.GetPostPage() + "?gid=" + this.Attributes.GetInt("gid");
		}
		/// <summary>
		/// 提交表单处理
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public override string GetCallbackResult(HttpRequest request)
		{
			Message msg = new Message();
			EnumType et = Dictionarys.GetDDType("msggroup");

			// Permission is checked against the message group dictionary type id plus 20000 and
			// the posted gid. When it is refused, the browser goes back to the referrer and an
			// alert is shown.
			if (!Permissions.Validate(et.ID + 20000, TypeParse.ToInt(request["gid"]))) {
				return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('你所在的用户组没有权限发留言!');</script>";
			}

			try {
				msg.Name = request["name"];
				msg.Subject = request["subject"];
				msg.Email = request["email"];
				msg.Contact = request["contact"];
				msg.Content = request["content"];
				msg.CreateDate = DateTime.Now;
				msg.IPAddress = MContext.GetUserIP();
				msg.GroupId = TypeParse.ToInt(request["gid"]);
				//自定义字段
				string[] keys1 = new string[] { "name", "subject", "email", "contact", "content" };
				System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
				foreach (string key in request.Form.Keys) {
					if (!StringHelper.InArray(key, keys1, true)) {
						// A "data_" field holds comma-separated dictionary item ids. It is stored
						// without the prefix, as the items' codes each followed by a space. A
						// failed lookup drops the field.
						if (key.Length > 5 && key.StartsWith("data_")) {
							try {
								string v = request.Form[key];
								string v2 = "";
								if (!string.IsNullOrEmpty(v)) {
									string[] vs = v.Split(',');
									foreach (string vv in vs) {
										if (!string.IsNullOrEmpty(vv)) {
											EnumItem item = Dictionarys.GetDDItem(TypeParse.ToInt(vv));
											v2 += item.Code + " ";
										}
									}
								}
								nvc.Add(key.Substring(5), v2);
								continue;
							} catch { continue; }
						}
						// Any other extra field is stored as posted; the five standard fields are
						// already on the Message.
						nvc.Add(key, request.Form[key]);
					}
				}
				//文件上传
				foreach (string fo in request.Files.Keys) {
					HttpPostedFile hpf = request.Files[fo];
					string url = this.Upload(hpf);
					url = "<a href='" + url + "' target='_blank'>" + url + "</a>";
					// Each uploaded file is saved and recorded as a link under its form key.
					nvc.Add(fo, url);
				}

				msg.Fields = SerializationHelper.FormatTextProperty(nvc);
				MessageAccess.Access(msg, ActionType.Insert);
			} catch (Exception ex) {
				// Errors are reported with the same redirect-and-alert script, carrying the
				// exception message.
				string result = "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "!');</script>";
				return result;
			}

			return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功，感谢你的参与！');</script>";
		}
		/// <summary>
		/// 文件上传
		/// </summary>
		/// <param name="postedFile"></param>
		/// <returns></returns>
		private string Upload(HttpPostedFile postedFile)
		{
			string path = SiteConfig.GetConfig().UploadfilesPath.TrimEnd('/') + "/";
			string yearmonth, urlfile;
			string saveFilepath;
			DateTime dt = DateTime.Now;
			yearmonth = dt.ToString("yyyyMM");
			// The relative file path is the yyyyMM folder plus the current file time and the
			// uploaded file's extension; the folder is created if missing.
			urlfile = yearmonth + @"/" + System.DateTime.Now.ToFileTime().ToString() + System.IO.Path.GetExtension(postedFile.FileName);
			if (!System.IO.Directory.Exists(MContext.MapPath(path + yearmonth)))
				System.IO.Directory.CreateDirectory(MContext.MapPath(path + yearmonth));
			saveFilepath = MContext.MapPath(path + urlfile);
			postedFile.SaveAs(saveFilepath);

			return Urls.ResolveUrl(path + urlfile);
		}
	}
}
