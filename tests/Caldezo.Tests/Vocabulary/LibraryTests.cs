/*
 * Builds a small dictionary in a temporary file through the headless application, using
 * VocabularyImport, and checks the Transform jobs on it: whole paradigms, analysis, prefix
 * transforms and lemmas. Most tests run a job, shut down, reopen the file and run the job again
 * with a fresh Transform, so the results must come from what was stored. Forms turns the word
 * lists into one sorted string, which keeps the comparisons independent of result order. Dispose
 * deletes the file.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Runtime;
using Caldezo.Vocabulary;
using Caldezo.Vocabulary.DataModel;
using Caldezo.Vocabulary.Library;
using Xunit;

namespace Caldezo.Tests.Vocabulary
{
	/// <summary>
	/// A new dictionary through the headless Library.Application: attributes Sg/Pl, specifiers NSg/NPl,
	/// the ending transform N1 (NSg "", NPl "s", example "cat") and the statement "dog" of N1.
	/// </summary>
	public class LibraryTests : System.IDisposable
	{
		/// <summary>
		/// Each test gets a fresh file name, which Dispose deletes.
		/// </summary>
		readonly string m_File = Path.Combine(Path.GetTempPath(), "voc-" + Guid.NewGuid().ToString("N") + ".vnn");

		public void Dispose()
		{
			File.Delete(m_File);
		}

		Caldezo.Vocabulary.Library.Application Open()
		{
			// the template ships beside the library (the test runner shadow-copies the library alone)
			return new Caldezo.Vocabulary.Library.Application(m_File, "", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vocabulary.xvnn"));
		}

		Caldezo.Vocabulary.Library.Application NewDictionary()
		{
			Caldezo.Vocabulary.Library.Application app = Open();
			// The import needs m_WMaster, so this check fails early instead of deep inside an
			// import step.
			Assert.NotNull(app.m_WMaster);
			VocabularyImport import = new VocabularyImport(app.MasterContext, app.m_WMaster);
			import.Attribute("Sg", "singular", "number");
			import.Attribute("Pl", "plural", "number");
			import.Specifier("NSg", "Sg");
			import.Specifier("NPl", "Pl");
			import.Transform(false, "N1", "cat", new string[] { "NSg", "" }, new string[] { "NPl", "s" });
			import.Statement("dog", null, "N1");
			return app;
		}

		static string Forms(WordInfo[] infos)
		{
			// Flattens every form of every word into "word:specifier" items sorted ordinally;
			// dogs:NPl and dog:NSg give "dog:NSg dogs:NPl", because ':' sorts before 's'.
			return string.Join(" ", infos.SelectMany(wi => wi.WordFormInfoList.Cast<WordFormInfo>())
				.Select(f => f.Word + ":" + f.SpecifierName).OrderBy(s => s, StringComparer.Ordinal));
		}

		static string Reopened(Caldezo.Vocabulary.Library.Application app, Func<Transform, WordInfo[]> job)
		{
			// Runs the job on a Transform made over the given application, here one that has just
			// reopened the file.
			Transform t = new Transform(app.MasterContext, app.m_WMaster);
			return Forms(job(t));
		}

		[Fact]
		public void TransformWordGivesTheParadigm()
		{
			// before is kept outside the using block so that it can be compared with the reopened
			// result after the first application is shut down.
			string before, after;
			using (var app = NewDictionary())
			{
				Transform t = new Transform(app.MasterContext, app.m_WMaster);
				before = Forms(t.TransformWord("dogs"));
				// An unknown word gives no words at all.
				Assert.Equal("", Forms(t.TransformWord("xyz")));
				// a statement of no model has no forms; a base keeps its brackets
				VocabularyImport import = new VocabularyImport(app.MasterContext, app.m_WMaster);
				import.Statement("owl", null, null);
				import.Statement("ow(l)", null, "N1");
				// owl was stored with no model, so it has no forms, while ow(l) is found with its
				// brackets kept.
				Assert.Equal("", Forms(t.TransformWord("owl")));
				Assert.Equal("ow(l):NSg ow(l)s:NPl", Forms(t.TransformWord("ow(l)s")));
				app.Shutdown();
			}
			// The forms of dogs are dog as NSg and dogs as NPl, from the flexias "" and "s".
			Assert.Equal("dog:NSg dogs:NPl", before);
			using (var app = Open())
			{
				after = Reopened(app, t => t.TransformWord("dogs"));
				app.Shutdown();
			}
			Assert.Equal(before, after);
		}

		[Fact]
		public void MorphologicalAnalysisGivesTheFormsOfTheWord()
		{
			using (var app = NewDictionary())
			{
				Transform t = new Transform(app.MasterContext, app.m_WMaster);
				WordInfo[] infos = t.MorphologicalAnalysisOfWord("cats");
				Assert.Equal("cats:NPl", Forms(infos));
				// The analysis also names the transform that matched and the display name of the
				// form's attribute.
				Assert.Equal("N1", infos[0].EndingTransform);
				WordFormInfo form = (WordFormInfo)infos[0].WordFormInfoList[0];
				Assert.Equal("plural", ((AttributeInfo)form.AttributesList[0]).DisplayName);
				// dogz matches no flexia.
				Assert.Empty(t.MorphologicalAnalysisOfWord("dogz"));
				app.Shutdown();
			}
			using (var app = Open())
			{
				Assert.Equal("cats:NPl", Reopened(app, t => t.MorphologicalAnalysisOfWord("cats")));
				app.Shutdown();
			}
		}

		[Fact]
		public void APrefixTransformGatesTheBaseAfterItsPrefix()
		{
			using (var app = NewDictionary())
			{
				VocabularyImport import = new VocabularyImport(app.MasterContext, app.m_WMaster);
				import.Transform(true, "P1", "", new string[] { "NSg", "" }, new string[] { "NPl", "ge" });
				import.Statement("bar", "P1", "N1");
				Transform t = new Transform(app.MasterContext, app.m_WMaster);
				// gebars splits into the NPl prefix ge, the base bar and the NPl ending s.
				WordInfo[] infos = t.MorphologicalAnalysisOfWord("gebars");
				Assert.Equal("gebars:NPl", Forms(infos));
				Assert.Equal("P1", infos[0].PrefixTransform);
				Assert.Equal("bar:NSg gebars:NPl", Forms(t.TransformWord("gebars")));
				// the plural needs its prefix
				Assert.Empty(t.MorphologicalAnalysisOfWord("bars"));
				app.Shutdown();
			}
		}

		[Fact]
		public void NodeTextIsFilteredToItsSymbols()
		{
			// Parentheses are removed, and a trailing unmatched opening one is dropped as well.
			Assert.Equal("cat", Caldezo.Vocabulary.Desktop.Utilites.FilterNodeText("(c)(a)(t)"));
			Assert.Equal("cat", Caldezo.Vocabulary.Desktop.Utilites.FilterNodeText("(c)(a)(t)("));
		}

		[Fact]
		public void AnAttributeKeepsItsCategories()
		{
			using (var app = NewDictionary())
			{
				ObjectHandle pl = Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "ZlAttributes", "Name", "Pl");
				using (IComposite sg = app.MasterContext.AttachConnector(Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "ZlAttributes", "Name", "Sg")))
				{
					ZlAttribute attribute = (ZlAttribute)sg.Component;
					// Sg records Pl as one of its category attributes.
					attribute.AddHandleToZlCategoryAttributes(pl);
					Assert.Equal(new[] { pl }, attribute.ZlCategoryAttributes);
				}
				app.Shutdown();
			}
		}

		[Fact]
		public void LemmatizeGivesThePrimaryForm()
		{
			using (var app = NewDictionary())
			{
				Transform t = new Transform(app.MasterContext, app.m_WMaster);
				Assert.Equal("dog:NSg", Forms(t.Lemmatize("dogs")));
				Assert.Empty(t.Lemmatize("xyz"));
				app.Shutdown();
			}
			using (var app = Open())
			{
				// cat exists only as the N1 example base, and it still lemmatizes after the
				// reopen.
				Assert.Equal("cat:NSg", Reopened(app, t => t.Lemmatize("cats")));
				app.Shutdown();
			}
		}

		/// <summary>
		/// A stroke on a disposed facade fails, and leaves the engine's lock to the other threads.
		/// </summary>
		[Fact]
		public void AFailedStrokeLeavesTheEngineFree()
		{
			using (var app = NewDictionary())
			{
				LFacade facade = LFacade.CreateInstance(app.MasterContext.Workspace);
				facade.Dispose();
				// The disposed facade throws on both strokes.
				Assert.Throws<NullReferenceException>(() => facade.StrokeRoot());
				Assert.Throws<NullReferenceException>(() => facade.StrokeNode(new ObjectHandle('d'), true));
				// Lemmatizing on another thread would block if a failed stroke had kept the
				// engine's lock; the 30-second wait turns such a hang into a failure.
				Task<string> other = Task.Run(() => Forms(new Transform(app.MasterContext, app.m_WMaster).Lemmatize("dogs")));
				Assert.True(other.Wait(TimeSpan.FromSeconds(30)));
				Assert.Equal("dog:NSg", other.Result);
				app.Shutdown();
			}
		}
	}
}
