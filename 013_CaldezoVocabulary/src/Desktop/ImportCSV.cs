/*
 * Imports semicolon-separated text files into domain tables: generic tables, specifiers,
 * transforms and statements (a word base linked to a prefix and/or ending transform). Each CSV
 * import splits the file into lines, treats the first line as field names, resolves an attribute
 * handle per column, then adds one item per data line through FillAttributes and AttributeValue.
 * Transform import groups consecutive rows with the same Name into one transform and reuses any
 * stored or already created transform with the same TransformSignature; for ending transforms,
 * CreateTransform also adds a statement. When a transform is reused, CreateTransform records its
 * stored name in htTransformMap, and ImportZlStatements later uses that map to rename section
 * headers. Statements are keyed the same way by IndexStatement for stored items and by
 * CreateStatement for new ones, so a shared hash table blocks duplicates.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using Caldezo;
using Caldezo.Data;
using Caldezo.Reflection;
using Caldezo.Collections.Specialized;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Vocabulary;
using static Caldezo.Vocabulary.Concepts;
using Caldezo.Windows.Forms;
using Caldezo.Runtime;

namespace Caldezo.Vocabulary.Desktop 
{
  /// <summary>
  /// Holds the context and ISemiotics used for every view, lookup and string value, plus two pieces
  /// of state that outlive a single call: htTransformMap and m_PrimaryRow. Header renaming in
  /// ImportZlStatements only has an effect if ImportZlTransforms ran earlier on the same instance.
  /// </summary>
  public class ImportCSV
  {
    /// <summary>
    /// Source of table views, name-to-handle lookups, new sequence handles and connectors to stored
    /// items.
    /// </summary>
    private DomainContext m_DomainContext;
    /// <summary>
    /// Passed to AttachStringQuoted to create text values; IndexStatement also checks whether it is
    /// an HFacade to read statement text.
    /// </summary>
    private ISemiotics m_WMaster;
    /// <summary>
    /// Maps a transform name read from a transforms file to the Name of an already stored transform
    /// with the same signature. CreateTransform fills it with Add, so a name mapped twice raises an
    /// exception.
    /// </summary>
    private Hashtable htTransformMap;
    // the main row of the rows read so far (the one with Ordinal 0)
    private ObjectHandle m_PrimaryRow;

    /// <summary>
    /// Only stores the collaborators and creates an empty rename map; no file or table is touched
    /// here.
    /// </summary>
    public ImportCSV(DomainContext DomainContext, ISemiotics WMaster)
    { m_DomainContext = DomainContext;
      m_WMaster = WMaster;
      htTransformMap = new Hashtable();
    }

    /// <summary>
    /// Adds one item to TableName per non-empty data line. When DupleTableName is non-empty, each
    /// new item is also engaged into that table's view and its Name lookup is refreshed there.
    /// </summary>
    public void ImportData(string TableName, FileInfo fi, string DupleTableName)
    {  char[] LineSpliter = new char[2] { System.Convert.ToChar(13), System.Convert.ToChar(10) };
      try
      {
        string[] Lines;//Массив строк-записей
        // CR and LF are separators on their own, so a CRLF file yields an empty entry between
        // rows. Example: "a;b\r\n1;2" gives ["a;b", "", "1;2"], and the empty entry is skipped
        // below.
        Lines = fi.FileText.Split(LineSpliter);//разбили строки файла
        string[] FieldsNameInCSV;//массив имен полей в первой строке файла
        char[] FieldSpliter = { ';' };//разделитель
        // The first line is the header; Split always returns at least one element, so an empty
        // file yields one empty field name and no data rows.
        FieldsNameInCSV = Lines[0].Split(FieldSpliter);//разбили строку названий на массив

        ObjectHandle[] ohAttributes = new ObjectHandle[FieldsNameInCSV.Length];//массив атрибутов таблицы
        for (int i = 0; i < FieldsNameInCSV.Length; i++)
        {
          // Columns listed in FieldsInfo resolve through their configured attribute name, others
          // by their own trimmed header text. ResolveHandle may give ObjectHandle.Null, and
          // FillAttributes then ignores that column for scalar values.
          if (fi.FieldsInfo.Contains(FieldsNameInCSV[i].Trim(), FindFieldContains.FieldNameInCSV) == false)
            ohAttributes[i] = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", FieldsNameInCSV[i].Trim());
          else
          { string NewName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[i].Trim());
            ohAttributes[i] = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", NewName);
          }
        }
        TableView viewR;
        // The target view lives for the whole loop; the duple view is opened and disposed once per
        // row in the finally block below.
        using (viewR = Caldezo.Management.Utilites.GetView(m_DomainContext, TableName))
        { for (int i = 1; i < Lines.Length; i++)//по строкам
          {//добавляем строки с проверкой на дублирование
            // Only exactly empty strings are skipped; a line of spaces is still imported as an
            // item with blank values.
            if (Lines[i] != "")//если строки не пусты
            { string[] AttrsVal;
              string NoteStr = Lines[i];//выделили строку с данными для вставки
              AttrsVal = NoteStr.Split(FieldSpliter);//получили массив с значениями  атрибутов
              // The item is added before its values are set; FillAttributes handles its own
              // exceptions, so a row that fails part way still leaves a partly filled item.
              ComponentItemView item = viewR.AddNew();
              // FillAttributes walks the values of this line, not the header; a line with more
              // values than header names fails inside FillAttributes and is reported there.
              FillAttributes(fi, item, TableName, FieldsNameInCSV, ohAttributes, AttrsVal);//Заполняем атрибуты текущей строки
              if (DupleTableName != "")
              { TableView viewD = Caldezo.Management.Utilites.GetView(m_DomainContext, DupleTableName);
                try
                { //экземпляры в дуплах
                  // Connects the new item, by its handle, to the duple table, then refreshes that
                  // table's Name lookup so the item can be resolved by name afterwards.
                  viewD.EngageConnector(item.ObjectHandle, item.GetComposite());
                  Caldezo.Management.Utilites.RefreshHandle(m_DomainContext, DupleTableName, "Name", item.ObjectHandle);
                }
                finally
                {   if (viewD != null)
                      viewD.Dispose();
                }
              }
            }
          }//for по строкам
        }//using viewR
      }
      catch (Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
    }//ImportData
	
    /// <summary>
    /// Same flow as ImportData with the table fixed to ZlSpecifiers, and every specifier is also
    /// always placed in Attributes. That is why CreateTransform can later resolve specifier names
    /// through the Attributes table.
    /// </summary>
    public  void ImportZlSpecifiers(FileInfo fi)
    { char[] LineSpliter = new char[2] { System.Convert.ToChar(13), System.Convert.ToChar(10) };
      try
      { string[] Lines;//Массив строк-записей
        Lines = fi.FileText.Split(LineSpliter);//разбили строки файла
        string[] FieldsNameInCSV;//массив имен полей в первой строке файла
        char[] FieldSpliter = { ';' };//разделитель
        FieldsNameInCSV = Lines[0].Split(FieldSpliter);//разбили строку названий на массив

        ObjectHandle[] ohAttributes = new ObjectHandle[FieldsNameInCSV.Length];//массив атрибутов таблицы
        for (int i = 0; i < FieldsNameInCSV.Length; i++)
        {
          if (fi.FieldsInfo.Contains(FieldsNameInCSV[i].Trim(), FindFieldContains.FieldNameInCSV) == false)
            ohAttributes[i] = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", FieldsNameInCSV[i].Trim());
          else
          { string NewName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[i].Trim());
            ohAttributes[i] = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", NewName);
          }
        }

        TableView viewR;
        using (viewR = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlSpecifiers"))
        { for (int i = 1; i < Lines.Length; i++)//по строкам
          {//добавляем строки с проверкой на дублирование
            if (Lines[i] != "")//если строки не пусты
            { string[] AttrsVal;
              string NoteStr = Lines[i];//выделили строку с данными для вставки
              AttrsVal = NoteStr.Split(FieldSpliter);//получили массив с значениями  атрибутов
              ComponentItemView item = viewR.AddNew();
              // Passing "ZlSpecifiers" makes FillAttributes set the item's attribute type handle
              // and makes AttributeValue keep only the text after '|' in Description.
              FillAttributes(fi, item, "ZlSpecifiers", FieldsNameInCSV, ohAttributes, AttrsVal);//Заполняем атрибуты текущей строки
              { //экземпляры в дуплах
                  TableView viewD = Caldezo.Management.Utilites.GetView(m_DomainContext, "Attributes");
                  try
                  {
                    // Unlike ImportData there is no name check here: the Attributes link is made
                    // for every imported row.
                    viewD.EngageConnector(item.ObjectHandle, item.GetComposite());
                    Caldezo.Management.Utilites.RefreshHandle(m_DomainContext, "Attributes", "Name", item.ObjectHandle);
                  }
                  finally
                  { if (viewD != null)
                      viewD.Dispose();
                  }
              }
            }
          }//for по строкам
        }//using viewR
      }
      catch (Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
    }//ImportZlSpecifiers

    //индексация существующих стайтментов, заполнение h-таблиц, двумевой (таблицы ZlStatements)- wordbase, transform и тремерной (по txt-файлу) - wordbase, specifier, flexia
    public StatementIndex IndexStatements(Boolean grammarSensitive, TableView viewS, Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps, Boolean makeWordindex)
    {
      // Builds three indexes in one pass: htStatements through IndexStatement, htWordindex (word
      // form to list of ending transform handles, only when makeWordindex is set) and htWordforms
      // (full name to TransformEnding). Full names seen more than once are collected in
      // htDuplicates, shown in a dialog and removed from htWordforms, so only unambiguous forms
      // remain.
      StatementIndex res = new StatementIndex();
      // Full name to the distinct transform handles that produced it, including the first one
      // already held in htWordforms.
      Hashtable htDuplicates = new Hashtable();
      int DuplicateCount = 0;
      for (int j = 0; j < viewS.Count; j++)
      { ComponentItemView itemS = viewS[j];
        // Duplicate statement keys are only counted here; the exception comes after the loop,
        // before any report is shown.
        IndexStatement(grammarSensitive, res.htStatements, itemS, ref DuplicateCount, statementProps);

        //создаем по таблице стайтментов таблицу словоформ
        string specifierName = "", flexia = "";
        // The WordBase value is read by attribute name through the item indexer, separately from
        // the connector-based read in IndexStatement.
        string wordBase = itemS["WordBase"].ToString();
        ObjectHandle transformHandle;
        using (IComposite ics = itemS.GetComposite())
        using (IComposite statementEndingModel = ((IContainer)ics).AttachConnector(statementProps.EndingModelHandle))
        { transformHandle = statementEndingModel.GroundHandle;
          // The ending model connector's ground handle, stored in transformHandle just above, is
          // the transform identity used as the value in both word indexes.
          Caldezo.Vocabulary.ZlTransform ending = (Caldezo.Vocabulary.ZlTransform)statementEndingModel.Component;

          // The transform's PrimarySpecifier value is a specifier handle; that same handle is then
          // used as an attribute key on the transform to read the flexia stored for that
          // specifier.
          ObjectHandle ohaPrimarySpecifierName = (ObjectHandle)ending.GetAttributeVal("PrimarySpecifier");
          flexia = ending.GetAttributeComponent(ohaPrimarySpecifierName).ToString();

          // Attaches the specifier item itself to read its Name for the full form name.
          using (IComposite spSpecifier = m_DomainContext.AttachConnector(ohaPrimarySpecifierName))
          { specifierName = ((ZlSpecifier)spSpecifier.Component).GetAttributeVal("Name").ToString().Trim();
          }
        }
        // Substring(2) drops the first two characters of the specifier name, and a name shorter
        // than two characters throws. Example: specifier "S1Gen", base "dom", flexia "a" give full
        // name "Gen dom a" and form name "doma".
        string FullName = specifierName.Substring(2) + " " + wordBase + " " + flexia;
        string FormName = wordBase + flexia;

        if (makeWordindex )
        { ArrayList alS;
          // The first occurrence of a form name creates its list; later statements append to it.
          if (!res.htWordindex.ContainsKey(FormName))
          { alS = new ArrayList();
            res.htWordindex.Add(FormName, alS);
          }
          else
            alS = (ArrayList)res.htWordindex[FormName];
          // Lists are not deduplicated, so the same transform handle can appear more than once for
          // a form.
          alS.Add(transformHandle);
        }

        //по таблице стейтментов делаем таблицу словоформ
        if (!res.htWordforms.ContainsKey(FullName))
          res.htWordforms.Add(FullName, new TransformEnding(transformHandle, flexia));
        else
        { TransformEnding formData = (TransformEnding)res.htWordforms[FullName];
          ArrayList alFormTransforms;
          if (!htDuplicates.ContainsKey(FullName))
          {
            alFormTransforms = new ArrayList();
            htDuplicates.Add(FullName, alFormTransforms);
          }
          else
            alFormTransforms = (ArrayList)htDuplicates[FullName];
          if (!alFormTransforms.Contains(formData.m_hTransformGr))
            alFormTransforms.Add(formData.m_hTransformGr);
          if (!alFormTransforms.Contains(transformHandle))
            alFormTransforms.Add(transformHandle);
        }//else
      }//цикл по статментам
      
      // This exception leaves IndexStatements directly; unlike the import methods, nothing here
      // hands it to ProcessException.
      if (DuplicateCount > 0)
        throw new Exception("Колличество повторяющихся стайтментов = " + DuplicateCount.ToString());

      { //Индексация дупликатов стайтментов
        // One report line per conflicting transform handle, grouped by full name.
        ArrayList alResult = new ArrayList();
        foreach (DictionaryEntry de in htDuplicates)
        { string FullName = de.Key.ToString();
          ArrayList alVal = (ArrayList)de.Value;
          for (int gg=0;gg<alVal.Count;gg++)
          { ObjectHandle trH = (ObjectHandle)alVal[gg];
            alResult.Add("WordBase = " + FullName + "; TransformHandle = " + trH.ToString());
          }//по конфликтам
        }
        // The dialog is shown even when there are no conflicts, with an empty list, and it blocks
        // until closed.
        using (ReportForm r = new ReportForm(alResult))
          r.ShowDialog();
        foreach (DictionaryEntry de in htDuplicates)
        { string FullName = de.Key.ToString();
          // Keys are removed only after the report, so the dialog still lists every conflict that
          // was dropped.
          res.htWordforms.Remove(FullName);
        }
        return res;
      }//end of duplicates indexing
    }

    /// <summary>
    /// Reads a transforms file whose rows carry Name, Type, Wordform, Specifier or SpecName, and
    /// Flexia, and creates one transform per run of consecutive rows with the same Name. It first
    /// engages every specifier into the ZlTransforms table's selected attribute vector, then
    /// indexes stored transforms by signature and stored statements by key, parses the rows, and
    /// finally refreshes the Name lookup.
    /// </summary>
    public void ImportZlTransforms(FileInfo fi, bool grammarSensitive)
    {
      char[] LineSpliter = new char[2] { System.Convert.ToChar(13), System.Convert.ToChar(10) };
      // Obtained outside the try block, so a failure here reaches the caller instead of
      // ProcessException.
      Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps = Caldezo.Vocabulary.ZlStatement.GetProperties(m_DomainContext);
      try
      { ObjectHandle hPrefixType = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Types", "Name", "ZlPrefixTransform");
        ObjectHandle hEndingType = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Types", "Name", "ZlEndingTransform");
        using (TableView view = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlTransforms"))
        { TableDescriptor td = view.TableDescriptor;
          // Each ZlSpecifier item that yields a composite is engaged, by handle, into the selected
          // attributes vector of the ZlTransforms descriptor; items whose composite is null are
          // skipped.
          using (IContainer container = td.GetSelectedAttributesVector())
          { using (TableView viewS = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlSpecifiers"))
            { for (int i = 0; i < viewS.Count; i++)
              { using (IComposite spSpec = viewS[i].GetComposite())
                { if (spSpec != null)
                    Caldezo.Integrator.Utilites.EngageConnector(container, viewS[i].ObjectHandle);
                }
              }
            }
          }
        }

        // CRLF counts as one line break, so that index i is row i+1 of the file in the messages below.
        string[] Lines = fi.FileText.Replace("\r\n", "\n").Split(LineSpliter);//разбили строки файла
        string[] FieldsNameInCSV = Lines[0].Split(new char[1] { ';' });//разбили строку названий на массив
        ObjectHandle ohAttributeWordBase = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", "WordBase");
        ObjectHandle ohAttributePrimarySpecifier = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", "PrimarySpecifier");
        // Each index stays -1 if its header is absent; indexing a row with -1 then throws, and the
        // row is reported as a failure.
        int intTransformIndex = -1, intTypeIndex = -1, intWordformIndex = -1, intSpecifierIndex = -1, intFlexiaIndex = -1;
        // Specifier and SpecName both set the same index, so if both headers exist the later
        // column wins.
        for (int i = 0; i < FieldsNameInCSV.Length; i++)
        { if (FieldsNameInCSV[i].Trim() == "Name")
            intTransformIndex = i;
          if (FieldsNameInCSV[i].Trim() == "Type")
            intTypeIndex = i;
          if (FieldsNameInCSV[i].Trim() == "Wordform")
            intWordformIndex = i;
          if (FieldsNameInCSV[i].Trim() == "Specifier")
            intSpecifierIndex = i;
          if (FieldsNameInCSV[i].Trim() == "SpecName")
            intSpecifierIndex = i;
          if (FieldsNameInCSV[i].Trim() == "Flexia")
            intFlexiaIndex = i;
        }
        //Построить hash-таблицу по входящему statements, чтобы сразу иметь возможность пополнять новознако. словоформы
        Hashtable htZlTransforms = new Hashtable();
        // The stored transforms join the signatures, so a transform imported again is found.
        using (TableView viewStored = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlTransforms"))
        { for (int i = 0; i < viewStored.Count; i++)
          { using (IComposite stored = viewStored[i].GetComposite())
            { ZlTransform zt = (ZlTransform)stored.Component;
              // The SortedList orders pairs by specifier Name, so the signature does not depend on
              // the order of the stored attributes.
              SortedList pairs = new SortedList();
              foreach (ObjectHandle hSpecifier in zt.GetSpecifierHandlesList())
              { using (IComposite spec = m_DomainContext.AttachConnector(hSpecifier))
                  pairs[Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)spec, Caldezo.Specialized.Concepts.NameAttribute))] = Convert.ToString(zt.GetAttributeComponent(hSpecifier));
              }
              // Uses the indexer, so when two stored transforms share a signature the later one
              // silently replaces the earlier one in the map.
              htZlTransforms[TransformSignature(pairs, stored.TypeIdHandle)] = viewStored[i].ObjectHandle;
            }
          }
        }
        // The index is keyed the way CreateStatement keys the statements it adds.
        Hashtable htZlStatements = StatementsHashTable(grammarSensitive, statementProps);
        using (TableView viewT = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlTransforms"))
        { using (TableView viewS = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlStatements"))
          { string currentTransformName = null, currentSpecifier = null, newWordBase = null;
            SortedList ciTransPairs = null;
            ObjectHandle hTypeHandle=ObjectHandle.Null;
            FlexiaMode fl = FlexiaMode.None;
            for (int i = 1; i < Lines.Length; i++)//по строкам
            {  string nodeTxt = Lines[i];
              // Any exception in a row is wrapped with the row number (index plus one) and its
              // text. The outer catch then stops the import, and transforms created for earlier
              // groups stay in the table.
              try
              { if (nodeTxt != null && nodeTxt != string.Empty)
                { string[] strAttributeValues = nodeTxt.Split(new char[1] { ';' });
                  // At least five fields are required whatever the header says; the column indexes
                  // found above still decide which fields are read.
                  if (strAttributeValues.Length < 5)
                    throw new Exception("Insufficient fields in the row");
                  string strWordform = strAttributeValues[intWordformIndex];
                  string strFlexia = strAttributeValues[intFlexiaIndex];
                  string strNewWordBase = string.Empty;
                  string strType = strAttributeValues[intTypeIndex].Trim();
                  bool isNewTransform;
                  // A new group starts whenever the trimmed Name differs from the previous row, so
                  // only consecutive rows are merged. The same Name appearing again later starts a
                  // second group.
                  if ((isNewTransform = currentTransformName != strAttributeValues[intTransformIndex].Trim()))
                  {
                    // The finished group is written before the state switches to the new one.
                    if (ciTransPairs != null)
                    {
                      CreateTransform(hTypeHandle, htZlTransforms, htZlStatements, viewT, viewS, ciTransPairs, currentTransformName, currentSpecifier, newWordBase, fl, statementProps, ohAttributePrimarySpecifier, ohAttributeWordBase, grammarSensitive);
                      ciTransPairs = null;
                    }
                    // Only a group's first row chooses the type; any value other than the ending
                    // and prefix constants is rejected.
                    if (strType == KnownValues.EndingMode)
                    {
                      hTypeHandle = hEndingType;
                      fl = FlexiaMode.Ending;
                    }
                    else
                      if (strType == KnownValues.PrefixMode)
                      {
                        hTypeHandle = hPrefixType;
                        fl = FlexiaMode.Prefix;
                      }
                      else
                      {
                        throw new Exception("Unknown transform type '" + strType + "'");
                      }
                  }
                  if (fl == FlexiaMode.Ending)
                  {
                    // Example: wordform "books" with flexia "s" gives base "book". An empty flexia
                    // always matches and leaves the whole word as the base.
                    if (strWordform.EndsWith(strFlexia))
                    {
                      strNewWordBase = strWordform.Substring(0, strWordform.Length - strFlexia.Length);
                    }
                    else
                    {
                      throw new Exception("Transform=" + strAttributeValues[intTransformIndex] + "; Specifier=" + strAttributeValues[intSpecifierIndex] + "; Wrong ending '" + strWordform + "' '" + strFlexia + "'");
                    }
                  }

                  if (fl == FlexiaMode.Prefix)
                  {
                    if (strWordform.StartsWith(strFlexia))
                    {
                      // Example: wordform "unset" with prefix "un" gives base "set".
                      strNewWordBase = strWordform.Substring(strFlexia.Length);
                    
                    }
                    else
                    {
                      throw new Exception("Transform=" + strAttributeValues[intTransformIndex] + "; Specifier=" + strAttributeValues[intSpecifierIndex] + "; Wrong prefix '" + strFlexia + "' '" + strWordform + "'");
                    }
                  }
                  // The first row fixes the group's primary specifier and the base that later rows
                  // must reproduce.
                  if (isNewTransform)
                  { ciTransPairs = new SortedList();
                    currentTransformName = strAttributeValues[intTransformIndex].Trim();
                    currentSpecifier = strAttributeValues[intSpecifierIndex].Trim();
                    newWordBase = strNewWordBase;
                  }
                  else
                  { if (strType != "0")
                      throw new Exception("Unknown transform type '" + strType + "'");
                    // Every continuation row must give the same base as the first row; otherwise
                    // the whole import stops with this message.
                    if (newWordBase != strNewWordBase)
                      throw new Exception("Transform=" + strAttributeValues[intTransformIndex] + "; Specifier=" + strAttributeValues[intSpecifierIndex] + "; Wrong base '" + strWordform + "' '" + newWordBase + "'");
                  }
                  // Pair keys are stored untrimmed here; trimming happens only when the signature
                  // and the item's attributes are built.
                  if (ciTransPairs.ContainsKey(strAttributeValues[intSpecifierIndex]))
                  { throw new Exception("Specifier '" + strAttributeValues[intSpecifierIndex] + "' for flexia '" + strFlexia + "' already exists in transform '" + currentTransformName + "' with flexia '" + Convert.ToString(ciTransPairs[strAttributeValues[intSpecifierIndex]]) + "'");
                  }
                  ciTransPairs.Add(strAttributeValues[intSpecifierIndex], strFlexia);
                }
              }
              catch (Exception ee)
              { throw new Exception("Failure in row " + (i + 1).ToString() + ": '" + nodeTxt + "'", ee);
              }
            }
            //создание последнего трансформа, который не попал в цикл
            if (ciTransPairs != null)
              CreateTransform(hTypeHandle, htZlTransforms, htZlStatements, viewT, viewS, ciTransPairs, currentTransformName, currentSpecifier, newWordBase, fl, statementProps, ohAttributePrimarySpecifier, ohAttributeWordBase, grammarSensitive);
          }//using viewS
        }//using viewT
        // Refreshes the Name lookup of ZlTransforms once, after all groups are written and both
        // views are disposed.
        Caldezo.Management.Utilites.RefreshHandles(m_DomainContext, "ZlTransforms", "Name");
      }//try
      catch(Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
    }

    /// <summary>
    /// Reads a file of "[names]" header lines, each followed by word forms, and groups the forms by
    /// header; repeated headers merge into one list. For each header it resolves the prefix and
    /// ending transforms and reads each one's flexia for its primary specifier. It then strips the
    /// flexias from every sorted form, adds the statements, and logs progress to import.log.
    /// </summary>
    public void ImportZlStatements(FileInfo fi, bool checkFlexia, bool grammarSensitive)
    { long NumberValid = 0;
      char[] LineSpliter = new char[2] { Convert.ToChar(13), Convert.ToChar(10) };
      // Header text to list of word forms. Hashtable order is unspecified, so headers are not
      // processed in file order.
      Hashtable htWordHead = new Hashtable();
      string strHead = "";
      string ImportDirectory = Caldezo.Windows.Forms.Application.Instance.ApplicationDirectory;
      // FileMode.Create truncates any earlier log. This runs before the try block, so an absent
      // Export directory throws straight to the caller.
      FileStream fslog = new FileStream(Path.Combine(ImportDirectory,"Export","import.log"),FileMode.Create ,FileAccess.Write,FileShare.Read);
      try
      { foreach (string nodeTxt in fi.FileText.Split(LineSpliter))
        { string WordForm = nodeTxt.Trim();
          // Lines are trimmed first, so blank lines and the empty entries left between CR and LF
          // are skipped.
          if (WordForm != null && WordForm != string.Empty)
          { if (WordForm.StartsWith("["))
            { Boolean initwordform = true;
              // A line that starts with "[" but does not end with "]" aborts the whole import.
              if (WordForm.EndsWith("]"))
              { strHead = WordForm.Substring(1, WordForm.Length - 2);
                if (!htWordHead.ContainsKey(strHead))
                { ArrayList alNewList = new ArrayList();
                  htWordHead.Add(strHead, alNewList);
                }
                initwordform = false;
              }
              if (initwordform)
                throw new Exception("Wrong Statement row = '" + WordForm + "'");
            }
            else
            { ArrayList alWords = (ArrayList)htWordHead[strHead];
              // A form that appears before any header looks up the empty header, gets no list, and
              // the resulting exception aborts the import through the catch below.
              alWords.Add(WordForm);
            }//else
          }//if (nodeTxt != null && nodeTxt != string.Empty)
        }//foreach

        // Handle of the PrimarySpecifier attribute, read on each transform to find which specifier
        // holds its visible flexia.
        ObjectHandle hSpecifier = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", "PrimarySpecifier");

        //to be performed only once
        Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps = Caldezo.Vocabulary.ZlStatement.GetProperties(m_DomainContext);
        Hashtable htZlStatements = StatementsHashTable(grammarSensitive, statementProps);
        using (TableView viewS = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlStatements"))
        { foreach (DictionaryEntry de in htWordHead)
          { string strNames = Convert.ToString(de.Key);//ключ = имя префиксного и\или окончательного преобразования
            string[] strTranforms = strNames.Split(new char[1] { ';' });
            string strPrefix, strEnding;
            // One name means an ending transform only; two names mean "prefix;ending". Example:
            // "P;E" gives prefix P and ending E.
            if (strTranforms.Length == 1)
            { strPrefix = string.Empty;
              strEnding = strTranforms[0];
            }
            else
              if (strTranforms.Length == 2)
              { strPrefix = strTranforms[0];
                strEnding = strTranforms[1];
              }
              else
                throw new Exception("Wrong transform names = '" + strNames + "'");

            // Names that ImportZlTransforms mapped to an identical stored transform are replaced,
            // so the statements link to the stored item.
            if (htTransformMap.ContainsKey(strPrefix))
              strPrefix = htTransformMap[strPrefix].ToString();
            if (htTransformMap.ContainsKey(strEnding))
              strEnding = htTransformMap[strEnding].ToString();
            // Rebuilt as "prefix;ending", for example ";E" without a prefix. This matches the root
            // + prefix + ";" + ending shape that IndexStatement builds for stored statements.
            strNames = strPrefix + ";" + strEnding;

            //запоминаем handle префиксного скелета
            ObjectHandle prefixModelHandle = ObjectHandle.Null, endingModelHandle = ObjectHandle.Null;
            if (strPrefix != null && strPrefix != string.Empty)
            {
              prefixModelHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "ZlTransforms", "Name", strPrefix);
              if (prefixModelHandle == ObjectHandle.Null)
                throw new Exception("Prefix Model Transform name='" + strPrefix + "' is absent");
            }
            if (strEnding != null && strEnding != string.Empty)
            {
              endingModelHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "ZlTransforms", "Name", strEnding);
              if (endingModelHandle == ObjectHandle.Null)
                throw new Exception("Ending Model Transform name='" + strEnding + "' is absent");
            }

            IComposite compPrefixTransform = null, compEndingTransform = null;
            // Composites are attached only for resolved names and are disposed in the finally
            // block for each header.
            if (!ObjectHandle.Null.Equals(prefixModelHandle))
              compPrefixTransform = m_DomainContext.AttachConnector(prefixModelHandle);

            if (!ObjectHandle.Null.Equals(endingModelHandle))
              compEndingTransform = m_DomainContext.AttachConnector(endingModelHandle);

            try
            {
              // One log line per header, with the number of statements already counted.
              byte[] buffer = Encoding.Default.GetBytes("[" + strNames + "] " + NumberValid.ToString() + System.Environment.NewLine); fslog.Write(buffer, 0, buffer.Length); fslog.Flush();
              string transformPrefix = string.Empty;
              string transformEnding = string.Empty;
              //в инфо определяем, какой именно "трансформ" является префиксным
              //брать его примарный спецификатор
              //взять его атрибут Name
              //запомнить это в prefix
              //то же для другого
              //соединить полученные prefix, ending и базу с новым стайтментом.
              //перейти к следующему стайтменту и повторить процедуру
              if (compPrefixTransform != null)
              { ObjectHandle primarySpecifierHandle = (ObjectHandle)Caldezo.Integrator.Utilites.ObtainComponent((IContainer)compPrefixTransform, hSpecifier);
                // The specifier handle taken from PrimarySpecifier is used as the attribute key
                // that holds the prefix text.
                transformPrefix = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)compPrefixTransform, primarySpecifierHandle));
              }

              if (compEndingTransform != null)
              { ObjectHandle primarySpecifierHandle = (ObjectHandle)Caldezo.Integrator.Utilites.ObtainComponent((IContainer)compEndingTransform, hSpecifier);
                transformEnding = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)compEndingTransform, primarySpecifierHandle));
              }
              ArrayList alValues = (ArrayList)de.Value;
              // Sorts the forms with the default string comparer, so statements are added in
              // sorted order rather than file order.
              alValues.Sort();
              for (int alc = 0; alc < alValues.Count; alc++)
              { string wordform = alValues[alc].ToString();
                // With checkFlexia off, the whole word form becomes the base, and prefix and
                // ending are not checked.
                string wordBase = VerifyStatement(checkFlexia, transformPrefix, wordform, transformEnding, strNames);
                // A form whose key already exists in htZlStatements is skipped silently, and
                // NumberValid still counts it.
                CreateStatement(htZlStatements, viewS, wordBase, strNames, compPrefixTransform, compEndingTransform, statementProps, grammarSensitive);
                buffer = Encoding.Default.GetBytes(wordform + " " + transformEnding + System.Environment.NewLine); fslog.Write(buffer, 0, buffer.Length); fslog.Flush();
                NumberValid++;
              }
            }
            finally
            { if (compPrefixTransform != null)
                compPrefixTransform.Dispose();
              if (compEndingTransform != null)
                compEndingTransform.Dispose();
            }   
          }
        }//using viewS
      }
      catch (Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
      // Runs after the catch, so the log is closed both on success and after a handled failure.
      fslog.Close(); 
    }

    /// <summary>
    /// Looks up a transform by its sorted "specifier=flexia;" signature and creates a new item only
    /// if the signature is unseen. Example: type T and pairs A-&gt;"" and B-&gt;"a" give "T:A=(пусто);B=a;".
    /// isNew tells the caller whether the item still needs its attributes filled.
    /// </summary>
    private static string TransformSignature(SortedList transPairs, ObjectHandle TypeHandle)
    {
      // The type leads the signature: a prefix transform is never taken for an ending one.
      string strTransNames = TypeHandle.ToString() + ":";
      for (int i = 0; i < transPairs.Count; i++)
      { string specifier = transPairs.GetKey(i).ToString().Trim();
        string flexia = transPairs.GetByIndex(i).ToString().Trim();
        // Blank specifier names add nothing; an empty flexia is written as a fixed placeholder so
        // it still shows as a visible value.
        if (specifier != string.Empty)
        { if (flexia == "")
            flexia = "(пусто)";
          strTransNames = strTransNames + specifier + "=" + flexia + ";";
        }
      }//for
      return strTransNames;
    }

    /// <summary>
    /// htZlTransforms is shared by all groups of one import and holds stored transforms as well.
    /// Two groups with the same type and pairs therefore get one item, and the second group reuses
    /// the first one's item.
    /// </summary>
    public  ComponentItemView CheckSpecifierEndings(TableView view, SortedList transPairs, Hashtable htZlTransforms, ObjectHandle TypeHandle, out bool isNew)
    {
      ComponentItemView newItem;
      string strTransNames = TransformSignature(transPairs, TypeHandle);
      if (!htZlTransforms.ContainsKey(strTransNames))//проверка на дублирование виртуальной таблицы htZlTransforms
      { ObjectHandle noteHaNewKey=m_DomainContext.NextSequence();
        // The new item's handle comes from the context sequence, and its type is the prefix or
        // ending type chosen for the group.
        newItem = view.AddNew(noteHaNewKey, TypeHandle);//вставляем запись
        htZlTransforms.Add(strTransNames, newItem.ObjectHandle);//запоминаем в хэш-таблице
        isNew = true;
      }
      else
      { newItem = view.FindItemViewByObjectHandle((ObjectHandle)htZlTransforms[strTransNames]);
        isNew = false;
      }
      return newItem;
    }

    /// <summary>
    /// Only a new item receives its Name, primary specifier, specifier flexias and WordBase. A
    /// reused item instead adds a transformName-to-stored-Name entry to htTransformMap. In both
    /// cases an ending transform with a non-null base also gets a statement.
    /// </summary>
    public void CreateTransform(
      ObjectHandle TypeHandle, 
      Hashtable htZlTransforms,
      Hashtable htZlStatements, 
      TableView viewT, 
      TableView viewS,
      SortedList transPairs, 
      string transformName, 
      string primSpecifier, 
      string wordBase, 
      FlexiaMode flexiaMode,
      Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps,
      ObjectHandle ohaPrimSpec,
      ObjectHandle ohaWordBase,
      Boolean grammarSensitive
      )
    { 
      bool isNew;
      ComponentItemView insertedZlTrans = CheckSpecifierEndings(viewT, transPairs, htZlTransforms, TypeHandle, out isNew);
      using (IComposite container = insertedZlTrans.GetComposite())
      { if (isNew == true)
        { Caldezo.Integrator.Utilites.UpdateComponent((IContainer)container, Caldezo.Specialized.Concepts.NameAttribute, transformName);
          // Specifier names resolve through the Attributes table, where ImportZlSpecifiers places
          // every specifier.
          ObjectHandle hPrimarySpecifier = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", primSpecifier);
          Caldezo.Integrator.Utilites.UpdateComponent((IContainer)container, ohaPrimSpec, hPrimarySpecifier);
          
          //set ending and prefix specifier's endings
          for (int i = 0; i < transPairs.Count; i++)
          { string specifier = transPairs.GetKey(i).ToString().Trim();
            string flexia = transPairs.GetByIndex(i).ToString().Trim();
            ObjectHandle ohAttrTypeHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", specifier);
            // Each flexia becomes a string value, engaged on the transform under that specifier's
            // attribute handle.
            using (IComposite cmpText = Utilites.AttachStringQuoted(m_WMaster, flexia, false))
            { ((IContainer)container).EngageConnector(ohAttrTypeHandle, cmpText);
              // For prefix transforms the text value is also linked back to the transform through
              // EngageComponent.
              if (flexiaMode == FlexiaMode.Prefix)
              { EngageComponent(cmpText, container);
              }//if
            }//using
          }
          //КОНЕЦ set ending and prefix specifier's endings
          //Set attribute WordBase
          if (wordBase != null && wordBase != string.Empty)
          { using (IComposite cmpBaseText = Utilites.AttachStringQuoted(m_WMaster, wordBase, false))
            { ((IContainer)container).EngageConnector(ohaWordBase, cmpBaseText);
            }
          }
        }
        else
        { string strLowLevelName = Caldezo.Integrator.Utilites.ObtainComponent((IContainer)container, Caldezo.Specialized.Concepts.NameAttribute).ToString();
          // Reached when the signature was already known; a second Add with the same transformName
          // throws.
          htTransformMap.Add(transformName, strLowLevelName);
        }
        // Gives ";" plus the transform's text as the transform part of the statement key, with no
        // prefix part.
        string transformNames = ";" + Convert.ToString(((IConnector)container).Component);//запоминаем префиксную и окончательную части
        // Prefix transforms never create statements here, and an empty but non-null base still
        // does.
        if (wordBase != null && flexiaMode == FlexiaMode.Ending)
        { CreateStatement(htZlStatements, viewS, wordBase, transformNames, null, container, statementProps, grammarSensitive);
        }
      }//using
    }

    /// <summary>
    /// The ending is removed first, then the prefix from what remains. Example: "unbooks" with
    /// prefix "un" and ending "s" gives "unbook", then "book"; if either does not match, the method
    /// throws.
    /// </summary>
    public string VerifyStatement(bool checkFlexia, string prefix, string wordform, string ending, string transformNames)
    {
      string wordBase = wordform;
      if (checkFlexia)
      {
        //Проверку идентификации во "видимых" преобразований стоит производить после определения видимых префикса и окончания
        //для случаев, когда оба преобразования являются коллективными и у одного из них (или обоих) доступ к атрибуту Wordform закрыт (обычное дело для
        //данного типа значений независимо от того, какая это - коллективная или обычная ссылка -- один коллективный ребенок: есть Name, нет Name)
        if (ending != null && ending != string.Empty)
        { if (wordBase.EndsWith(ending))
          { wordBase = wordBase.Substring(0, wordBase.Length - ending.Length); }
          else
            throw new Exception("Transform '"+transformNames+"' wrong ending '" + wordform + "' '" + ending + "'");
        }
        if (prefix != null && prefix != string.Empty)
        { if (wordBase.StartsWith(prefix))
          { wordBase = wordBase.Substring(prefix.Length); }
          else
            throw new Exception("Transform '" + transformNames + "' wrong prefix '" + prefix + "' '" + wordform + "'");
        }
      }//КОНЕЦ "Проверку"

      return wordBase;
    }

    /// <summary>
    /// Links compItem to a text value. A container text gets a connector keyed by the item's plasma
    /// handle. A stream text gets the handle appended to the HandleCollection serialized in it. Any
    /// other kind of composite is left unchanged.
    /// </summary>
    private void EngageComponent(IComposite compText, IComposite compItem)
    { if (compText is IContainer)
        ((IContainer)compText).EngageConnector(compItem.PlasmaHandle, compItem);
      else
        if (compText is System.IO.Stream)
        { System.IO.Stream str = compText as System.IO.Stream;
          HandleCollection hc = new HandleCollection();
          // An empty stream has nothing to read, so the collection starts empty.
          if (str.Length > 0)
          { str.Seek(0, SeekOrigin.Begin);
            hc.Serialize(Caldezo.SerializeDirection.Input, compText, str);
          }
          hc.Add(compItem.PlasmaHandle);
          str.Seek(0, SeekOrigin.Begin);
          hc.Serialize(Caldezo.SerializeDirection.Output, compText, str);
          // Truncates at the end of the rewritten data so no bytes of the older content remain
          // after it.
          str.SetLength(str.Position);
        }
    }

    /// <summary>
    /// Example key: base "(co)op" with ";E" gives "(co)op;E" when grammarSensitive and "coop;E"
    /// otherwise, the same parenthesis removal IndexStatement applies. A new statement gets its
    /// WordBase text, the reverse link and its model connectors, then is added to htStatements so a
    /// repeat in the same run is skipped.
    /// </summary>
    public void CreateStatement(Hashtable htStatements, TableView viewS, string wordBase, string transformNames, IComposite compPrefixModel, IComposite compEndingModel, Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps, bool grammarSensitive)
    {
      string strUniqueStatement;
      if (grammarSensitive)
        strUniqueStatement = wordBase + transformNames;
      else
        strUniqueStatement = wordBase.Replace("(", "").Replace(")", "") + transformNames;
      if (!htStatements.ContainsKey(strUniqueStatement))//преобразование не дубликат существующего стейтмента
      { 
        // Stays zero, because the key was just checked to be absent.
        int duplicateCount = 0;
        ComponentItemView itemS = viewS.AddNew();
        using (IComposite cis = itemS.GetComposite())
        { using (IComposite cmpText = Utilites.AttachStringQuoted(m_WMaster, wordBase, false))
          { ((IContainer)cis).EngageConnector(statementProps.WordBaseHandle, cmpText);
            EngageComponent(cmpText, cis);
          }
          if (compPrefixModel != null)
          { ((IContainer)cis).EngageConnector(statementProps.PrefixModelHandle, compPrefixModel);
          }
          if (compEndingModel != null)
          { ((IContainer)cis).EngageConnector(statementProps.EndingModelHandle, compEndingModel);
          }
        }
        // Indexed after the connectors are set; only the item handle is stored.
        IndexStatementCore(htStatements, strUniqueStatement, itemS.ObjectHandle, ref duplicateCount);
      }
    }

    /// <summary>
    /// Builds the key-to-handles index over all stored statements and throws if any key occurs more
    /// than once.
    /// </summary>
    private Hashtable StatementsHashTable(bool grammarSensitive, Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps)
    { Hashtable htStatements = new Hashtable();
      int duplicateCount = 0;
      using (TableView viewS = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlStatements"))
      { for (int j = 0; j < viewS.Count; j++)
        { ComponentItemView itemS = viewS[j];
          IndexStatement(grammarSensitive, htStatements, itemS, ref duplicateCount, statementProps);
        }//для всех стайтментов
      }
      if (duplicateCount > 0)
        throw new Exception("Колличество повторяющихся стайтментов = " + duplicateCount.ToString());
      return htStatements;
    }

    //индексируем определенный стейтмент по хэшу: из префиксной и ending моделей собрался ключ, в хэше массив,к которому стейтмент добавили
    private void IndexStatement(bool grammarSensitive, Hashtable htStatements, ComponentItemView itemS, ref int DuplicateCount, Caldezo.Vocabulary.ZlStatement.DomainProperties statementProps)
    { string strUniqueStatement=string.Empty;
      using (IComposite cis = itemS.GetComposite())
      { string strRootMorph = string.Empty;
        // With grammarSensitive and an HFacade, the filtered node text is used as it is; otherwise
        // the component's text with parentheses removed is used.
        using (IComposite statementWordBase = ((IContainer)cis).AttachConnector(statementProps.WordBaseHandle))
        //там лежит стрингвэлюю а не контейнер как таковой
        { if (grammarSensitive && m_WMaster is Caldezo.Runtime.HFacade)//1)строки бывают в root-морфах 2)возможно хотим учитывать регистр
            strRootMorph = Utilites.FilterNodeText(((Caldezo.Runtime.HFacade)m_WMaster).ObtainText(statementWordBase));
          else 
            strRootMorph = Convert.ToString(statementWordBase.Component).Replace("(", "").Replace(")", "");
        }
        string strPrefix = string.Empty;
        { 
          string strEnding = string.Empty;
          using (IComposite statementPrefixSpecifier = ((IContainer)cis).AttachConnector(statementProps.PrefixModelHandle))
          { if (statementPrefixSpecifier != null)
            { strPrefix = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)statementPrefixSpecifier, Caldezo.Specialized.Concepts.NameAttribute));
            }
          }
          using (IComposite statementEnding = ((IContainer)cis).AttachConnector(statementProps.EndingModelHandle))
          { if (statementEnding != null)
            { strEnding = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)statementEnding, Caldezo.Specialized.Concepts.NameAttribute));
            }
          }
          strUniqueStatement = strRootMorph + strPrefix + ";" + strEnding;
        }
      }

      IndexStatementCore(htStatements, strUniqueStatement, itemS.ObjectHandle, ref DuplicateCount);
    }

    /// <summary>
    /// Every handle is appended to the list for its key; each occurrence after the first increments
    /// DuplicateCount.
    /// </summary>
    private void IndexStatementCore(Hashtable htStatements, string statementKey, ObjectHandle statementHandle, ref int DuplicateCount)
    { ArrayList alStatement = null;
            if (!htStatements.ContainsKey(statementKey))
            { alStatement = new ArrayList();
              htStatements.Add(statementKey, alStatement);
            }
            else
            { alStatement = (ArrayList)htStatements[statementKey];
              DuplicateCount++;
            }
            alStatement.Add(statementHandle);
    }

    /// <summary>
    /// Fills one item from one line's values. It returns the main row handle when the line has an
    /// Ordinal column, and ObjectHandle.Null otherwise. Any exception is handed to ProcessException
    /// here, so callers continue with the next line.
    /// </summary>
    private ObjectHandle FillAttributes(FileInfo fi, ComponentItemView item, string TableName, string[] FieldsNameInCSV, ObjectHandle[] ohAttributes, string[] AttrVal)
    {
      ObjectHandle compHa = ObjectHandle.Null;
      try
      {
        using (IComposite cis = item.GetComposite())
        { if (TableName == "ZlSpecifiers")
          { AttributeDescriptor adcComp = (AttributeDescriptor)((IConnector)cis).Component;
            // For ZlSpecifiers the item's attribute type handle is set to the fixed handle 1010
            // before any value is written.
            adcComp.AttributeTypeIdHandle = new ObjectHandle(1010);
          }

          IContainer container = cis as IContainer;
          for (int i = 0; i < AttrVal.Length; i++)//i-по атрибутам
          { string strAttributeValue = AttrVal[i];
            int Ordinal = -1;
            // A non-numeric Ordinal throws a FormatException, and the rest of the line's columns
            // are skipped.
            if (FieldsNameInCSV[i].Trim() == "Ordinal")
            { Ordinal = Convert.ToInt32(strAttributeValue);
              // Relies on rows arriving in order: the row with Ordinal 0 is the main row, and it and
              // the rows after it store the main row's handle.
              if (Ordinal == 0)
                m_PrimaryRow = item.ObjectHandle;
              //Предусловие: Строки обрабатываются по порядку. Первая строка (т.е. главная) уже прочитана 
              compHa = m_PrimaryRow;
              //по крайней мере нужно, чтобы главная строка была с ordinal=0
              item["PrimarySpecifier"]=compHa;
            }

            // A column without a FieldInfo entry is treated as a loaded scalar column.
            FieldInfo fiField = fi.FieldsInfo.FindFieldInfo(FieldsNameInCSV[i].Trim(), FindFieldContains.FieldNameInCSV);
            bool isConnectorСollection = false;
            // IsLoad false skips the column entirely, including its Vector handling.
            bool IsLoad=true;
            if (fiField != null)
            { if (fiField.WayOfDataRecording == WayOfDataRecording.Vector)
                isConnectorСollection = true;
              IsLoad=fiField.IsLoad;
            }
            if (IsLoad)
            { 
              if (isConnectorСollection == false )
              { if (ohAttributes[i] != ObjectHandle.Null)
                { Boolean isText = false;
                  // Text columns are written by attribute name through the item indexer; other
                  // scalar columns become a string value engaged under the column's attribute
                  // handle.
                  if (fiField != null && fiField.WayOfDataRecording == WayOfDataRecording.Text)
                    isText=true;
                  // The fixed attribute handle 1000 also takes the text path, whatever FieldInfo
                  // says.
                  if (ohAttributes[i]==new ObjectHandle(1000))
                    isText=true;
                  if (isText == true)
                  { string strAttrName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[i].Trim());
                    // An empty configured name falls back to the header text.
                    if (strAttrName=="")
                      strAttrName=FieldsNameInCSV[i].Trim();
                    string strAttributeVal= AttributeValue(fi, TableName, i, FieldsNameInCSV, AttrVal);
                    item[strAttrName] = strAttributeVal;
                  }
                  else
                  { //создание служебного текстового значения
                    string strAttributeVal= AttributeValue(fi, TableName, i, FieldsNameInCSV, AttrVal);
                    { using (IComposite cpt = Utilites.AttachStringQuoted(m_WMaster, strAttributeVal,false))
                      {//установка в него тегов
                        // Engages the new string value under the column's attribute handle.
                        container.EngageConnector(ohAttributes[i], cpt);
                      }
                    }
                  }
                }
              }
            	else
              {
                // A Vector column holds a comma-separated list of attribute names, each resolved
                // in the ZlAttributes table.
                string[] strAttrsValue=strAttributeValue.Split(new char[1]{','});
                // Compares the exact runtime type, so a subclass of ZlSpecifier goes to the
                // BaseNeuron branch.
                if (((IConnector)cis).Component.GetType()==typeof(Caldezo.Vocabulary.ZlSpecifier))
                
              	{ Caldezo.Vocabulary.ZlSpecifier cs=(Caldezo.Vocabulary.ZlSpecifier)((IConnector)cis).Component;
                  for (int jj = 0; jj < strAttrsValue.Length; jj++)//JJ-по внутренним полям атрибута
                  { ObjectHandle ohAttrHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "ZlAttributes", "Name", strAttrsValue[jj].Trim());
                    string strAttrName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[i].Trim());
                    if (strAttrName=="")
                      strAttrName=FieldsNameInCSV[i].Trim();
                    // In the ZlSpecifier branch an unresolved name aborts the line; the BaseNeuron
                    // branch below adds the handle even when it is Null.
                    if (ohAttrHandle == ObjectHandle.Null)
                    { string strMessage = "Файл: ImportCSV.cs. Функция: FillAttributes(). ";
                      strMessage = strMessage + "Не удалось найти хендл атрибута с именем '" + strAttrsValue[jj].Trim() + "'.";
                      throw new Exception(strMessage);
                    }
                    cs.AddChildrenNode(strAttrName, ohAttrHandle);
                  }//for
                }
                else
                { Caldezo.Vocabulary.BaseNeuron cb= (Caldezo.Vocabulary.BaseNeuron)((IConnector)cis).Component;
                  // The cast to BaseNeuron throws for any other component type, and that exception
                  // is handled by the catch of this method.
                  if (cb!=null)
                    for (int jj = 0; jj < strAttrsValue.Length; jj++)//JJ-по внутренним полям атрибута
                    { ObjectHandle ohAttrHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "ZlAttributes", "Name", strAttrsValue[jj].Trim());
                      string strAttrName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[i].Trim());
                      if (strAttrName=="")
                        strAttrName=FieldsNameInCSV[i].Trim();
                      cb.AddChildrenNode(strAttrName, ohAttrHandle);
                    }//for
                }
              }
            }
          }//for(атрибуты) AttrVal
          // The Name lookup is refreshed once per line, after all columns are written.
          Caldezo.Management.Utilites.RefreshHandle(m_DomainContext, TableName, "Name", item.ObjectHandle);
        }//using cis
      }
      catch (Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
      return compHa;
    }

    /// <summary>
    /// Returns the line's raw value for the column, with two table-specific rewrites. On an
    /// exception the value already read is returned and the error goes to ProcessException.
    /// </summary>
    private string AttributeValue(FileInfo fi, string TableName, int CurrentFieldIndex, string[] FieldsNameInCSV, string[] AttrsVal)
    { string strAttributeValue = "";
      try
      { int IndexWordForm=-1, IndexEnding=-1;
        for (int i = 0; i < FieldsNameInCSV.Length; i++)//Индекс колонки со словоформой и окончаним
        { if (FieldsNameInCSV[i].Trim() == "Wordform")
            IndexWordForm = i;
          if (FieldsNameInCSV[i].Trim() == "Ending")
            IndexEnding = i;
        }

        // Read before any lookup of other columns, so an exception later still returns this raw
        // value.
        strAttributeValue = AttrsVal[CurrentFieldIndex];//Там, если не пусто->копия оригинала
        string strAttrName = fi.FieldsInfo.GetAttributeName(FieldsNameInCSV[CurrentFieldIndex].Trim());
        if (strAttrName=="")
          strAttrName=FieldsNameInCSV[CurrentFieldIndex].Trim();
        // Keeps only the text after the first '|'. Example: "abc|text" gives "text"; a value
        // without '|' becomes empty.
        if (TableName == "ZlSpecifiers" && strAttrName == "Description")
        { int intFind = strAttributeValue.IndexOf("|");
          if (intFind == -1)
            strAttributeValue = "";
          else
            strAttributeValue = strAttributeValue.Substring(intFind + 1);
        }
        // Wordform and Ending must both be present in the header; if either index is -1, the
        // exception is caught and the raw value is returned.
        if (TableName == "ZlTransforms" && strAttrName == "WordBase")
        { string WordForm = AttrsVal[IndexWordForm];
          string Ending = AttrsVal[IndexEnding];
          // Example: "books" with ending "s" gives "book". If either value is empty, the whole
          // word form is used.
          if (Ending != "" && WordForm != "")
          { if (WordForm.EndsWith(Ending))
            { strAttributeValue = WordForm.Substring(0, WordForm.Length - Ending.Length);
            }
            else
              throw new Exception("Wrong ending " + WordForm + " " + Ending);
          }
          else
            strAttributeValue = WordForm;
        }
      }
      catch(Exception e)
      { Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
      }
      return strAttributeValue;
    }
	}
}
