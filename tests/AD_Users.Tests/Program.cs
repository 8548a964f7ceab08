using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AD_Users;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AD_Users.Tests
{
	/// <summary>
	/// Starts the program's windows as Main does, reaches their private members, and answers the
	/// modal dialogs that they open.
	/// </summary>
	public static class Program
	{
		public static FormMain Start(params string[] args)
		{
			// Main runs from the output folder, where gui.xml lies.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			FormMain form = new FormMain(args);
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static object Get(object target, string name)
		{
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			object value = field.GetValue(target);
			Control control = value as Control;
			return control != null ? control.Text : value;
		}

		public static T Control<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		public static object Call(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			try
			{
				return method.Invoke(target is Type ? null : target, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Runs the action; each modal window it opens is handed to answer, then closed. Gives
		/// the captions of those windows.
		/// </summary>
		public static List<string> Answering(Action action, Action<Form> answer = null)
		{
			List<string> captions = new List<string>();
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form form in new List<Form>(EnumerateForms()))
				{
					if (!form.Modal || !form.Visible)
						continue;
					captions.Add(form.Text);
					if (answer != null)
						answer(form);
					if (form.Visible)
						form.Close();
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return captions;
		}

		private static IEnumerable<Form> EnumerateForms()
		{
			foreach (Form form in Application.OpenForms)
				yield return form;
		}
	}
}
