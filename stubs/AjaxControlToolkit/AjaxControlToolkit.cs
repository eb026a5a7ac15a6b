// Stand-in for AjaxControlToolkit, which no package registry here serves. It holds only the
// members this project uses: CollapsiblePanelExtender, AutoCompleteExtender (with the static
// CreateAutoCompleteItem) and PopupControlExtender. Each extender renders no markup of its own; it
// registers a small client script (ClientLibrary below) that does its plain work in the browser.
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>Common part of the three extenders: the target control and the script registration.</summary>
    public abstract class ExtenderStandIn : Control
    {
        public string TargetControlID
        {
            get { return Get("TargetControlID"); }
            set { ViewState["TargetControlID"] = value; }
        }

        protected string Get(string key)
        {
            return (string)ViewState[key] ?? string.Empty;
        }

        protected T Get<T>(string key, T fallback)
        {
            object value = ViewState[key];
            return value == null ? fallback : (T)value;
        }

        /// <summary>Client ID of a rendered control with this ID, looked up the way extenders do
        /// (the naming containers outwards), or null when there is none.</summary>
        protected string ClientIdOf(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            Control found = null;
            for (Control container = NamingContainer; container != null && found == null; container = container.NamingContainer)
                found = container.FindControl(id);
            if (found == null && Page != null)
                found = Page.FindControl(id);
            return found != null && found.Visible ? found.ClientID : null;
        }

        protected abstract string InitScript(string targetClientId);

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // When TargetControlID names no control, this stub registers nothing and raises no
            // error. The toolkit's extenders throw in that case instead. The stub also never
            // checks for a ScriptManager on the page, whereas the toolkit's extenders throw when
            // the page has none.
            string target = ClientIdOf(TargetControlID);
            if (!Visible || target == null)
                return;
            ScriptManager.RegisterClientScriptBlock(this, typeof(ExtenderStandIn), "AjaxStandIn", ClientLibrary, true);
            ScriptManager.RegisterStartupScript(this, typeof(ExtenderStandIn), ClientID, InitScript(target), true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }

        /// <summary>A JavaScript string literal (or null), safe inside a script element.</summary>
        internal static string Js(string value)
        {
            if (value == null)
                return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        internal static string Js(bool value)
        {
            return value ? "true" : "false";
        }

        const string ClientLibrary = @"var AjaxStandIn = AjaxStandIn || (function () {
  function $(id) { return id ? document.getElementById(id) : null; }
  function on(el, ev, fn) { el.addEventListener(ev, fn, false); }
  function below(el, box, fixed) {
    var r = box.getBoundingClientRect();
    el.style.left = (r.left + (fixed ? 0 : window.pageXOffset)) + 'px';
    el.style.top = (r.bottom + (fixed ? 0 : window.pageYOffset)) + 'px';
  }
  function collapsible(o) {
    var panel = $(o.target), img = $(o.image), collapser = $(o.collapse), expander = $(o.expand);
    if (!panel) return;
    function set(collapsed) {
      panel.style.display = collapsed ? 'none' : '';
      var t = collapsed ? o.collapsedText : o.expandedText;
      if (img && t) { img.alt = t; img.title = t; }
    }
    function click(el, fn) {
      if (el) on(el, 'click', function (e) { if (/^(A|INPUT|BUTTON)$/.test(el.tagName)) e.preventDefault(); fn(); });
    }
    set(o.collapsed);
    if (collapser && collapser === expander) click(collapser, function () { set(panel.style.display !== 'none'); });
    else { click(collapser, function () { set(true); }); click(expander, function () { set(false); }); }
  }
  function item(x) {
    var t = String(x), v = t;
    if (t.charAt(0) === '{') {
      try { var p = JSON.parse(t); if (p && p.First !== undefined) { t = String(p.First); v = String(p.Second); } } catch (e) { }
    }
    return { text: t, value: v };
  }
  function autocomplete(o) {
    var box = $(o.target);
    if (!box) return;
    box.setAttribute('autocomplete', 'off');
    var list = document.createElement('ul'), items = [], active = -1, timer = null, asked = null;
    list.style.cssText = 'position:absolute;display:none;z-index:10000;list-style:none;margin:0;padding:0;border:1px solid #888;background:#fff;max-height:16em;overflow:auto;cursor:default';
    document.body.appendChild(list);
    function hide() { list.style.display = 'none'; active = -1; }
    function mark(i) {
      for (var k = 0; k < list.childNodes.length; k++) list.childNodes[k].style.background = k === i ? '#ddd' : '';
      active = i;
    }
    function pick(i) {
      var it = items[i], fn = o.onSelected ? window[o.onSelected] : null;
      if (!it) return;
      box.value = it.text;
      hide();
      if (typeof fn === 'function')
        fn({ get_element: function () { return box; }, get_id: function () { return o.id; } },
           { get_text: function () { return it.text; }, get_value: function () { return it.value; }, get_item: function () { return list.childNodes[i]; } });
    }
    function show(data) {
      items = [];
      list.innerHTML = '';
      for (var i = 0; i < data.length; i++) items.push(item(data[i]));
      if (!items.length) { hide(); return; }
      items.forEach(function (it, i) {
        var li = document.createElement('li');
        li.textContent = it.text;
        li.style.padding = '1px 4px';
        on(li, 'mousedown', function (e) { e.preventDefault(); pick(i); });
        on(li, 'mouseover', function () { mark(i); });
        list.appendChild(li);
      });
      below(list, box, false);
      list.style.minWidth = box.offsetWidth + 'px';
      list.style.display = '';
      active = -1;
    }
    function ask() {
      var prefix = box.value;
      if (prefix.length < o.minLength) { hide(); return; }
      if (prefix === asked && list.style.display !== 'none') return;
      asked = prefix;
      var x = new XMLHttpRequest();
      x.open('POST', (o.path || window.location.pathname) + '/' + o.method, true);
      x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
      x.onreadystatechange = function () {
        if (x.readyState !== 4 || x.status !== 200 || box.value !== prefix) return;
        var r;
        try { r = JSON.parse(x.responseText); } catch (e) { return; }
        var d = r && r.d !== undefined ? r.d : r;
        show(d instanceof Array ? d : []);
      };
      x.send(JSON.stringify({ prefixText: prefix, count: o.count }));
    }
    on(box, 'keydown', function (e) {
      var open = list.style.display !== 'none';
      if (e.keyCode === 40 && open) { mark(Math.min(active + 1, items.length - 1)); e.preventDefault(); }
      else if (e.keyCode === 38 && open) { mark(Math.max(active - 1, 0)); e.preventDefault(); }
      else if (e.keyCode === 13 && open && active >= 0) { pick(active); e.preventDefault(); }
      else if (e.keyCode === 27) hide();
    });
    on(box, 'input', function () { clearTimeout(timer); timer = setTimeout(ask, o.delay); });
    on(box, 'blur', function () { clearTimeout(timer); setTimeout(hide, 200); });
  }
  function popup(o) {
    var box = $(o.target), pop = $(o.popup);
    if (!box || !pop) return;
    pop.style.display = 'none';
    pop.style.position = 'fixed';
    pop.style.zIndex = 10000;
    function show() { pop.style.display = ''; below(pop, box, true); }
    on(box, 'click', show);
    on(box, 'focus', show);
    on(document, 'mousedown', function (e) {
      if (pop.style.display !== 'none' && e.target !== box && !pop.contains(e.target)) pop.style.display = 'none';
    });
  }
  return { collapsible: collapsible, autocomplete: autocomplete, popup: popup };
})();";
    }

    /// <summary>Hides and shows a panel when its collapse/expand control is clicked; starts collapsed
    /// when <see cref="Collapsed"/> is set.</summary>
    public class CollapsiblePanelExtender : ExtenderStandIn
    {
        public string CollapseControlID { get { return Get("CollapseControlID"); } set { ViewState["CollapseControlID"] = value; } }
        public string ExpandControlID { get { return Get("ExpandControlID"); } set { ViewState["ExpandControlID"] = value; } }
        public string ImageControlID { get { return Get("ImageControlID"); } set { ViewState["ImageControlID"] = value; } }
        public string CollapsedText { get { return Get("CollapsedText"); } set { ViewState["CollapsedText"] = value; } }
        public string ExpandedText { get { return Get("ExpandedText"); } set { ViewState["ExpandedText"] = value; } }
        public bool Collapsed { get { return Get("Collapsed", false); } set { ViewState["Collapsed"] = value; } }

        protected override string InitScript(string targetClientId)
        {
            return "AjaxStandIn.collapsible({target:" + Js(targetClientId)
                + ",collapse:" + Js(ClientIdOf(CollapseControlID))
                + ",expand:" + Js(ClientIdOf(ExpandControlID))
                + ",image:" + Js(ClientIdOf(ImageControlID))
                + ",collapsed:" + Js(Collapsed)
                + ",collapsedText:" + Js(CollapsedText)
                + ",expandedText:" + Js(ExpandedText) + "});";
        }
    }

    /// <summary>Suggests completions for a text box from a script service or page method
    /// (POST {"prefixText":..,"count":..} as JSON to ServicePath/ServiceMethod, answer {"d":[...]}).</summary>
    public class AutoCompleteExtender : ExtenderStandIn
    {
        /// <summary>Path of the script service; empty means the current page (a page method).</summary>
        public string ServicePath { get { return Get("ServicePath"); } set { ViewState["ServicePath"] = value; } }
        public string ServiceMethod { get { return Get("ServiceMethod"); } set { ViewState["ServiceMethod"] = value; } }
        public int MinimumPrefixLength { get { return Get("MinimumPrefixLength", 3); } set { ViewState["MinimumPrefixLength"] = value; } }
        public int CompletionSetCount { get { return Get("CompletionSetCount", 10); } set { ViewState["CompletionSetCount"] = value; } }
        /// <summary>Milliseconds to wait after a key before asking the server.</summary>
        public int CompletionInterval { get { return Get("CompletionInterval", 1000); } set { ViewState["CompletionInterval"] = value; } }
        /// <summary>Name of a client function called as fn(sender, args) when an item is picked;
        /// args.get_text() and args.get_value() give the item.</summary>
        public string OnClientItemSelected { get { return Get("OnClientItemSelected"); } set { ViewState["OnClientItemSelected"] = value; } }

        /// <summary>An item whose text and value differ, as the client list reads it.</summary>
        public static string CreateAutoCompleteItem(string text, string value)
        {
            return "{\"First\":" + Js(text) + ",\"Second\":" + Js(value) + "}";
        }

        protected override string InitScript(string targetClientId)
        {
            return "AjaxStandIn.autocomplete({id:" + Js(ClientID)
                + ",target:" + Js(targetClientId)
                + ",path:" + Js(string.IsNullOrEmpty(ServicePath) ? null : ResolveUrl(ServicePath))
                + ",method:" + Js(ServiceMethod)
                + ",minLength:" + MinimumPrefixLength.ToString(CultureInfo.InvariantCulture)
                + ",count:" + CompletionSetCount.ToString(CultureInfo.InvariantCulture)
                + ",delay:" + CompletionInterval.ToString(CultureInfo.InvariantCulture)
                + ",onSelected:" + Js(string.IsNullOrEmpty(OnClientItemSelected) ? null : OnClientItemSelected) + "});";
        }
    }

    /// <summary>Shows the PopupControlID panel under its target when the target is clicked, and
    /// hides it on a click elsewhere.</summary>
    public class PopupControlExtender : ExtenderStandIn
    {
        public string PopupControlID { get { return Get("PopupControlID"); } set { ViewState["PopupControlID"] = value; } }

        protected override string InitScript(string targetClientId)
        {
            return "AjaxStandIn.popup({target:" + Js(targetClientId) + ",popup:" + Js(ClientIdOf(PopupControlID)) + "});";
        }
    }
}
