/*
 * Searches WinForms HtmlElement trees with a caller-supplied predicate: outward from an element
 * toward the body, depth-first down a subtree, or over every descendant, and also lists table
 * rows. FindNearestTag searches sibling subtrees through FindSharrowestTag, and FindNthNearestTag
 * adds a counting predicate on top of FindNearestTag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EcoLibrary
{
	internal static class DomAPI
	{
		/// <summary>
		/// Checks the element itself, then each sibling's subtree depth-first, then repeats from
		/// the parent, stopping at the document body.
		/// </summary>
		public static HtmlElement FindNearestTag(HtmlElement elm, Predicate<HtmlElement> pred)
		{
			if (pred(elm)) {
				return elm;
			}
			if (elm == elm.Document.Body) {
				return null;
			}

			foreach (HtmlElement sib in elm.Parent.Children) {
				if (sib != elm) {
					HtmlElement find = FindSharrowestTag(sib, pred);
					if (find != null) {
						return find;
					}
				}
			}
			return FindNearestTag(elm.Parent, pred);
		}
		public static HtmlElement FindNthNearestTag(HtmlElement elm, Predicate<HtmlElement> pred, int n)
		{
			int i = 0;
			// The captured counter i counts matches in the order they are visited, so n = 2
			// returns the second match; the search starts at elm's parent, and elm's own siblings
			// are not checked.
			return FindNearestTag(elm.Parent, e => ((pred(e)) ? (++i == n) : (false)));
		}
		
		/// <summary>
		/// Pre-order depth-first search; the first match in document order within the subtree is
		/// returned.
		/// </summary>
		public static HtmlElement FindSharrowestTag(HtmlElement elm, Predicate<HtmlElement> pred)
		{
			if (pred(elm)) {
				return elm;
			}
			
			foreach (HtmlElement child in elm.Children) {
				HtmlElement find = FindSharrowestTag(child, pred);
				if (find != null) {
					return find;
				}
			}
			return null;
		}

		/// <summary>
		/// Follows matching elements downward through the first child that continues the chain, and
		/// returns the lowest element reached; the result is null if elm itself does not match.
		/// </summary>
		public static HtmlElement FindDeepestTag(HtmlElement elm, Predicate<HtmlElement> pred)
		{
			if (! pred(elm)) {
				return null;
			}
			
			foreach (HtmlElement child in elm.Children) {
				HtmlElement find = FindDeepestTag(child, pred);
				if (find != null) {
					return find;
				}
			}
			return elm;
		}
		
		public static IEnumerable<HtmlElement> FindAll(HtmlElement elm, Predicate<HtmlElement> pred)
		{
			// elm.All holds every descendant, not just direct children, and elm itself is not
			// tested.
			foreach (HtmlElement child in elm.All) {
				if (pred(child)) {
					yield return child;
				}
			}
			yield break;
		}
		
		// <tr>
		// <tbody> <tr>...
		public static IEnumerable<HtmlElement> GetRows(HtmlElement table)
		{
			// Only direct tr children and tr children of tbody elements are yielded; anything that
			// is not a table yields nothing.
			if (table.TagName.ToLower() != "table") yield break;
			foreach (HtmlElement child in table.Children) {
				if (child.TagName.ToLower() == "tr") {
					yield return child;
				}
				if (child.TagName.ToLower() == "tbody") {
					foreach (HtmlElement subchild in child.Children) {
						if (subchild.TagName.ToLower() == "tr") {
							yield return subchild;
						}
					}
				}
			}
			yield break;
		}
	}
}
