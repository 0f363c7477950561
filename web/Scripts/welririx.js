// The client of the applet pages: it raises events (a small POST of the rule, the source
// control, its arguments and every control's value and rules), applies the answers (regions,
// values, commands) and opens the applets' windows as frames of the opener's page.
var Wx = (function () {
	var appletId = "";
	function $(id) { return document.getElementById(id); }
	function each(selector, f, root) { Array.prototype.forEach.call((root || document).querySelectorAll(selector), f); }

	function gridValue(grid) {
		var keys = [], row = grid.querySelector("tr.wx-selected"), cells = null;
		each("tr[data-key]", function (r) { keys.push(r.getAttribute("data-key")); }, grid);
		if (row) {
			cells = {};
			each("td[data-col]", function (c) { cells[c.getAttribute("data-col")] = c.textContent; }, row);
		}
		return { selectedKey: row ? row.getAttribute("data-key") : null, keys: keys, cells: cells };
	}
	function valueOf(el) {
		if (el.hasAttribute("data-grid")) return gridValue(el);
		return el.tagName == "INPUT" || el.tagName == "SELECT" ? el.value : el.textContent;
	}
	function setValue(el, value) {
		if (el.tagName == "INPUT" || el.tagName == "SELECT") el.value = value;
		else if (el.hasAttribute("data-html")) el.innerHTML = value;
		else el.textContent = value;
	}

	function raise(rule, source, args) {
		if (rule == "__close") { closeSelf(); return; }
		var values = {}, rules = {};
		each("[data-v]", function (el) {
			if (!el.id) return;
			values[el.id] = valueOf(el);
			var r = {}, any = false;
			["bind", "req", "fmt", "min", "label"].forEach(function (a) {
				if (el.hasAttribute("data-" + a)) { r[a] = el.getAttribute("data-" + a); any = true; }
			});
			if (any) rules[el.id] = r;
		});
		var x = new XMLHttpRequest();
		x.open("POST", location.href, true);
		x.setRequestHeader("X-Wx-Event", "1");
		x.setRequestHeader("Content-Type", "text/plain;charset=utf-8");
		x.onload = function () {
			if (x.status == 200) apply(JSON.parse(x.responseText));
			else message("The server could not answer (" + x.status + ").");
		};
		x.send(JSON.stringify({ rule: rule, source: source || "", args: args || [], values: values, rules: rules }));
	}

	function apply(answer) {
		each(".wx-msg", function (m) { m.remove(); });
		answer.regions.forEach(function (r) { var el = $(r.id); if (el) el.outerHTML = r.html; });
		for (var id in answer.values) { var el = $(id); if (el) setValue(el, answer.values[id]); }
		run(answer.commands);
		tabs();
	}

	function run(commands) {
		commands.forEach(function (c) {
			var el;
			switch (c.Cmd) {
				case "CmdSetFocus": el = $(c.ControlID); if (el) el.focus(); break;
				case "CmdSetValidationMsg":
					el = $(c.ControlID);
					var m = document.createElement("span");
					m.className = "wx-msg"; m.textContent = c.Message;
					if (el) el.parentNode.appendChild(m); else message(c.Message);
					break;
				case "CmdShowMessageBox": message(c.Text); break;
				case "CmdShowTab": el = $(c.TabID + "_h"); if (el) el.style.display = c.Visible ? "" : "none"; break;
				case "CmdOpenWindow": openWindow(c); break;
				case "CmdCloseWindow": closeSelf(); break;
			}
		});
	}

	function message(text) {
		var box = document.createElement("div");
		box.className = "wx-box";
		box.innerHTML = "<p></p><button type='button'>OK</button>";
		box.firstChild.textContent = text;
		box.lastChild.onclick = function () { box.remove(); };
		document.body.appendChild(box);
	}

	function openWindow(c) {
		var w = document.createElement("div");
		w.className = "wx-window" + (c.Modal ? " wx-modal" : "");
		w.id = "wx-window-" + c.AppletID;
		w.innerHTML = "<div class='wx-win' style='width:" + c.Width + "px;height:" + c.Height + "px'><div class='wx-title'><span></span>"
			+ "<button type='button'>x</button></div><iframe></iframe></div>";
		w.querySelector(".wx-title span").textContent = c.Title;
		w.querySelector(".wx-title button").onclick = function () { childClosed(c.AppletID); };
		w.querySelector("iframe").src = c.Url;
		document.body.appendChild(w);
	}
	// A child's window closed: the opener drops its frame and raises the child's callback here.
	function childClosed(id) {
		var w = $("wx-window-" + id);
		if (w) w.remove();
		raise("__ChildClosed", "", [id]);
	}
	function closeSelf() {
		if (window.parent !== window && window.parent.Wx) window.parent.Wx.childClosed(appletId);
	}

	// Shows each tab control's active tab; an empty active tab is filled by its rule.
	function tabs() {
		each(".wx-tabs", function (t) {
			var first = t.querySelector(".wx-tabbar a[data-tab]"), active = t.getAttribute("data-active") || (first && first.getAttribute("data-tab"));
			each(".wx-tabbar a[data-tab]", function (a) {
				var on = a.getAttribute("data-tab") == active, pane = $(a.getAttribute("data-tab"));
				a.className = on ? "wx-on" : "";
				if (!pane) return;
				pane.style.display = on ? "" : "none";
				if (on && !pane.firstElementChild && !pane.hasAttribute("data-asked") && a.hasAttribute("data-rule")) {
					pane.setAttribute("data-asked", "1");
					raise(a.getAttribute("data-rule"), t.id, [active]);
				}
			}, t);
		});
	}

	document.addEventListener("click", function (e) {
		var t = e.target.closest("tr[data-key],a[data-tab],[data-rule]");
		if (!t) return;
		if (t.tagName == "TR") {
			var grid = t.closest("[data-grid]");
			each("tr.wx-selected", function (r) { r.className = ""; }, grid);
			t.className = "wx-selected";
			if (grid.getAttribute("data-rule")) raise(grid.getAttribute("data-rule"), grid.id);
		} else if (t.hasAttribute("data-tab")) {
			var tabsEl = t.closest(".wx-tabs"), pane = $(t.getAttribute("data-tab"));
			tabsEl.setAttribute("data-active", t.getAttribute("data-tab"));
			if (pane) pane.setAttribute("data-asked", "1");
			tabs();
			raise(t.getAttribute("data-rule"), tabsEl.id, [t.getAttribute("data-tab")]);
		} else if (t.getAttribute("data-rule")) {
			raise(t.getAttribute("data-rule"), t.getAttribute("data-src") || t.id,
				t.hasAttribute("data-args") ? [t.getAttribute("data-args")] : []);
		}
	});
	document.addEventListener("change", function (e) {
		var rule = e.target.getAttribute && e.target.getAttribute("data-change");
		if (rule) raise(rule, e.target.id);
	});

	var css = "body{font:13px sans-serif;margin:8px}.wx-ga{border:1px solid #99a;margin:4px 0;padding:6px}"
		+ ".wx-eb{display:inline-block;margin:2px 8px 2px 0;white-space:nowrap}.wx-eb label{display:inline-block;min-width:90px}"
		+ ".wx-nb{margin-top:8px;text-align:right}.wx-grid{border-collapse:collapse}.wx-grid td,.wx-grid th{border:1px solid #ccd;padding:2px 6px}"
		+ ".wx-grid tr[data-key]{cursor:pointer}.wx-selected{background:#dde}.wx-tabbar a{display:inline-block;padding:3px 10px;border:1px solid #99a;cursor:pointer;margin-right:2px}"
		+ ".wx-tabbar a.wx-on{background:#dde}.wx-window{position:fixed;top:0;left:0;right:0;bottom:0;background:rgba(0,0,0,.3);display:flex;align-items:center;justify-content:center}"
		+ ".wx-window:not(.wx-modal){background:none;pointer-events:none}.wx-win{background:#fff;border:1px solid #557;display:flex;flex-direction:column;pointer-events:auto;max-width:100vw;max-height:100vh}"
		+ ".wx-title{background:#557;color:#fff;padding:3px 6px;display:flex;justify-content:space-between}.wx-win iframe{flex:1;border:0}"
		+ ".wx-msg{color:#b00;margin-left:4px}.wx-box{position:fixed;top:30%;left:50%;transform:translateX(-50%);background:#ffd;border:1px solid #aa7;padding:10px;z-index:99}";

	return {
		init: function (id, commands) {
			appletId = id;
			var style = document.createElement("style");
			style.textContent = css;
			document.head.appendChild(style);
			run(commands);
			tabs();
		},
		childClosed: childClosed
	};
})();
