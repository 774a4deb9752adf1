// The navigation bar's drop-down menus: ClassList() writes linkset[n] and calls these.
var linkset = new Array();
var menuTimer = null;
function showmenu(e, which, optWidth, isHtml) {
	var menu = document.getElementById("dropmenudiv");
	if (!menu) {
		menu = document.createElement("div");
		menu.id = "dropmenudiv";
		menu.onmouseover = function () { clearTimeout(menuTimer); };
		menu.onmouseout = delayhidemenu;
		document.body.appendChild(menu);
	}
	clearTimeout(menuTimer);
	menu.innerHTML = linkset[which].join("");
	var a = e.target || e.srcElement;
	var r = a.getBoundingClientRect();
	menu.style.left = (r.left + window.pageXOffset) + "px";
	menu.style.top = (r.bottom + window.pageYOffset) + "px";
	menu.style.visibility = "visible";
}
function delayhidemenu() {
	menuTimer = setTimeout(function () {
		var menu = document.getElementById("dropmenudiv");
		if (menu) menu.style.visibility = "hidden";
	}, 300);
}
