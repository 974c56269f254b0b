using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RETTests
{
	/// <summary>
	/// Answers the modal dialogs that the code under test opens, as a person would: a timer on the
	/// test's thread ticks inside the dialog's loop. Answers are taken in order: a file path for the
	/// file dialog, the text of the message box button to click ("OK", "Yes", "No"), or "Close" to
	/// close any other dialog.
	/// </summary>
	public sealed class Dialogs : IDisposable
	{
		private readonly Queue<string> answers;
		private readonly HashSet<Form> handled = new HashSet<Form>();
		private readonly Timer timer = new Timer { Interval = 150 };

		/// <summary>The message of each message box answered.</summary>
		public List<string> Messages { get; } = new List<string>();

		/// <summary>The other dialogs closed.</summary>
		public List<Form> Closed { get; } = new List<Form>();

		public Dialogs(params string[] answers)
		{
			this.answers = new Queue<string>(answers);
			timer.Tick += delegate { timer.Stop(); Answer(); timer.Start(); };
			timer.Start();
		}

		private static IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control d in All(c))
					yield return d;
			}
		}

		private void Answer()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (!form.Modal || handled.Contains(form) || answers.Count == 0)
					continue;
				handled.Add(form);
				string answer = answers.Dequeue();
				ComboBox name = All(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType().Name != "DirComboBox");
				if (name != null)
				{
					name.Text = answer;
					All(form).OfType<Button>().First(b => b.Text == "Open").PerformClick();
					continue;
				}
				if (answer == "Close")
				{
					Closed.Add(form);
					form.Close();
					continue;
				}
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				Messages.Add(text == null ? form.Text : (string)text.GetValue(form));
				All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
			}
		}

		public void Dispose()
		{
			timer.Dispose();
			if (answers.Count > 0)
				throw new InvalidOperationException("Dialogs not shown for: " + string.Join(", ", answers));
		}
	}
}
