using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EcoLibrary;

namespace EcoLoginWizard.Tests
{
	/// <summary>
	/// Creates the real LoginForm and reaches its private members. LoginForm keeps idlist.txt and
	/// wiki_sc.txt beside the program's assembly; they are removed before and after each test.
	/// </summary>
	internal sealed class FormHost : IDisposable
	{
		public static readonly string Folder = Path.GetDirectoryName(typeof(LoginForm).Assembly.Location);
		public static readonly string IdListFile = Path.Combine(Folder, "idlist.txt");
		public static readonly string WikiShortcutFile = Path.Combine(Folder, "wiki_sc.txt");

		public FormHost()
		{
			File.Delete(IdListFile);
			File.Delete(WikiShortcutFile);
			// Every setting back to its default (Mono's Reset keeps the saved values).
			var settings = Properties.Settings.Default;
			foreach (SettingsProperty property in settings.Properties)
				settings[property.Name] = new SettingsPropertyValue(property).PropertyValue;
		}

		public static LoginForm Open()
		{
			var form = new LoginForm("", "", "");
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static void Close(LoginForm form)
		{
			form.Close();
			Application.DoEvents();
			form.Dispose();
			// LoginForm hooks Client's static events for the program's lifetime; a closed test form
			// must not answer the launches of later tests.
			foreach (string name in new[] { "LauncherInitializing", "LauncherStarted", "LauncherTerminated", "ClientStarted", "ClientTerminated" })
				typeof(Client).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).Invoke(target, args);
		}

		public void Dispose()
		{
			File.Delete(IdListFile);
			File.Delete(WikiShortcutFile);
		}
	}
}
