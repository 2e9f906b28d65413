/*
 * Console entry point for an expert-system knowledge base. It turns a mode switch and file paths
 * into one operation: compile, load values, run, or export. It checks the knowledge base file
 * first, then starts the Application host with that file as its database and registers the runtime
 * kinds. It then opens a KnowledgeBase bound to the master workspace and compiles source text,
 * loads CSV values, calculates, or writes semicolon-separated node values. Shutdown and Dispose
 * run in a finally block once the host is initialised.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

using Caldezo;
using Caldezo.Data;
using Caldezo.Elex;
using Caldezo.Elex.Specialized;
using Caldezo.Specialized;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;

namespace Caldezo.Expert.Console
{
  class Program
  {
    private static void ShowCopy()
    {
      string copy =
@"TorbeNia Caldezo Elex Expert System Version 2.0
Copyright (C) TorbeNia 2000-2009. All rights reserved.";

      System.Console.WriteLine(copy);
    }

    private static void ShowHelp()
    {
      string help =
@"
        -c    Compile knowledge base,
        -lv   Load values into knowledge base,
        -r    Run reasoning engine,
        -so   Save outputs,
        -sh   Save hiddens,
        -si   Save inputs";

      System.Console.WriteLine(help);
    }

    [STAThread]
    static void Main(string[] args)
    {
      ShowCopy();

      // With no arguments only the banner and help are shown.
      if (args == null || args.Length < 1)
      {
        ShowHelp();
        return;
      }

      string kb_file = string.Empty;
      string data_file = string.Empty;
      // Mode stays "error" when the switch is unknown or the argument count is wrong, and the
      // second switch then shows help; for example "-c kb.db" has two arguments instead of three
      // and ends in help.
      string mode = "error";

      // Lower-casing lets "-C", "-c" and "/c" select the same mode.
      switch (args[0].ToLower())
      {
        case "-lv":
        case "/lv":
        {
          if (args.Length != 3)
            break;

          kb_file = args[1];
          data_file = args[2];
          mode = "load_values";

          break;
        }
        case "-c":
        case "/c":
        {
          if (args.Length != 3)
            break;

          kb_file = args[1];
          data_file = args[2];
          mode = "compile";

          break;
        }
        case "-r":
        case "/r":
        {
          // Run reads no data file, so it takes exactly the switch and the knowledge base path.
          if (args.Length != 2)
            break;

          kb_file = args[1];
          data_file = string.Empty;
          mode = "run";

          break;
        }
        case "-si":
        case "/si":
        {
          if (args.Length != 3)
            break;

          kb_file = args[1];
          data_file = args[2];
          mode = "save_inputs";

          break;
        }
        case "-sh":
        case "/sh":
        {
          if (args.Length != 3)
            break;

          kb_file = args[1];
          data_file = args[2];
          mode = "save_hiddens";

          break;
        }
        case "-so":
        case "/so":
        {
          if (args.Length == 3)
          {
            kb_file = args[1];
            data_file = args[2];
            mode = "save_outputs";
          }

          break;
        }
      }

      switch (mode)
      {
        case "compile":
        {
          // Compile removes any existing knowledge base file so the database is built fresh from
          // the source text.
          if (File.Exists(kb_file))
            File.Delete(kb_file);

          break;
        }
        case "run":
        case "load_values":
        case "save_inputs":
        case "save_hiddens":
        case "save_outputs":
        {
          // Every other mode needs an existing knowledge base; this throws before the host is
          // created, so the finally block below is not reached.
          if (!File.Exists(kb_file))
            throw new FileNotFoundException("Elex Knowledge Base not found", kb_file);

          break;
        }
        default:
        {
          ShowHelp();
          return;
        }
      }

      Application context = new Application();
      context.MasterContextDomainName = Caldezo.Elex.Specialized.Concepts.CaldezoExpertElexDomainName;
      // kb_file becomes the DatabaseFileName that Application's context factory combines with the
      // current directory.
      context.DatabaseFileName = kb_file;
      Application.Instance = context;
      context.Initialize();

      Caldezo.Runtime.Extension.KernelObjectKindId.Register();

      try
      {
        using (KnowledgeBase kb = new KnowledgeBase())
        {
          ((IComponent)kb).SetConnector(SerializeDirection.ToAll, new SurrogateComposite(context.MasterContext.Workspace));
          kb.RefreshCache();

          switch (mode)
          {
            case "load_values":
            {
              // Encoding.Default is the system's default encoding, and export files are written
              // with the same encoding.
              using (StreamReader reader = new StreamReader(data_file, Encoding.Default))
              {
                string csv_text = reader.ReadToEnd();
                LoadInputs(kb, csv_text);
              }

              break;
            }
            case "compile":
            {
              using (StreamReader reader = new StreamReader(data_file, Encoding.Default))
              {
                string text = reader.ReadToEnd();
                kb.Compile(text);
              }

              break;
            }
            case "run":
            {
              kb.Calculate();
              break;
            }
            case "save_inputs":
            case "save_hiddens":
            case "save_outputs":
            {
              StringBuilder sb = new StringBuilder();

              // The same method serves inputs and hiddens; the bool picks nodes without or with
              // precedents.
              if ("save_inputs"  == mode)
              {
                SaveInputs(kb, sb, true);
              }

              if ("save_hiddens" == mode)
              {
                SaveInputs(kb, sb, false);
              }

              if ("save_outputs" == mode)
              {
                SaveOutputs(kb, sb);
              }

              // FileMode.Create overwrites an existing output file.
              using (FileStream stream = new FileStream(data_file, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
              using (StreamWriter writer = new StreamWriter(stream, Encoding.Default))
              {
                writer.Write(sb.ToString());
              }

              break;
            }
          }
        }
      }
      finally
      {
        // This runs even when compiling, loading or calculating throws.
        context.Shutdown();
        context.Dispose();
      }
    }

    /// <summary>
    /// With inputs true this writes nodes without precedents (inputs); with false, nodes that have
    /// precedents (hiddens). Nodes marked "layer" or "out" are always skipped.
    /// </summary>
    public static void SaveInputs(KnowledgeBase kb, StringBuilder sb, bool inputs)
    {
      // Each row is written as description, value and a trailing semicolon.
      sb.Append("Description;Value" + System.Environment.NewLine);

      for (int index = 0; index < kb.ElexNodesView.Count; index++)
      {
        ComponentItemView nodeView = kb.ElexNodesView[index];

        string properties = Convert.ToString(nodeView["CustomProperties"]);

        if ("layer".Equals(properties) || "out".Equals(properties))
          continue;

        // The precedents view is disposed after each node.
        using (VectorView preList = nodeView["Precedents"] as VectorView)
        {
          // A node is kept when "has no precedents" equals inputs: with inputs true, a node with
          // zero precedents gives true != true, which is false, so it is written.
          if ((preList == null || 0 == preList.Count) != inputs)
            continue;

          string description = Convert.ToString(nodeView[KnownNames.Description]);
          int value = kb.GetNodeValue(nodeView);
          sb.Append(description + ";" + value + ";" + System.Environment.NewLine);
        }
      }
    }

    public static void SaveOutputs(KnowledgeBase kb, StringBuilder sb)
    {
      sb.Append("Description;Value" + System.Environment.NewLine);

      for (int index = 0; index < kb.ElexNodesView.Count; index++)
      {
        ComponentItemView nodeView = kb.ElexNodesView[index];

        // Only a CustomProperties value equal to the string "out" is exported.
        if (!"out".Equals(nodeView["CustomProperties"]))
          continue;

        string description = Convert.ToString(nodeView[KnownNames.Description]);
        int value = kb.GetNodeValue(nodeView);
        sb.Append(description + ";" + value + ";" + System.Environment.NewLine);

      }
    }

    public static void LoadInputs(KnowledgeBase kb, string text)
    {
      // Nodes are indexed by description, so two nodes with the same description make
      // Hashtable.Add throw.
      Hashtable hash = new Hashtable();

      int index;
      for (index = 0; index < kb.ElexNodesView.Count; index++)
      {
        ComponentItemView nodeView = kb.ElexNodesView[index];

        string description = Convert.ToString(nodeView[KnownNames.Description]);
        hash.Add(description, nodeView);
      }

      int descriptionIndex = -1;
      int valueIndex = -1;
      bool header = true;

      // Splitting on each newline character separately turns CRLF text into an extra empty entry
      // between lines. With Description in the first column, such an entry finds no node and is
      // skipped, unless a node has an empty description.
      foreach (string line in text.Split(System.Environment.NewLine.ToCharArray()))
      {
        string[] pieces = line.Split(new char[] { ';' });

        // The first line is the header; the Description and Value columns are found by
        // case-insensitive name and may appear in any order.
        if (header)
        {
          for (int pieceIndex = 0; pieceIndex < pieces.Length; pieceIndex++)
          {
            string lower = pieces[pieceIndex].ToLower();

            if (lower == "description")
            {
              descriptionIndex = pieceIndex;
            }

            if (lower == "value")
            {
              valueIndex = pieceIndex;
            }
          }

          header = false;
          continue;
        }

        // Rows whose description matches no node are ignored.
        ComponentItemView nodeView = hash[pieces[descriptionIndex]] as ComponentItemView;

        if (nodeView == null)
          continue;

        // int.Parse throws on a non-integer value such as "3.5". Values already set on earlier
        // rows stay applied.
        int value = int.Parse(pieces[valueIndex]);
        kb.SetNodeValue(nodeView, value);
      }
    }
  }
}
