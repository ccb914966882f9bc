// DOM classes of the browser-engine stand-in (stubs/browser; see WebBrowser.cs): HtmlAgilityPack
// nodes behind the interfaces that Mono's HtmlDocument and HtmlElement call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	/// <summary>The INode members that no caller reaches here.</summary>
	internal abstract class Node : INode
	{
		public virtual IDocument Owner { get { throw new NotSupportedException(); } }
		public virtual INode Parent { get { throw new NotSupportedException(); } }
		public INode InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
		public INode ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
		public INode RemoveChild(INode child) { throw new NotSupportedException(); }
		public INode AppendChild(INode child) { throw new NotSupportedException(); }
		public void FireEvent(string eventName) { throw new NotSupportedException(); }
		public void AttachEventHandler(string eventName, EventHandler handler) { throw new NotSupportedException(); }
		public void DetachEventHandler(string eventName, EventHandler handler) { throw new NotSupportedException(); }
		public void AttachEventHandler(string eventName, Delegate handler) { throw new NotSupportedException(); }
		public void DetachEventHandler(string eventName, Delegate handler) { throw new NotSupportedException(); }
		public IAttributeCollection Attributes { get { throw new NotSupportedException(); } }
		public INodeList ChildNodes { get { throw new NotSupportedException(); } }
		public INode FirstChild { get { throw new NotSupportedException(); } }
		public INode LastChild { get { throw new NotSupportedException(); } }
		public string LocalName { get { throw new NotSupportedException(); } }
		public INode Next { get { throw new NotSupportedException(); } }
		public INode Previous { get { throw new NotSupportedException(); } }
		public abstract NodeType Type { get; }
		public string Value { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IntPtr AccessibleObject { get { throw new NotSupportedException(); } }
#pragma warning disable 0067
		public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnFocus, OnBlur;
#pragma warning restore 0067
	}

	internal class Document : Node, IDocument
	{
		private readonly WebBrowser m_browser;
		private readonly HtmlDocument m_html = new HtmlDocument();
		private readonly string m_url;

		public Document(WebBrowser browser, string url, string html)
		{
			m_browser = browser;
			m_url = url;
			m_html.LoadHtml(html);
		}

		/// <summary>
		/// The element whose Owner was read last: HtmlElement.InvokeMember reaches the engine only as
		/// element.Owner.InvokeScript("eval ('name()');").
		/// </summary>
		internal Element Target { get; set; }

		public override IDocument Owner { get { return this; } }
		public override NodeType Type { get { return NodeType.Document; } }
		public string Url { get { return m_url; } }
		public IElement Body { get { return Wrap(m_html.DocumentNode.SelectSingleNode("//body")); } }
		public IElement DocumentElement { get { return Wrap(m_html.DocumentNode.SelectSingleNode("/html")); } }
		public string Title
		{
			get {
				HtmlNode title = m_html.DocumentNode.SelectSingleNode("//title");
				return (title == null) ? "" : HtmlEntity.DeEntitize(title.InnerText);
			}
			set { throw new NotSupportedException(); }
		}

		public IElement GetElementById(string id)
		{
			return Wrap(m_html.GetElementbyId(id));
		}

		public IElementCollection GetElementsByTagName(string id)
		{
			// This stub returns a snapshot list, unlike the DOM, whose getElementsByTagName
			// collection is live.
			return new ElementCollection(m_html.DocumentNode.Descendants(id.ToLowerInvariant()).Select(Wrap));
		}

		public string InvokeScript(string script)
		{
			// This stub ignores every script except this exact click call and always returns an
			// empty string, unlike a browser engine, which evaluates any script.
			if (script == "eval ('click()');" && Target != null)
				Target.Click();
			return "";
		}

		internal Element Wrap(HtmlNode node)
		{
			return (node == null || node.NodeType != HtmlNodeType.Element) ? null : new Element(this, node);
		}

		/// <summary>Sends the form that holds the clicked submit input, with its fields, as the browser would.</summary>
		internal void Submit(HtmlNode submit)
		{
			HtmlNode form = submit.Ancestors("form").FirstOrDefault();
			if (form == null)
				return;
			var fields = new List<string>();
			// Only input elements are sent here, including disabled ones, and a checked checkbox
			// without a value sends an empty value; a browser also sends select, textarea and a
			// clicked button element, skips disabled controls and sends "on" for such a checkbox.
			foreach (HtmlNode input in form.Descendants("input")) {
				string name = input.GetAttributeValue("name", "");
				string type = input.GetAttributeValue("type", "text").ToLowerInvariant();
				bool button = (type == "submit" || type == "button" || type == "image" || type == "reset");
				bool unchecked_ = ((type == "checkbox" || type == "radio") && input.Attributes["checked"] == null);
				if (name == "" || (button && input != submit) || unchecked_)
					continue;
				// EscapeDataString writes a space as %20, whereas browsers encode form data with a
				// plus sign.
				fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(HtmlEntity.DeEntitize(input.GetAttributeValue("value", ""))));
			}
			string body = string.Join("&", fields);
			string action = new Uri(new Uri(m_url), HtmlEntity.DeEntitize(form.GetAttributeValue("action", ""))).ToString();
			if (form.GetAttributeValue("method", "get").ToLowerInvariant() == "post")
				m_browser.Go(action, "POST", body);
			else
				m_browser.Go(action.Split('?')[0] + "?" + body, "GET", null);
		}

		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return m_html.GetHashCode(); }

		public IAttribute CreateAttribute(string name) { throw new NotSupportedException(); }
		public IElement CreateElement(string tagName) { throw new NotSupportedException(); }
		public IElement GetElement(int x, int y) { throw new NotSupportedException(); }
		public void Write(string text) { throw new NotSupportedException(); }
		public IElement Active { get { throw new NotSupportedException(); } }
		public string ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IElementCollection Anchors { get { throw new NotSupportedException(); } }
		public IElementCollection Applets { get { throw new NotSupportedException(); } }
		public string Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public string BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		/// <summary>
		/// This stub always reports utf-8, whatever charset the page declares.
		/// </summary>
		public string Charset { get { return "utf-8"; } set { throw new NotSupportedException(); } }
		public string Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IDocumentType DocType { get { return null; } }
		public string Domain { get { return new Uri(m_url).Host; } }
		public string ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IElementCollection Forms { get { return GetElementsByTagName("form"); } }
		public IElementCollection Images { get { return GetElementsByTagName("img"); } }
		public IDOMImplementation Implementation { get { throw new NotSupportedException(); } }
		public string LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IElementCollection Links { get { return GetElementsByTagName("a"); } }
		public IStylesheetList Stylesheets { get { throw new NotSupportedException(); } }
		public string VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public IWindow Window { get { throw new NotSupportedException(); } }
