/*
 * Drives the real LoginForm through FormHost, calling its private handlers and reading its private
 * controls by reflection. The tests cover the advanced-panel toggle, settings and the ID list
 * surviving a close and reopen, the wiki menu built from an indented file, a ReadMe that cannot be
 * opened, and a refreshed ID list that keeps the user's order and selection. Each test closes its
 * form with FormHost.Close, which also clears the static Client events the form hooked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EcoLibrary;
using Xunit;

namespace EcoLoginWizard.Tests
{
	public class LoginFormTests
	{
		[Fact]
		public void AdvancedPanelOpensAndCloses()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				var label = FormHost.Get<Label>(form, "lblOpenClose");
				var panel = FormHost.Get<Panel>(form, "pnlAdv");
				var list = FormHost.Get<ListBoxEx>(form, "lstAttrList");
				// Mono scales the form to its own font and may give back a client width one pixel off.
				Assert.InRange(form.ClientSize.Width, label.Right - 1, label.Right);

				// Closed, the form ends at the toggle label; one click widens it to the panel's
				// right edge plus a margin equal to the list's left offset, enables the panel and
				// switches the label image to 1.
				FormHost.Call(form, "lblOpenClose_Click", label, EventArgs.Empty);
				Assert.InRange(form.ClientSize.Width, panel.Right + list.Left - 1, panel.Right + list.Left);
				Assert.True(panel.Enabled);
				Assert.Equal(1, label.ImageIndex);

				// A second click goes back to the narrow width and disables the panel.
				FormHost.Call(form, "lblOpenClose_Click", label, EventArgs.Empty);
				Assert.InRange(form.ClientSize.Width, label.Right - 1, label.Right);
				Assert.False(panel.Enabled);
				FormHost.Close(form);
			}
		}

		[Fact]
		public void ClosedWindowSettingsAreReadByTheNextOne()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				// Values are set straight on the controls and fields; closing the form is the only
				// step between them and the second Open, which must read them back.
				FormHost.Get<CheckBox>(form, "chkDirect").Checked = true;
				FormHost.Get<CheckBox>(form, "chkUpdate").Checked = true;
				FormHost.Get<CheckBox>(form, "chkCmdPreUpdate").Checked = true;
				FormHost.Get<TextBox>(form, "txtCmdPreUpdate").Text = "pre.sh";
				FormHost.Get<TextBox>(form, "txtCmdPostUpdate").Text = "post.sh";
				FormHost.Get<TextBox>(form, "txtCmdPostExecute").Text = "after.sh";
				// The keys must come back in the order added, joined as "F1,LWin" below.
				FormHost.Get<List<Keys>>(form, "_invalidatedKeys").AddRange(new[] { Keys.F1, Keys.LWin });
				// The panel is left open before closing so that its state, image index 1, is
				// checked after reopening as well.
				FormHost.Call(form, "lblOpenClose_Click", FormHost.Get<Label>(form, "lblOpenClose"), EventArgs.Empty);
				FormHost.Close(form);

				form = FormHost.Open();
				Assert.True(FormHost.Get<CheckBox>(form, "chkDirect").Checked);
				Assert.True(FormHost.Get<CheckBox>(form, "chkUpdate").Checked);
				Assert.True(FormHost.Get<CheckBox>(form, "chkCmdPreUpdate").Checked);
				// chkCmdPostUpdate was never checked, so this shows the reopened form restores
				// each option rather than turning all of them on.
				Assert.False(FormHost.Get<CheckBox>(form, "chkCmdPostUpdate").Checked);
				Assert.Equal("pre.sh", FormHost.Get<TextBox>(form, "txtCmdPreUpdate").Text);
				Assert.Equal("post.sh", FormHost.Get<TextBox>(form, "txtCmdPostUpdate").Text);
				Assert.Equal("after.sh", FormHost.Get<TextBox>(form, "txtCmdPostExecute").Text);
				Assert.Equal("F1,LWin", string.Join(",", FormHost.Get<List<Keys>>(form, "_invalidatedKeys")));
				Assert.Equal(1, FormHost.Get<Label>(form, "lblOpenClose").ImageIndex);
				FormHost.Close(form);
			}
		}

		[Fact]
		public void IdListIsSavedAndLoaded()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				var combo = FormHost.Get<ComboBox>(form, "cmbGungHoID");
				var first = new GungHoAccount("alice");
				// This password contains "=", the character that the appended carol=plain-pw line
				// shows separates ID from password, so reading it back whole checks the separator
				// doesn't split it.
				first.Password = "pw=1";
				first.EcoAccounts.Add(new EcoAccount(new[] { "atr1", "Alice One", "1,234", "2026/01/31" }));
				var second = new GungHoAccount("bob");
				second.Password = "pw2";
				second.EcoAccounts.Add(new EcoAccount(new[] { "atr2" }));
				combo.Items.Add(first);
				combo.Items.Add(second);
				// The selected index is checked after reopening too.
				combo.SelectedIndex = 1;
				FormHost.Close(form);

				// Passwords are stored encrypted; a plain one, as older files hold it, is still read.
				Assert.DoesNotContain("pw=1", File.ReadAllText(FormHost.IdListFile));
				Assert.DoesNotContain("pw2", File.ReadAllText(FormHost.IdListFile));
				// The comment, the line with no "=" and the tab-led line after it must add
				// nothing: the tab-led line is not attached to bob, as the single-account assert
				// below shows, while carol=plain-pw adds a third account.
				File.AppendAllText(FormHost.IdListFile, "# comment\nno-equals-sign\n\tlost\tLost\ncarol=plain-pw\n");
				form = FormHost.Open();
				combo = FormHost.Get<ComboBox>(form, "cmbGungHoID");
				// Three accounts: the two saved plus carol.
				Assert.Equal(3, combo.Items.Count);
				Assert.Equal(1, combo.SelectedIndex);
				var alice = (GungHoAccount)combo.Items[0];
				var bob = (GungHoAccount)combo.Items[1];
				Assert.Equal("alice", alice.ID);
				Assert.Equal("pw=1", alice.Password);
				Assert.Equal("pw2", bob.Password);
				Assert.Equal("plain-pw", ((GungHoAccount)combo.Items[2]).Password);
				var atr1 = Assert.Single(alice.EcoAccounts);
				// All four fields of the attraction come back, the comma inside "1,234" included.
				Assert.Equal(new[] { "atr1", "Alice One", "1,234", "2026/01/31" },
					new[] { atr1.ID, atr1.Name, atr1.ShopPoints, atr1.NearestShopPointExpiration });
				Assert.Equal("atr2", Assert.Single(bob.EcoAccounts).ID);
				FormHost.Close(form);
			}
		}

		[Fact]
		public void ReadMeMenuIgnoresAReadMeThatCannotBeOpened()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				// Mono cannot shell-open a document (Win32Exception), as Windows cannot open a missing ReadMe.txt.
				FormHost.Get<SysMenuItem>(form, "_readmeMenu").OnClick();
				// Reaching this line without an exception from OnClick is the whole check.
				FormHost.Close(form);
			}
		}

		[Fact]
		public void WikiMenuFollowsIndentation()
		{
			using (new FormHost()) {
				// Tabs give the depth and a tab-separated second field the tag: Top and Last are
				// top-level, Group holds Child, "----" and Plain, and Grand sits under Child.
				File.WriteAllText(FormHost.WikiShortcutFile,
					"Top\tFrontPage\nGroup\n\tChild\tPage1\n\t\tGrand\thttp://example.jp/\n\t----\n\tPlain\nLast\n");
				var form = FormHost.Open();
				var items = FormHost.Get<PushDownButton>(form, "btnSiteWiki").Items;
				Assert.Equal(new[] { "Top", "Group", "Last" }, new[] { items[0].Text, items[1].Text, items[2].Text });
				Assert.Equal("FrontPage", items[0].Tag);
				// Group has no tag field, so it becomes a submenu holding the lines indented under
				// it.
				var group = ((ToolStripMenuItem)items[1]).DropDownItems;
				Assert.Equal(3, group.Count);
				Assert.Equal("Page1", group[0].Tag);
				// "----" becomes a separator, and Plain, with no tag field, an item with text
				// only.
				Assert.IsType<ToolStripSeparator>(group[1]);
				Assert.Equal("Plain", group[2].Text);
				var grand = Assert.Single(((ToolStripMenuItem)group[0]).DropDownItems.Cast<ToolStripItem>());
				Assert.Equal("http://example.jp/", grand.Tag);
				FormHost.Close(form);
			}
		}

		[Fact]
		public void RefreshKeepsTheUsersOrderAndSelection()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				var list = FormHost.Get<ListBoxEx>(form, "lstAttrList");
				var account = new GungHoAccount("alice");
				// The user's order is c, a, b, each with 0 points; index 1 selects a.
				foreach (var id in new[] { "c", "a", "b" })
					account.EcoAccounts.Add(new EcoAccount(new[] { id, id, "0" }));
				FormHost.Call(form, "InitializeLstAttrList", account);
				list.SelectedIndex = 1;

				// The site lists the IDs in its own order, with one new ID and fresh points.
				account.EcoAccounts.Clear();
				// The refresh comes back as a, b, c, d with 5 points; the list must keep c, a, b,
				// put the new d last, take the new points, and keep index 1 selected.
				foreach (var id in new[] { "a", "b", "c", "d" })
					account.EcoAccounts.Add(new EcoAccount(new AttractionIdData { ID = id, Name = id, ShopPoint = "5",
						NearestShopPointExpiration = (id == "a") ? new DateTime(2027, 1, 31) : DateTime.MinValue }));
				FormHost.Call(form, "InitializeLstAttrList", account);

				var shown = Util.Convert<EcoAccount>(list.Items);
				Assert.Equal(new[] { "c", "a", "b", "d" }, Array.ConvertAll(shown, a => a.ID));
				Assert.All(shown, a => Assert.Equal("5", a.ShopPoints));
				// c's DateTime.MinValue expiry shows as an empty string, while a's shows
				// year/month/day with a two-digit year.
				Assert.Equal("", shown[0].NearestShopPointExpiration);
				Assert.Equal("27/01/31", shown[1].NearestShopPointExpiration);
				Assert.Equal(1, list.SelectedIndex);
				FormHost.Close(form);
			}
		}
	}
}
