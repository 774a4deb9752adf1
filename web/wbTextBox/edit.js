// WBTB (WbControls.WBTB): the editing area is the iframe WBTB_Composition in design mode;
// WBTB_CopyData copies its HTML into the control's hidden field, which the form posts.
var WBTB_bTextMode = false;
var WBTB_filterScript = false;

function WBTB_doc() { return document.getElementById("WBTB_Composition").contentWindow.document; }

function WBTB_InitDocument(hiddenid, charset) {
	var doc = WBTB_doc();
	doc.open();
	doc.write("<html><head><meta http-equiv='Content-Type' content='text/html; charset=" + charset + "'></head><body>" + document.getElementById(hiddenid).value + "</body></html>");
	doc.close();
	doc.designMode = "on";
}

function WBTB_CopyData(hiddenid) {
	var body = WBTB_doc().body;
	var html = WBTB_bTextMode ? (body.innerText || body.textContent) : body.innerHTML;
	if (WBTB_filterScript) html = html.replace(/<script[\s\S]*?<\/script>/gi, "");
	document.getElementById(hiddenid).value = html;
}

function WBTB_format(what, opt) { WBTB_doc().execCommand(what, false, opt == null ? null : opt); }
function WBTB_format1(what) { WBTB_format(what); }
function WBTB_doSelectClick(what, sel) { WBTB_format(what, sel.options[sel.selectedIndex].value); sel.selectedIndex = 0; }
function WBTB_foreColor() { var c = prompt("Color", "#000000"); if (c) WBTB_format("forecolor", c); }
function WBTB_backColor() { var c = prompt("Color", "#FFFFFF"); if (c) WBTB_format("hilitecolor", c); }
function WBTB_UserDialog(what) { var v = prompt(what == "CreateLink" ? "URL" : "Image URL", "http://"); if (v) WBTB_format(what, v); }
function WBTB_InsertSymbol(s) { WBTB_format("insertHTML", s); }
function WBTB_specialtype(open, close) { WBTB_format("insertHTML", open + WBTB_doc().getSelection() + close); }
function WBTB_code() { WBTB_specialtype("<div class=code>", "</div>"); }
function WBTB_fortable() { var r = prompt("Rows", "2"), c = prompt("Columns", "2"), h = "<table border=1>"; for (var i = 0; i < r; i++) { h += "<tr>"; for (var j = 0; j < c; j++) h += "<td>&nbsp;</td>"; h += "</tr>"; } WBTB_InsertSymbol(h + "</table>"); }
function WBTB_media(tag) { var u = prompt("URL", "http://"); if (u) WBTB_InsertSymbol(tag.replace(/URL/g, u)); }
function WBTB_forswf() { WBTB_media("[flash]URL[/flash]"); }
function WBTB_forwmv() { WBTB_media("[mp=400,300]URL[/mp]"); }
function WBTB_forrm() { WBTB_media("[rm=400,300]URL[/rm]"); }
function WBTB_cell() { var s = WBTB_doc().getSelection(), n = s && s.anchorNode; while (n && n.nodeName != "TD") n = n.parentNode; return n; }
function WBTB_InsertRow() { var td = WBTB_cell(); if (td) { var tr = td.parentNode, row = tr.parentNode.insertRow(tr.rowIndex + 1); for (var i = 0; i < tr.cells.length; i++) row.insertCell(i).innerHTML = "&nbsp;"; } }
function WBTB_DeleteRow() { var td = WBTB_cell(); if (td) td.parentNode.parentNode.deleteRow(td.parentNode.rowIndex); }
function WBTB_InsertColumn() { var td = WBTB_cell(); if (td) { var t = td.parentNode.parentNode; for (var i = 0; i < t.rows.length; i++) t.rows[i].insertCell(td.cellIndex + 1).innerHTML = "&nbsp;"; } }
function WBTB_DeleteColumn() { var td = WBTB_cell(); if (td) { var t = td.parentNode.parentNode, k = td.cellIndex; for (var i = 0; i < t.rows.length; i++) if (t.rows[i].cells.length > k) t.rows[i].deleteCell(k); } }
function WBTB_CleanCode() { var b = WBTB_doc().body; b.innerHTML = b.innerHTML.replace(/<\/?(font|span|o:p)[^>]*>/gi, "").replace(/ (class|style)="[^"]*"/gi, ""); }
function WBTB_replace() { var f = prompt("Find", ""); if (!f) return; var r = prompt("Replace with", ""); var b = WBTB_doc().body; b.innerHTML = b.innerHTML.split(f).join(r == null ? "" : r); }
function WBTB_help() { alert("WBTextBox"); }
function WBTB_setMode() {
	var b = WBTB_doc().body;
	if (WBTB_bTextMode) b.innerHTML = b.textContent; else b.textContent = b.innerHTML;
	WBTB_bTextMode = !WBTB_bTextMode;
	document.getElementById("WBTB_TabDesign").className = WBTB_bTextMode ? "WBTB_TabOff" : "WBTB_TabOn";
	document.getElementById("WBTB_TabHtml").className = WBTB_bTextMode ? "WBTB_TabOn" : "WBTB_TabOff";
}
function WBTB_View() { var w = window.open("", "wbtb_view"); w.document.write(WBTB_bTextMode ? WBTB_doc().body.textContent : WBTB_doc().body.innerHTML); w.document.close(); }
function WBTB_Size(d) { var c = document.getElementById("WBTB_Container"); c.height = Math.max(200, parseInt(c.height) + d); }
