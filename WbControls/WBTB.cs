/*
 * Renders a rich-text HTML editor as literal markup: a hidden input that carries the control's
 * text, a table of toolbars, and an editable iframe driven by client script under wbTextBox/.
 * Browsers that fail IsMshtmlEditorCapable get a plain notice instead. OnInit must run first,
 * because it loads alLang from wbTextBox/lang.xml and may set Charset. CreateChildControls then
 * picks between HtmlContent plus AddClientScript and WriteDownlevelHtml. On postback, client
 * script has copied the editor content into the hidden field, and LoadPostData moves the posted
 * value into ViewState, the only store behind Text.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Collections;
namespace WbControls
{
	/// <summary>
	/// Validators read Text, which is the ViewState value. The hidden input is named with UniqueID,
	/// so the page finds a form key matching this control and calls LoadPostData through
	/// IPostBackDataHandler.
	/// </summary>
	[ValidationProperty("Text")]
	public class WBTB : System.Web.UI.Control, INamingContainer, IPostBackEventHandler, IPostBackDataHandler
	{
		/// <summary>
		/// When true, AddClientScript emits an extra script that sets WBTB_filterScript=true on the
		/// client. Otherwise nothing is written.
		/// </summary>
		private bool _filterScript = false;
		/// <summary>
		/// When true, HtmlContent adds four more buttons to the third toolbar row, captioned by
		/// alLang[42] to alLang[45].
		/// </summary>
		private bool _newsButton = false;
		/// <summary>
		/// On by default. It adds the three media buttons captioned by alLang[25] to alLang[27].
		/// </summary>
		private bool _mediaButton = true;
		/// <summary>
		/// An empty string means no upload button. Any other value is written as the raw onclick
		/// text of that button.
		/// </summary>
		private string _uploadScript = "";
		/// <summary>
		/// Passed to WBTB_InitDocument on the client and checked by HtmlContent to choose the font
		/// list. OnInit overwrites it when lang.xml declares an encoding.
		/// </summary>
		private string _charset = "UTF-8";
		/// <summary>
		/// Holds the text nodes of lang.xml in document order, and each toolbar caption is looked
		/// up by fixed position. Indexes 0 to 41 are always read and 42 to 45 when NewsButton is
		/// set, so the file needs at least 42 text nodes, or 46. Otherwise the indexer throws
		/// ArgumentOutOfRangeException while rendering.
		/// </summary>
		private ArrayList alLang;
		
		// 以下为重要函数
		public virtual void RaisePostBackEvent(string eventArgument)
		{
		}
		/// <summary>
		/// The page calls this after LoadPostData returns true. It is empty, so a changed text
		/// raises no server event.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
		}
		/// <summary>
		/// The page passes the whole form collection here. The editor content is read from the
		/// entry named after UniqueID, which is the hidden input that HtmlContent or
		/// WriteDownlevelHtml wrote.
		/// </summary>
		public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection values)
		{
			// If the form has no such field, postedText is null.
			string postedText = values[this.UniqueID];
			// Equals(null) is false, so a missing field also counts as a change. Text becomes
			// null, and ViewStateText then reads back "". For example, stored "<p>a</p>" and
			// posted "<p>b</p>" gives Text "<p>b</p>" and a return of true.
			if (!ViewStateText.Equals(postedText))
			{
				Text = postedText;
				// Returning true asks the page to call RaisePostDataChangedEvent later.
				return true;
			}
			// Identical text leaves ViewState untouched and reports no change.
			return false;
		}
		/// <summary>
		/// Maps a missing ViewState entry to "", so callers never see null. LoadPostData, Text and
		/// both render methods depend on this.
		/// </summary>
		private string ViewStateText
		{
			get
			{
				object text = ViewState["Text"];
				return ((text == null) ? "" : ((string)text));
			}
		}
		/// <summary>
		/// Nothing is cached in a field. Every read goes through ViewStateText, so a value set
		/// before rendering appears in the hidden input.
		/// </summary>
		public string Text
		{
			get
			{
				return ViewStateText;
			}
			set
			{
				// Null is stored as given. The getter turns it into "".
				ViewState["Text"] = value;
			}
		}
		
		// 重要函数结束
		// 控件相关公共属性
		public bool FilterScript
		{
			set
			{
				_filterScript = value;
			}
			get
			{
				return _filterScript;
			}
		}
		public bool NewsButton
		{
			set
			{
				_newsButton = value;
			}
			get
			{
				return _newsButton;
			}
		}
		public bool MediaButton
		{
			set
			{
				_mediaButton = value;
			}
			get
			{
				return _mediaButton;
			}
		}
		/// <summary>
		/// The value is copied unencoded into a double-quoted onclick attribute. A script that
		/// contains a double quote ends that attribute early.
		/// </summary>
		public string UploadScript
		{
			set
			{
				_uploadScript = value;
			}
			get
			{
				return _uploadScript;
			}
		}
		/// <summary>
		/// A constant that matches the ID HtmlContent gives the iframe. Every instance reports the
		/// same ID.
		/// </summary>
		public string IframeID
		{
			get
			{
				return ("WBTB_Composition");
			}
		}
		/// <summary>
		/// A value assigned in code before OnInit is kept only if lang.xml declares no encoding.
		/// Otherwise the declared encoding, uppercased, replaces it.
		/// </summary>
		public string Charset
		{
			get
			{
				return _charset;
			}
			set
			{
				_charset = value;
			}
		}
		// 控件相关公共属性结束
		
		protected override void OnInit(EventArgs e)
		{
			// The base class runs first. After that, Page is used to map the language file path
			// relative to the current request.
			base.OnInit(e);
			// 读取语言包
			XmlTextReader xmlreader = new XmlTextReader(Page.Server.MapPath("wbTextBox/lang.xml"));
			// With a null resolver, the reader does not fetch external resources such as DTDs
			// referenced by the file.
			xmlreader.XmlResolver = null;
			// The list is rebuilt on every request, so captions are never carried over between
			// requests.
			alLang = new ArrayList();
			// Only Text nodes are collected, in document order. Element names, attributes and
			// other node kinds are skipped, so the order of text in lang.xml alone fixes which
			// caption each index gets.
			while (xmlreader.Read())
				switch (xmlreader.NodeType)
				{
					case XmlNodeType.Text:
						alLang.Add(xmlreader.Value);
						break;
					case XmlNodeType.XmlDeclaration:
					{
						// Declaration attributes are reached through MoveToAttribute. For example,
						// encoding="gb2312" sets Charset to "GB2312", which later adds the Chinese
						// font entries.
						if (xmlreader.MoveToAttribute("encoding"))
							Charset = xmlreader.Value.ToUpper();
						// This returns the reader from the attribute to the declaration node so
						// that the next Read continues with the document.
						xmlreader.MoveToElement();
						break;
					}
				}
			// The reader is closed here, after the loop finishes normally.
			xmlreader.Close();
		}
		
		/// <summary>
		/// The markup is built once into LiteralControls, so the hidden input holds whatever Text
		/// is at the moment this runs.
		/// </summary>
		protected override void CreateChildControls()
		{
			if (IsMshtmlEditorCapable)
			{
				// The editor markup is added before the script literals, so the elements and the
				// hidden field already exist when the inline WBTB_InitDocument call runs.
				Controls.Add(new LiteralControl(HtmlContent(this.UniqueID)));
				AddClientScript(this.UniqueID);
			}
			else
			{
				// This branch still writes the hidden input with the current text, so posts from
				// these browsers keep the value.
				Controls.Add(new LiteralControl(WriteDownlevelHtml(this.UniqueID)));
			}
		}
		
		/// <summary>
		/// True only for a browser string that contains "IE" in uppercase, with major version 5 or
		/// above, on one of the five listed Windows platforms.
		/// </summary>
		public bool IsMshtmlEditorCapable
		{
			get
			{
				try
				{
					HttpBrowserCapabilities cap = Page.Request.Browser;
					// For example, Browser "IE", MajorVersion 6 and Platform "WinXP" give true.
					// The same browser on any platform outside the list gives false.
					return (
						cap.Browser.ToUpper().IndexOf("IE") > -1
						&& cap.MajorVersion >= 5
						&& (cap.Platform == "Win95" || cap.Platform == "Win98" || cap.Platform == "WinNT" || cap.Platform == "WinXP" || cap.Platform == "Win2000")); 
				}
				catch
				{
					// Any exception while reading the capabilities falls back to the non-editor
					// markup.
					return false;
				}
			}
		}
		
		protected void AddClientScript(string hiddenid)
		{
			StringBuilder script = new StringBuilder();
			// The script tag for edit.js is built here and registered below as a client script
			// block. Page writes such blocks near the start of the form, so WBTB_ functions are
			// defined before the inline calls that follow the editor markup.
			script.Append("<script src=\"wbTextBox/edit.js\" type=\"text/javascript\"></script>");
			
			// Runs in the page where it is placed and passes the hidden field id and Charset to
			// the client editor.
			Controls.Add(new LiteralControl("<script language=\"javascript\">WBTB_InitDocument('"+hiddenid+"','"+Charset+"');</script>"));
			// The flag is read when child controls are created, so changing FilterScript
			// afterwards has no effect on this request.
			if (_filterScript)
				Controls.Add(new LiteralControl("<script language=\"javascript\">WBTB_filterScript=true;</script>"));
			// The stylesheet link goes through the script block registry under a fixed key. With
			// several instances on one page, it is emitted only once.
			Page.RegisterClientScriptBlock("wbtb_css","<link rel=\"STYLESHEET\" type=\"text/css\" href=\"wbTextBox/edit.css\">");
			Page.RegisterClientScriptBlock("wbtb_script", script.ToString());
			// Before the form submits, the editor content is copied into the hidden field named
			// hiddenid. The key is fixed, so the page keeps only the statement from the first
			// registration.
			Page.RegisterOnSubmitStatement("wbtb_onsubmit","WBTB_CopyData('" + hiddenid + "');");
		}
		
		/// <summary>
		/// Builds the full editor markup. It consists of the hidden input, then an outer table with
		/// three rows: the toolbars (three inner tables), the editing iframe, and the mode tabs
		/// with resize links. The caption of each button is taken from alLang by position.
		/// </summary>
		protected string HtmlContent(string hiddenid)
		{
			StringBuilder c = new StringBuilder();
			c.Append("<!--\r\n=================\r\n");
			c.Append("  WBTextBox by kestrel\r\n");
			c.Append("=================\r\n-->\r\n");
			// 隐藏的Text输入
			c.Append("<input type=\"hidden\" name=\"");
			c.Append(hiddenid);
			c.Append("\" id=\"");
			c.Append(hiddenid);
			c.Append("\" value=\"");
			// The text is HTML-encoded so quotes and angle brackets in the edited HTML stay inside
			// the value attribute. The browser decodes it back, and the same text is posted.
			c.Append(HttpUtility.HtmlEncode(ViewStateText));
			c.Append("\">");
			// 隐藏的Text输入 END
			c.Append("<table ID='WBTB_Container' class=\"WBTB_Body\" width=550 height=300 cellpadding=3 cellspacing=0 border=0>\n");
			c.Append("<tr id=\"WBTB_Toolbars\">\n");
			c.Append("<td>\n");
			c.Append("<table cellpadding=0 cellspacing=0>\n");
			c.Append("<tr class=\"yToolbar\"><td>\n");
			// The first option is a caption from alLang[0] with no value. The others carry
			// entity-escaped tag names that the browser decodes into the value, such as "<H1>",
			// and these are handed to WBTB_doSelectClick.
			c.Append("<select ID=\"WBTB_formatSelect\" class=\"WBTB_TBGen\" onchange=\"WBTB_doSelectClick('FormatBlock',this)\" style=\"font: icon; width: 80px;\">\n");
			c.Append("	<option>"+alLang[0]+"</option>\n");
			c.Append("	<option VALUE=\"&lt;P&gt;\">Normal\n");
			c.Append("	<option VALUE=\"&lt;H1&gt;\">Heading 1\n");
			c.Append("	<option VALUE=\"&lt;H2&gt;\">Heading 2\n");
			c.Append("	<option VALUE=\"&lt;H3&gt;\">Heading 3\n");
			c.Append("	<option VALUE=\"&lt;H4&gt;\">Heading 4\n");
			c.Append("	<option VALUE=\"&lt;H5&gt;\">Heading 5\n");
			c.Append("	<option VALUE=\"&lt;H6&gt;\">Heading 6\n");
			c.Append("	<option VALUE=\"&lt;H7&gt;\">Heading 7\n");
			c.Append("	<option VALUE=\"&lt;PRE&gt;\">Formatted\n");
			c.Append("	<option VALUE=\"&lt;ADDRESS&gt;\">Address\n");
			c.Append("</select>\n");
			c.Append("</td>\n");
			// 文字前景色
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[1] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_foreColor();\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/fgcolor.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			// 文字背景色
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[2] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_backColor();\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/fbcolor.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td>\n");
			// 字体
			c.Append("<select language=\"javascript\" class=\"WBTB_TBGen\" id=\"FontName\" onchange=\"WBTB_format('fontname',this[this.selectedIndex].value);\"> \n");
			c.Append("<option class=\"heading\" selected>" + alLang[3] + "\n");
			// The comparison is exact and case-sensitive. OnInit uppercases the declared encoding,
			// but a Charset set in code as "gb2312" would not add these fonts.
			if(Charset=="GB2312")
			{
			c.Append("<option value=\"宋体\">宋体\n");
			c.Append("<option value=\"黑体\">黑体\n");
			c.Append("<option value=\"楷体_GB2312\">楷体\n");
			c.Append("<option value=\"仿宋_GB2312\">仿宋\n");
			c.Append("<option value=\"隶书\">隶书\n");
			c.Append("<option value=\"幼圆\">幼圆\n");
			c.Append("<option value=\"新宋体\">新宋体\n");
			c.Append("<option value=\"细明体\">细明体\n");
			}
			c.Append("<option value=\"Arial\">Arial\n");
			c.Append("<option value=\"Arial Black\">Arial Black\n");
			c.Append("<option value=\"Arial Narrow\">Arial Narrow\n");
			c.Append("<option value=\"Bradley Hand ITC\">Bradley Hand ITC\n");
			c.Append("<option value=\"Brush Script	MT\">Brush Script MT\n");
			c.Append("<option value=\"Century Gothic\">Century Gothic\n");
			c.Append("<option value=\"Comic Sans MS\">Comic Sans MS\n");
			c.Append("<option value=\"Courier\">Courier\n");
			c.Append("<option value=\"Courier New\">Courier New\n");
			c.Append("<option value=\"MS Sans Serif\">MS Sans Serif\n");
			c.Append("<option value=\"Script\">Script\n");
			c.Append("<option value=\"System\">System\n");
			c.Append("<option value=\"Times New Roman\">Times New Roman\n");
			c.Append("<option value=\"Viner Hand ITC\">Viner Hand ITC\n");
			c.Append("<option value=\"Verdana\">Verdana\n");
			c.Append("<option value=\"Wide Latin\">Wide Latin\n");
			c.Append("<option value=\"Wingdings\">Wingdings</option>\n");	
			c.Append("</select>\n");
			// 字体大小
			c.Append("<select language=\"javascript\" class=\"WBTB_TBGen\" id=\"FontSize\" onchange=\"WBTB_format('fontsize',this[this.selectedIndex].value);\">\n");
			c.Append("<option class=\"heading\" selected>" + alLang[4] + "\n");
			c.Append("<option value=\"1\">1\n");
			c.Append("<option value=\"2\">2\n");
			c.Append("<option value=\"3\">3\n");
			c.Append("<option value=\"4\">4\n");
			c.Append("<option value=\"5\">5\n");
			c.Append("<option value=\"6\">6\n");
			c.Append("<option value=\"7\">7</option>\n");
			c.Append("</select>\n");
			// 符号
			c.Append("<select class=\"WBTB_TBGen\" onchange=\"WBTB_InsertSymbol(this[this.selectedIndex].innerText);this.selectedIndex=0;\">\n");
			c.Append("<option selected=\"selected\">" + alLang[5] + "</option>\n");
			c.Append("<option value=\"&amp;#162;\">&#162;</option>\n");
			c.Append("<option value=\"&amp;#163;\">&#163;</option>\n");
			c.Append("<option value=\"&amp;#165;\">&#165;</option>\n");
			c.Append("<option value=\"&amp;#166;\">&#166;</option>\n");
			c.Append("<option value=\"&amp;#169;\">&#169;</option>\n");
			c.Append("<option value=\"&amp;#174;\">&#174;</option>\n");
			c.Append("<option value=\"&amp;#176;\">&#176;</option>\n");
			c.Append("<option value=\"&amp;#177;\">&#177;</option>\n");
			c.Append("<option value=\"&amp;#183;\">&#183;</option>\n");
			c.Append("<option value=\"&amp;#171;\">&#171;</option>\n");
			c.Append("<option value=\"&amp;#187;\">&#187;</option>\n");
			c.Append("<option value=\"&amp;#188;\">&#188;</option>\n");
			c.Append("<option value=\"&amp;#189;\">&#189;</option>\n");
			c.Append("<option value=\"&amp;#190;\">&#190;</option>\n");
			c.Append("<option value=\"&amp;#247;\">&#247;</option>\n");
			c.Append("<option value=\"&amp;#8224;\">&#8224;</option>\n");
			c.Append("<option value=\"&amp;#8225;\">&#8225;</option>\n");
			c.Append("<option value=\"&amp;#8364;\">&#8364;</option>\n");
			c.Append("<option value=\"&amp;#8482;\">&#8482;</option>\n");
			c.Append("</select>\n");
			c.Append("</td>\n");
			// 替换(查找)
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[6] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_replace()\">");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/replace.gif\" WIDTH=\"16\" HEIGHT=\"16\">");
			c.Append("</td>");
			// 清理代码
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[7] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_CleanCode()\">");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/cleancode.gif\" WIDTH=\"16\" HEIGHT=\"16\">");
			c.Append("</td>");
			// The upload button appears only when UploadScript is not empty. Its alLang[8] caption
			// is read only in that case.
			if(UploadScript!="")
			{
			// 附件上传
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[8] + "\" LANGUAGE=\"javascript\" onclick=\""+UploadScript+"\">");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/upload.gif\" WIDTH=\"16\" HEIGHT=\"16\">");
			c.Append("</td>");
			}
			c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td> \n");
			// 帮助
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[9] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_help();\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/help.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("</tr></table>\n");
			// The second toolbar row carries the fixed ID ExtToolbar and holds edit, table, link,
			// image and rule buttons.
			c.Append("<table cellpadding=0 cellspacing=0 >\n");
			c.Append("<tr class=\"yToolbar\" ID=\"ExtToolbar\">\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[10] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('selectAll');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/selectAll.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[11] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('cut');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/cut.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[12] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('copy');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/copy.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[13] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('paste');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/paste.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[14] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('undo');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/undo.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[15] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('redo');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/redo.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
			// 表格工具
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[16] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_fortable()\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/table.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[17] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_InsertRow()\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/insertrow.gif\" WIDTH=\"16\" HEIGHT=\"16\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\""+alLang[18]+"\" LANGUAGE=\"javascript\" onclick=\"WBTB_DeleteRow()\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/deleterow.gif\" WIDTH=\"16\" HEIGHT=\"16\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[19] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_InsertColumn()\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/insertcolumn.gif\" WIDTH=\"16\" HEIGHT=\"16\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[20] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_DeleteColumn()\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/deletecolumn.gif\" WIDTH=\"16\" HEIGHT=\"16\">\n");
			c.Append("</td>\n");
			c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
			// 超连接 图片 以水平线
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[21] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_UserDialog('CreateLink')\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/wlink.gif\" WIDTH=\"18\" HEIGHT=\"18\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[22] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('Unlink');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/unlink.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[23] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_UserDialog('InsertImage');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/img.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[24] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('InsertHorizontalRule')\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/hr.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			// When the media buttons are off, alLang[25] to alLang[27] are not read. The later
			// captions keep their fixed positions anyway, so lang.xml still needs those entries.
			if(_mediaButton)
			{
				c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[25] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_forswf()\" >\n");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/swf.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
				c.Append("</td>\n");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[26] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_forwmv()\">\n");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/wmv.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
				c.Append("</td>\n");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[27] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_forrm()\">\n");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/rm.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
				c.Append("</td>\n");
			}
			c.Append("<td></td> \n");
			c.Append("</tr>\n");
			c.Append("</table>\n");
			// The third row holds text styling, alignment, list and indent buttons. Its captions
			// start at alLang[28].
			c.Append("<table cellpadding=0 cellspacing=0>\n");
			c.Append("<tr class=\"yToolbar\">\n");
			// 粗体 斜体 下划线 上下标 删除线
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[28] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('bold');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/bold.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[29] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('italic');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/italic.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[30] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('underline');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/underline.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[31] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('superscript');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/superscript.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[32] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('subscript');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/subscript.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[33] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('strikethrough');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/strikethrough.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[34] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format1('RemoveFormat');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/removeformat.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
			// 左 中 右
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[35] + "\" NAME=\"Justify\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('justifyleft');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/aleft.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[36] + "\" NAME=\"Justify\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('justifycenter');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/center.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[37] + "\" NAME=\"Justify\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('justifyright');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/aright.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
			// 数字列表 符号列表 减少空白 增加空白
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[38] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('insertorderedlist');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/numlist.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[39] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('insertunorderedlist');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/bullist.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[40] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('outdent');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/outdent.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[41] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_format('indent');\">\n");
			c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/indent.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
			c.Append("</td>\n");
			// The last two of these buttons insert fixed bracketed tokens through
			// WBTB_InsertSymbol instead of formatting the selection.
			if(_newsButton)
			{
				c.Append("<td><img src=\"wbTextBox/images/separator.gif\"></td>\n");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[42] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_specialtype('<div class=quote>','</div>')\">");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/quote.gif\" WIDTH=\"16\" HEIGHT=\"16\">");
				c.Append("</td>");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[43] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_code()\">");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/code.gif\" WIDTH=\"16\" HEIGHT=\"16\">");
				c.Append("</td>");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[44] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_InsertSymbol('[dvnews_ad]');\">\n");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/ad.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
				c.Append("</td>\n");
				c.Append("<td class=\"WBTB_Btn\" TITLE=\"" + alLang[45] + "\" LANGUAGE=\"javascript\" onclick=\"WBTB_InsertSymbol('[dvnews_page]');\">\n");
				c.Append("<img class=\"WBTB_Ico\" src=\"wbTextBox/images/insertpage.gif\" WIDTH=\"16\" HEIGHT=\"16\" unselectable=\"on\">\n");
				c.Append("</td>\n");
			}
			c.Append("</tr>\n");
			c.Append("</table>\n");
			c.Append("</td></tr>");
			// This row takes the remaining height of the container, and the iframe fills it.
			c.Append("<tr><td height=\"100%\">");
			c.Append("<input type=\"hidden\" id=\"richtext\" name=\"richtext\">\n");
			// On blur, the editor content is copied into the hidden field. Together with the
			// submit statement registered in AddClientScript, this keeps the posted value current.
			c.Append("<iframe class=\"WBTB_Composition\" ID=\"WBTB_Composition\" onblur=\"WBTB_CopyData('"+hiddenid+"');\" ");	// onblur执行替换数据
			c.Append(" MARGINHEIGHT=\"5\" MARGINWIDTH=\"5\" width=\"100%\" height=\"100%\"></iframe>\n");
			c.Append("</td>\n");
			c.Append("</tr>\n");
			c.Append("<tr><td>");
			// 切换tab
			c.Append("<TABLE CELLPADDING=0 CELLSPACING=0 BORDER=0 width='100%'>");
			c.Append("<TR><TD width='10'>&nbsp;</TD>");
			// Each mode tab acts only when the editor is in the other mode, based on
			// WBTB_bTextMode. Clicking the active tab does nothing.
			c.Append("<TD CLASS=\"WBTB_TabOn\" id=\"WBTB_TabDesign\" onClick=\"if (WBTB_bTextMode) {WBTB_setMode();}\" unselectable=\"on\" width='30'>");
			c.Append("<IMG unselectable=\"on\" SRC=\"wbTextBox/images/mode.design.gif\" ALIGN=\"absmiddle\" width=21 height=20>&nbsp;Design");
			c.Append("</TD><td style=\"width:10px\"></td>");
			c.Append("<TD CLASS=\"WBTB_TabOff\" id=\"WBTB_TabHtml\" onClick=\"if (!WBTB_bTextMode) {WBTB_setMode();}\" unselectable=\"on\" width='30'>");
			c.Append("<IMG unselectable=\"on\" SRC=\"wbTextBox/images/mode.html.gif\" ALIGN=\"absmiddle\" width=21 height=20>&nbsp;HTML");
			c.Append("</TD>\n");
			c.Append("<td style=\"width:10px\">\n");
			c.Append("</td>\n");
			// Unlike the two mode tabs, the VIEW tab calls WBTB_View on every click, with no mode
			// check.
			c.Append("<TD CLASS=\"WBTB_TabOff\" id=\"WBTB_TabView\" onClick=\"WBTB_View();\" unselectable=\"on\" width='30'>\n");
			c.Append("<IMG unselectable=\"on\" SRC=\"wbTextBox/images/mode.view.gif\" ALIGN=\"absmiddle\" width=20 height=20>&nbsp;VIEW\n");
			c.Append("</TD>\n");
			c.Append("<TD align='right'>");
			// 调整编辑区域大小
			c.Append("<a href=\"javascript:WBTB_Size(-300)\"><img src=\"wbTextBox/images/minus.gif\" unselectable=\"on\" border='0'></a> <a href=\"javascript:WBTB_Size(300)\"><img src=\"wbTextBox/images/plus.gif\" unselectable=\"on\" border='0'></a>");
			c.Append("</TD><TD width='20'></TD></TR></TABLE>");
			c.Append("</td></tr>");
			c.Append("</table>\n");
			return c.ToString();
		}
		
		/// <summary>
		/// Fallback markup for browsers that fail IsMshtmlEditorCapable. The hidden input keeps the
		/// same name and encoded value as in HtmlContent, so the posted value equals the stored
		/// text and LoadPostData reports no change.
		/// </summary>
		private string WriteDownlevelHtml(string hiddenid)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<input type=\"hidden\" name=\"");
			sb.Append(hiddenid);
			sb.Append("\" id=\"");
			sb.Append(hiddenid);
			sb.Append("\" value=\"");
			sb.Append(HttpUtility.HtmlEncode(ViewStateText));
			sb.Append("\">");
			// Only a fixed-size notice table follows the hidden input. It has no controls for
			// editing, so the text can't be changed from these browsers.
			sb.Append("<table style='border:1px dotted #CCCCCC; font-size:9pt; font-family:arial;' bgcolor='#e9e9e9' width=300 height=130 border=0>");
			sb.Append("<tr height=30 bgcolor='#CCCCCC'><td align='center' ><span style='color:white;font-size:13pt;'><b>WBTextBox Control</b></span></td></tr>");
			sb.Append("<tr><td align='center'>Your browser is not able to display the editor.</td></tr>");
			sb.Append("</table>");
			return (sb.ToString());
		}
	}
}
