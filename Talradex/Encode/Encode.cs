/*
 * Static helpers that turn user-entered text into stored or displayed forms: trimming, doubling
 * quotes for SQL literals, turning bracket tags into HTML, and stripping bracket tags, HTML or
 * style and class attributes. UbbCode first runs HtmlEncode, then applies one regex replacement
 * per tag kind in a fixed order, so later passes also see the output of earlier ones. HtmlDecode
 * and UbbCode append the shared _copyright footer to their result, while the stripping methods do
 * not. NoHtml and ClearCss decode entities with HttpUtility, edit the plain text, then re-encode
 * it. Passing null to any method throws.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
namespace Talradex.Encode
{
	/// <summary>
	/// Encode 的摘要说明。
	/// </summary>
	public sealed class Encode
	{
	
        /// <summary>
        /// A fixed label exposed as readonly, so callers can read it but not reassign it.
        /// </summary>
        public static readonly string UserID="示例新闻.Net免费版";
		private static string _copyright=" <div style=\"width:98%;text-align:right;font-size:12px;font-family:Tahoma,宋体\"><a href=http://www.newssite.example/ title=示例Asp.Net新闻系统>Powered by News.net</a></div>";
		public static string Copyright
		{
			get{return _copyright;}
		}
		/// <summary>
		/// 编码字符串
		/// </summary>
		/// <param name="str">string 待编码字符串</param>
		/// <returns>string 编码过的字符串</returns>
		public static string StrEncode(string str)
		{
			// Only trailing whitespace is removed, so "  ab \n" becomes "  ab".
			str=str.TrimEnd();

			return str;
		}

		/// <summary>
		/// 编码为可用于数据库的字符串
		/// </summary>
		/// <param name="str">string 待编码字符串</param>
		/// <returns>string 编码过的字符串</returns>
		public static string SqlEncode(string str)
		{
			// Doubling a single quote lets it sit inside a single-quoted SQL literal: it's becomes
			// it''s.
			str=str.Replace("'","''");
			// Double quotes are doubled the same way, so a"b becomes a""b.
			str=str.Replace("\"","\"\"");
			return str;
		}

		/// <summary>
		/// 把特殊HTML代码编码为可显示的文字
		/// </summary>
		/// <param name="str">string 待编码字符串</param>
		/// <returns>string 编码过的字符串</returns>
		public static string HtmlEncode(string str)
		{
			// Each pair of ASCII spaces becomes one full-width space, which HTML does not
			// collapse. Pairs are taken left to right, so three spaces give one full-width space
			// followed by one plain space.
			str=str.Replace("  ","　");
			// Only \n is replaced, so a \r\n pair becomes \r<br>.
			str=str.Replace("\n","<br>");
			return str;
		}
		/// <summary>
		/// 编码HtmlEncode过的字符串
		/// </summary>
		/// <param name="str">string 已被转换过的字符串</param>
		/// <returns>string 已解码过的字符串</returns>
		public static string HtmlDecode(string str)
		{
			// &gt; and &lt; are decoded before &amp;, so &amp;lt; ends as &lt; rather than <.
			// Decoding &amp; first would decode that text twice.
			str=str.Replace("&gt;",">");
			str=str.Replace("&lt;","<");
			str=str.Replace("&quot;","\"");
			str=str.Replace("&amp;","&");
            // The footer is appended on every call, so decoding the same text twice adds it twice.
            return str+_copyright;
		}

		/// <summary>
		/// 把UBB代码编码为可显示的HTML代码
		/// </summary>
		/// <param name="str">string 待编码字符串</param>
		/// <returns>string 编码过的字符串</returns>
		public static string UbbCode(string str)
		{
			// After this call the text holds no \n, only <br>. Because . skips only \n, a tag
			// whose contents span several lines can still match the .+? groups below.
			str=Talradex.Encode.Encode.HtmlEncode(str);

			//转换URL
			str=Regex.Replace(str,Regex.Escape("[url]")+"(?<url>.+?)"+Regex.Escape("[/url]"),
				"<a href='${url}' target=_blank>${url}</a>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// The bare [url] form is already converted, so this pass handles
			// [url=address]name[/url]. The lazy groups stop at the first ] and the first [/url],
			// so [url=a]x[/url][url=b]y[/url] yields two links.
			str=Regex.Replace(str,Regex.Escape("[url")+"=(?<url>.+?)](?<name>.+?)"+Regex.Escape("[/url]"),
				"<a href='${url}' target=_blank>${name}</a>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换EMAIL
			str=Regex.Replace(str,Regex.Escape("[email]")+"(?<email>.+?)"+Regex.Escape("[/email]"),
				"<a href='mailto:${email}' target=_blank>${email}</a>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// Unlike the bare [email] form, this replacement writes the address into href without
			// a mailto: prefix.
			str=Regex.Replace(str,Regex.Escape("[email")+"=(?<email>.+?)](?<name>.+?)"+Regex.Escape("[/email]"),
				"<a href='${email}' target=_blank>${name}</a>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换FLASH
			str=Regex.Replace(str,Regex.Escape("[flash]")+"(?<flash>.+?)"+Regex.Escape("[/flash]"),
				"<OBJECT codeBase=http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=4,0,2,0 classid=clsid:D27CDB6E-AE6D-11cf-96B8-444553540000 width=500 height=400><PARAM NAME=movie VALUE='${flash}'><PARAM NAME=quality VALUE=high><embed src='${flash}' quality=high pluginspage='http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash' type='application/x-shockwave-flash' width=500 height=400></embed>${flash}</OBJECT>",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换DIRECTOR
			str=Regex.Replace(str,Regex.Escape("[dir")+"="+@"(?<width>[0-9]+?)"+","+@"(?<height>[0-9]+?)]"+@"(?<url>.+?)"+Regex.Escape("[/dir]"),
				"<object classid=clsid:166B1BCA-3F9C-11CF-8075-444553540000 codebase=http://download.macromedia.com/pub/shockwave/cabs/director/sw.cab#version=7,0,2,0 width=${width} height=${height}><param name=src value=${url}><embed src=${url} pluginspage=http://www.macromedia.com/shockwave/download/ width=${width} height=${height}></embed></object>",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换REALMEDIA
			str=Regex.Replace(str,Regex.Escape("[rm")+"="+@"(?<width>[0-9]+?)"+","+@"(?<height>[0-9]+?)]"+@"(?<url>.+?)"+Regex.Escape("[/rm]"),
				"<OBJECT classid=clsid:CFCDAA03-8BE4-11cf-B84B-0020AFBBCCFA class=OBJECT id=RAOCX width=${width} height=${height}><PARAM NAME=SRC VALUE=${url}><PARAM NAME=CONSOLE VALUE=Clip1><PARAM NAME=CONTROLS VALUE=imagewindow><PARAM NAME=AUTOSTART VALUE=true></OBJECT><br><OBJECT classid=CLSID:CFCDAA03-8BE4-11CF-B84B-0020AFBBCCFA height=32 id=video2 width=${width}><PARAM NAME=SRC VALUE=${url}><PARAM NAME=AUTOSTART VALUE=-1><PARAM NAME=CONTROLS VALUE=controlpanel><PARAM NAME=CONSOLE VALUE=Clip1></OBJECT>",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换MEDIAPLAYER
			str=Regex.Replace(str,Regex.Escape("[mp")+"="+@"(?<width>[0-9]+?)"+","+@"(?<height>[0-9]+?)]"+@"(?<url>.+?)"+Regex.Escape("[/mp]"),
				"<object align=middle classid=CLSID:22d6f312-b0f6-11d0-94ab-0080c74c7e95 class=OBJECT id=MediaPlayer width=${width} height=${height} ><param name=ShowStatusBar value=-1><param name=Filename value=${url}><embed type=application/x-oleobject codebase=http://activex.microsoft.com/activex/controls/mplayer/en/nsmp2inf.cab#Version=5,1,52,701 flename=mp src=${url}  width=${width} height=${height}></embed></object>",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换QUICKTIME
			str=Regex.Replace(str,Regex.Escape("[qt")+"="+@"(?<width>[0-9]+?)"+","+@"(?<height>[0-9]+?)]"+@"(?<url>.+?)"+Regex.Escape("[/qt]"),
				"<embed src=${url} width=${width} height=${height} autoplay=true loop=false controller=true playeveryframe=false cache=false scale=TOFIT bgcolor=#000000 kioskmode=false targetcache=false pluginspage=http://www.apple.com/quicktime/>",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换IMGCODE
			str=Regex.Replace(str,Regex.Escape("[img]")+"(?<img>.+?)"+Regex.Escape("[/img]"),
				"<img src='${img}' border=0>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换color
			str=Regex.Replace(str,Regex.Escape("[color")+"=(?<color>.+?)](?<text>.+?)"+Regex.Escape("[/color]"),
				"<font color='${color}'>${text}</font>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换face
			str=Regex.Replace(str,Regex.Escape("[face")+"=(?<face>.+?)](?<text>.+?)"+Regex.Escape("[/face]"),
				"<font face='${face}'>${text}</font>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换DOWN
			str=Regex.Replace(str,Regex.Escape("[down")+"=(?<file>.+?)](?<text>.+?)"+Regex.Escape("[/down]"),
				"<img src='pic/down.gif'> <a href='${file}' target='_blank'>${text}</a>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换ALIGN
			str=Regex.Replace(str,Regex.Escape("[align")+"=(?<align>.+?)](?<text>.+?)"+Regex.Escape("[/align]"),
				"<div align='${align}'>${text}</div>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换quote
			str=Regex.Replace(str,Regex.Escape("[quote]")+"(?<text>.+?)"+Regex.Escape("[/quote]"),
				"<blockquote>${text}</blockquote>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换FLY
			str=Regex.Replace(str,Regex.Escape("[fly]")+"(?<text>.+?)"+Regex.Escape("[/fly]"),
				"<marquee width=90% behavior=alternate scrollamount=3>${text}</marquee>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换MOVE
			str=Regex.Replace(str,Regex.Escape("[move]")+"(?<text>.+?)"+Regex.Escape("[/move]"),
				"<marquee scrollamount=3>${text}</marquee>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换GLOW
			str=Regex.Replace(str,Regex.Escape("[glow=")+"(?<width>.+?),"+"(?<color>.+?),"+"(?<strength>.+?)]"+"(?<text>.+?)"+Regex.Escape("[/glow]"),
				"<table width=${width} style='filter:glow(color=${color}, strength=${strength})'>${text}</table>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换SHADOW
			str=Regex.Replace(str,Regex.Escape("[shadow=")+"(?<width>.+?),"+"(?<color>.+?),"+"(?<direction>.+?)]"+"(?<text>.+?)"+Regex.Escape("[/shadow]"),
				"<table width=${width} style='filter:shadow(color=${color}, direction=${direction})'>${text}</table>",RegexOptions.IgnoreCase|RegexOptions.Compiled);

			//转换B
			str=Regex.Replace(str,Regex.Escape("[i]")+"(?<text>.+?)"+Regex.Escape("[/i]"),
				"<i>${text}</i>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[u]")+"(?<text>.+?)"+Regex.Escape("[/u]"),
				"<u>${text}</u>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// Each style tag gets its own pass, so nested tags still convert: [b][i]x[/i][/b]
			// becomes <b><i>x</i></b>.
			str=Regex.Replace(str,Regex.Escape("[b]")+"(?<text>.+?)"+Regex.Escape("[/b]"),
				"<b>${text}</b>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换SIZECODE
			str=Regex.Replace(str,Regex.Escape("[size")+"=(?<size>.+?)](?<text>.+)"+Regex.Escape("[/size]"),
				"<font size='${size}'>${text}</font>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			//转换 LIST
			str=Regex.Replace(str,Regex.Escape("[*]")+"(?<text>.+?)"+Regex.Escape("[/*]"),
				"<li>${text}</li>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[list]")+"(?<text>.+?)"+Regex.Escape("[/list]"),
				"<ul>${text}</ul>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// "[list=" never contains the literal "[list]", so ordered lists are left for this
			// pass. The type value is written into the ol tag unquoted.
			str=Regex.Replace(str,Regex.Escape("[list=")+"(?<type>.+?)]"+"(?<text>.+?)"+Regex.Escape("[/list]"),
				"<ol type=${type}>${text}</ol id=${type}>",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            // The footer is appended even when no tag matched.
            return str + _copyright;
		}
		/// <summary>
		/// 去除UBB代码
		/// </summary>
		/// <param name="str">string 待处理字符串</param>
		/// <returns>string 处理过的字符串</returns>
		public static string NoUbb(string str)
		{
			// Media tags are removed together with their contents first, so the addresses inside
			// them do not survive the generic bracket pass below.
			str=Regex.Replace(str,Regex.Escape("[img]")+".+?"+Regex.Escape("[/img]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[flash]")+".+?"+Regex.Escape("[/flash]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// The .*? before ] accepts any parameters up to the first ], for example
			// [dir=300,200].
			str=Regex.Replace(str,Regex.Escape("[dir")+@".*?]"+@".+?"+Regex.Escape("[/dir]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[rm")+@".*?]"+@".+?"+Regex.Escape("[/rm]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[mp")+@".*?]"+@".+?"+Regex.Escape("[/mp]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("[qt")+@".*?]"+@".+?"+Regex.Escape("[/qt]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// Every remaining bracket pair with 1 to 40 characters between the brackets is
			// removed, whether it is a known tag or not. For example, [b]hi[/b] becomes hi. []
			// stays, because at least one character is required, and a pair with a line break
			// inside it also stays.
			str=Regex.Replace(str,Regex.Escape("[")+@".{1,40}?"+Regex.Escape("]"),
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// An unclosed [ within the last 40 characters, with no line break after it, is cut
			// together with everything after it, so "abc[img" ends as "abc".
			str=Regex.Replace(str,Regex.Escape("[")+@".{0,40}?"+"\\z",
				"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// In the same way, a trailing & followed by at most four characters is dropped, so
			// "a&amp" becomes "a". Singleline lets those characters include line breaks.
			str=Regex.Replace(str,Regex.Escape("&")+@".{0,4}?"+"\\z",
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			return str;
		}
		/// <summary>
		/// 去除HTML代码
		/// </summary>
		/// <param name="str">string 待处理字符串</param>
		/// <returns>string 处理过的字符串</returns>
		public static string NoHtml(string str)
		{
			// Entities are decoded first, so encoded markup such as &lt;b&gt; is also removed as a
			// tag.
			str=HttpUtility.HtmlDecode(str);
			// Singleline lets one tag span several lines, and the lazy .+? ends each match at the
			// first >.
			str=Regex.Replace(str,Regex.Escape("<")+".+?"+ Regex.Escape( ">"),
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			// These replacements run after the decode, so they only act on entities that were
			// double-encoded in the input. For example, &amp;nbsp; decodes to &nbsp; and then
			// becomes a space.
			str=str.Replace("&nbsp;"," ");
			str=str.Replace("&amp;","&");
			// A < left open within the last 40 characters is dropped together with its tail, so
			// "text<a hr" becomes "text".
			str=Regex.Replace(str,Regex.Escape("<")+".{0,40}?"+"\\z",
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("&")+@".{0,4}?"+"\\z",
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);

			// Re-encoding returns an entity-encoded result, so any <, > or & left in the plain
			// text comes back as an entity.
			str=HttpUtility.HtmlEncode(str);
			return str;
		}
		/// <summary>
		/// 去除CSS过多的占用空间的代码
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string ClearCss(string str)
		{
			// Decoding first lets the attribute patterns below also match markup that arrived
			// entity-encoded.
			str=HttpUtility.HtmlDecode(str);
			// The whole attribute is removed along with its single-quoted value. The match is
			// case-insensitive, so STYLE='x' is removed too.
			str=Regex.Replace(str,Regex.Escape("style")+"="+Regex.Escape("'")+".+?"+Regex.Escape("'"),
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			// Unquoted values are matched only as far as the last word character, so style=big is
			// removed entirely.
			str=Regex.Replace(str,Regex.Escape("style")+"="+@"\w+",
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("class")+"="+Regex.Escape("'")+".+?"+Regex.Escape("'"),
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("class")+"="+@"\w+",
				"",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			// This runs after the class attributes are stripped, so the class=content it inserts
			// is not itself removed.
			str=Regex.Replace(str,Regex.Escape("<table"),
				"<table class=content",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("<div"),
				"<div class=content",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);
			str=Regex.Replace(str,Regex.Escape("<span"),
				"<span class=content",RegexOptions.IgnoreCase|RegexOptions.Singleline|RegexOptions.Compiled);

			// The result is returned entity-encoded, the same as NoHtml's.
			str=HttpUtility.HtmlEncode(str);
			return str;
		}
	}
}