#pragma warning disable 0067
		public event EventHandler LoadStopped;
#pragma warning restore 0067
	}

	internal class Element : Node, IElement
	{
		private readonly Document m_document;
		private readonly HtmlNode m_node;

		public Element(Document document, HtmlNode node)
		{
			m_document = document;
			m_node = node;
		}

		public override IDocument Owner
		{
			get {
				// Reading Owner here records this element as the click target, a side effect that
				// the DOM ownerDocument property does not have.
				m_document.Target = this;
				return m_document;
			}
		}
		public override INode Parent { get { return m_document.Wrap(m_node.ParentNode); } }
		public override NodeType Type { get { return NodeType.Element; } }
		public string TagName { get { return m_node.Name.ToUpperInvariant(); } }
		public IElementCollection Children { get { return new ElementCollection(m_node.ChildNodes.Select(m_document.Wrap).Where(e => e != null)); } }
		public IElementCollection All { get { return new ElementCollection(m_node.Descendants().Select(m_document.Wrap).Where(e => e != null)); } }
		public string InnerText
		{
			get { return HtmlEntity.DeEntitize(m_node.InnerText); }
			set { throw new NotSupportedException(); }
		}
		public string InnerHTML { get { return m_node.InnerHtml; } set { throw new NotSupportedException(); } }
		public string OuterHTML { get { return m_node.OuterHtml; } set { throw new NotSupportedException(); } }

		public bool HasAttribute(string name) { return m_node.Attributes[name] != null; }
		public string GetAttribute(string name) { return HtmlEntity.DeEntitize(m_node.GetAttributeValue(name, "")); }
		public void SetAttribute(string name, string value) { m_node.SetAttributeValue(name, value); }
		public IElementCollection GetElementsByTagName(string id)
		{
			return new ElementCollection(m_node.Descendants(id.ToLowerInvariant()).Select(m_document.Wrap));
		}

		/// <summary>A click: a submit input sends its form.</summary>
		internal void Click()
		{
			string type = m_node.GetAttributeValue("type", "").ToLowerInvariant();
			// Here a button with no type attribute does not submit, though its default type in
			// HTML is submit, and clicking a link does nothing.
			if ((m_node.Name == "input" || m_node.Name == "button") && type == "submit")
				m_document.Submit(m_node);
		}

		public override bool Equals(object obj)
		{
			var other = obj as Element;
			return other != null && other.m_node == m_node;
		}
		public override int GetHashCode() { return m_node.GetHashCode(); }

		public IElement AppendChild(IElement child) { throw new NotSupportedException(); }
		public void Blur() { throw new NotSupportedException(); }
		public void Focus() { throw new NotSupportedException(); }
		public void ScrollIntoView(bool alignWithTop) { throw new NotSupportedException(); }
		public int ClientWidth { get { throw new NotSupportedException(); } }
		public int ClientHeight { get { throw new NotSupportedException(); } }
		public int ScrollHeight { get { throw new NotSupportedException(); } }
		public int ScrollWidth { get { throw new NotSupportedException(); } }
		public int ScrollLeft { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public int ScrollTop { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public int OffsetHeight { get { throw new NotSupportedException(); } }
		public int OffsetWidth { get { throw new NotSupportedException(); } }
		public int OffsetLeft { get { throw new NotSupportedException(); } }
		public int OffsetTop { get { throw new NotSupportedException(); } }
		public IElement OffsetParent { get { throw new NotSupportedException(); } }
		public string OuterText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public string Style { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public int TabIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public bool Disabled { get { return m_node.Attributes["disabled"] != null; } set { throw new NotSupportedException(); } }
		public Stream ContentStream { get { throw new NotSupportedException(); } }
	}

	/// <summary>A read-only list of elements.</summary>
	internal class ElementCollection : IElementCollection
	{
		private readonly List<IElement> m_items;

		public ElementCollection(IEnumerable<IElement> items)
		{
			m_items = items.ToList();
		}

		public IElement this[int index] { get { return m_items[index]; } set { throw new NotSupportedException(); } }
		INode INodeList.this[int index] { get { return m_items[index]; } set { throw new NotSupportedException(); } }
		object IList.this[int index] { get { return m_items[index]; } set { throw new NotSupportedException(); } }
		public int Count { get { return m_items.Count; } }
		public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
		public bool Contains(object value) { return m_items.Contains(value as IElement); }
		public int IndexOf(object value) { return m_items.IndexOf(value as IElement); }
		public void CopyTo(Array array, int index) { ((ICollection)m_items).CopyTo(array, index); }
		public bool IsReadOnly { get { return true; } }
		public bool IsFixedSize { get { return true; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public int Add(object value) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		public void Insert(int index, object value) { throw new NotSupportedException(); }
		public void Remove(object value) { throw new NotSupportedException(); }
		public void RemoveAt(int index) { throw new NotSupportedException(); }
		public override int GetHashCode() { return m_items.GetHashCode(); }
	}
}
