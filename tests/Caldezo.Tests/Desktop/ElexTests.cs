/*
 * Drives the Elex commands over two shell sessions. The first compiles typed rules into a new
 * knowledge base file, answers questions and calculates. The second reopens that file through Open
 * and finds the same questions and the last result. Questions and Results read the knowledge base
 * window's controls by name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caldezo.DesktopEngine;
using Caldezo.Expert;
using Xunit;

namespace Caldezo.Tests.Desktop
{
	[Collection("Desktop")]
	public class ElexTests
	{
		/// <summary>
		/// Rules whose outcome the test traces: result comes out 1 only once go holds and d is
		/// answered 1.
		/// </summary>
		const string Rules = "go :- a, not b.\n/* the result */\nout result :- go, d.\n";

		/// <summary>
		/// The question rows of a knowledge base window: description, and its value box.
		/// </summary>
		static Dictionary<string, TextBox> Questions(ElexDatabase database)
		{
			Control panel = DialogAnswers.All(database).First(c => c.Name == "pnlQuestions");
			TextBox[] boxes = panel.Controls.OfType<TextBox>().ToArray();
			// Pairs each read-only description box with the editable box at the same Top; two
			// questions with the same text would make ToDictionary throw.
			return boxes.Where(b => b.ReadOnly).ToDictionary(b => b.Text, b => boxes.First(v => !v.ReadOnly && v.Top == b.Top));
		}

		static Dictionary<string, string> Results(ElexDatabase database)
		{
			ListView results = (ListView)DialogAnswers.All(database).First(c => c.Name == "lvResult");
			// Maps each result's name to the text of its second column.
			return results.Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
		}

		/// <summary>
		/// A new source, typed rules, Compile into a new knowledge base that lists the
		/// questions and results; answers (one left empty), Calculate, results as the rules say;
		/// the saved knowledge base opens again with its questions.
		/// </summary>
		[Fact]
		public void CompileMakesAKnowledgeBaseThatCalculatesItsResults()
		{
			string knowledgeBase = Path.Combine(Shell.TempDirectory(), "rules.vnn");
			Shell.Clean();
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				window.GetCommand("Elex.NewSource").ActivateCommand(false);
				SourceEditor editor = Assert.Single(window.MdiChildren.OfType<SourceEditor>());
				// Only with the editor active is Compile enabled and Calculate disabled.
				window.ActiveComponent = editor;
				Assert.True(window.GetCommand("Elex.Compile").Enabled);
				Assert.False(window.GetCommand("Elex.Calculate").Enabled);

				editor.SourceText = Rules;
				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.NewDatabase(knowledgeBase)))
				{
					window.GetCommand("Elex.Compile").ActivateCommand(false);
					// The only dialog Compile may open is Create Database, answered with the temp
					// file path.
					Assert.Equal(new[] { "Create Database" }, answers.Captions);
					Assert.Empty(answers.Unexpected);
				}
				ElexDatabase database = Assert.Single(window.MdiChildren.OfType<ElexDatabase>());
				Dictionary<string, TextBox> questions = Questions(database);
				Assert.Equal(new[] { "a", "b", "d", "go" }, questions.Keys.OrderBy(k => k));
				Assert.False(questions["go"].Enabled);
				Assert.Equal("0", Results(database)["result"]);

				window.ActiveComponent = database;
				Assert.False(window.GetCommand("Elex.Compile").Enabled);
				Assert.True(window.GetCommand("Elex.Calculate").Enabled);
				// Worked case: a=1, b=-1, d empty gives go 1, d shown as 0, result 0.
				questions["a"].Text = "1";
				questions["b"].Text = "-1";
				window.GetCommand("Elex.Calculate").ActivateCommand(false);
				Assert.Equal("0", Results(database)["result"]);
				Assert.Equal("1", questions["go"].Text);
				Assert.Equal("0", questions["d"].Text);

				// With go still 1, answering d=1 turns result to 1.
				questions["d"].Text = "1";
				window.GetCommand("Elex.Calculate").ActivateCommand(false);
				Assert.Equal("1", Results(database)["result"]);
				database.Close();
				Shell.Close();
			});

			// The reopened file must still give result 1, the last calculation of the first
			// session.
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				using (new DialogAnswers(DialogAnswers.OpenFile(knowledgeBase, "Caldezo Database files (*.vnn)")))
					window.GetCommand("Open").ActivateCommand(false);
				ElexDatabase database = Assert.Single(window.MdiChildren.OfType<ElexDatabase>());
				Assert.Equal(new[] { "a", "b", "d", "go" }, Questions(database).Keys.OrderBy(k => k));
				Assert.Equal("1", Results(database)["result"]);
				Shell.Close();
			});
		}
	}
}
