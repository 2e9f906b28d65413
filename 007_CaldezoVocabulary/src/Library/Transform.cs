/*
 * Looks a word up in the vocabulary and returns its forms as WordInfo groups of WordFormInfo
 * entries. Each public method picks a backend from the runtime type of the word master: an LFacade
 * walk, an HFacade walk, or otherwise a whole-word quoted lookup. The walkers split the word into
 * a base and a remainder at each position the master's tree reaches and collect statement handles.
 * For each statement whose ending model accepts the remainder they call DoTransform, passing the
 * shared result table. DoTransform enumerates specifiers of the prefix and ending models and adds
 * generated forms to that table, grouped by model pair.
 */
namespace Caldezo.Vocabulary.Library{
	using System;
	using System.IO;
	using System.Collections;
	using Caldezo;
	using Caldezo.Runtime;
	using Caldezo.Collections;
	using Caldezo.Collections.Specialized;
	using Caldezo.Integrator;
	using Caldezo.Management;
	using Caldezo.Vocabulary.DataModel;
	using Caldezo.Vocabulary.Desktop;
	using Caldezo.Vocabulary;
	using static Caldezo.Vocabulary.Concepts;

	/// <summary>
	/// Summary description for Transform.
	/// </summary>
	public class Transform
	{
		/// <summary>
		/// Domain context field
		/// </summary>
		private DomainContext DC;
		/// <summary>
		/// WMaster field
		/// </summary>
		private ISemiotics m_WMaster;

		/// <summary>
		/// Kept by reference; the master's runtime type decides the backend for every later call.
		/// </summary>
		public Transform(DomainContext dc, ISemiotics WMaster)
		{
			// Установка полей
			this.DC = dc;
			this.m_WMaster = WMaster;
		}

		public WordInfo[] Lemmatize(string word)
		{
			// Keys are "prefixText;endingText" strings built in DoTransform, so forms from the
			// same model pair collect in one WordInfo.
			Hashtable htRes = new Hashtable();
			LFacade wm = m_WMaster as LFacade;
			HFacade hwm = m_WMaster as HFacade;

			if(wm != null)
				this.TransformLFacade(wm, word, htRes, TransformMode.Lemmatize); 
			else if(hwm != null)
				this.TransformHFacade(hwm, word, htRes, TransformMode.Lemmatize); 
			else
				this.TransformOld(word, htRes, TransformMode.Lemmatize);

			// The array follows Hashtable enumeration order, which does not follow discovery
			// order.
			WordInfo[] WIList = new WordInfo[htRes.Count];

			int i = 0;
			foreach(DictionaryEntry ewi in htRes)
			{
				WIList[i] = (WordInfo)ewi.Value;
				i++;
			}

			return WIList;
		}


		/// <summary>
		/// Same dispatch as Lemmatize, but DoTransform enumerates every specifier of the models, so
		/// each group holds the full set of generated forms rather than one primary form.
		/// </summary>
		public WordInfo[] TransformWord(string word)
		{
			Hashtable htRes = new Hashtable();
			LFacade wm = m_WMaster as LFacade;
			HFacade hwm = m_WMaster as HFacade;

			if(wm != null)
				this.TransformLFacade(wm, word, htRes, TransformMode.Transform); 
			else if(hwm != null)
				this.TransformHFacade(hwm, word, htRes, TransformMode.Transform); 
			else
				this.TransformOld(word, htRes, TransformMode.Transform);

			WordInfo[] WIList = new WordInfo[htRes.Count];

			int i = 0;
			foreach(DictionaryEntry ewi in htRes)
			{
				WIList[i] = (WordInfo)ewi.Value;
				i++;
			}

			return WIList;
		}

		/// <summary>
		/// True only when a backend matched and DoTransform also produced a form. In analysis mode
		/// a form needs an ending text equal to the actual remainder, so a matched stem whose
		/// endings all differ still gives false.
		/// </summary>
		public bool WordSpellCheck(string word)
		{
			bool ret = false;

			Hashtable htRes = new Hashtable();
			LFacade wm = m_WMaster as LFacade;
			HFacade hwm = m_WMaster as HFacade;

			if(wm != null)
				ret = this.TransformLFacade(wm, word, htRes, TransformMode.MorphologicalAnalysis);
			else if(hwm != null)
				ret = this.TransformHFacade(hwm, word, htRes, TransformMode.MorphologicalAnalysis); 
			else
				ret = this.TransformOld(word, htRes, TransformMode.MorphologicalAnalysis);

			if(ret == true && htRes.Count <= 0)
				ret = false;

			return ret;
		}

		/// <summary>
		/// Runs the same analysis, then keeps in each group only the forms whose text equals the
		/// input under ordinal, case-sensitive string equality; groups left empty are dropped.
		/// </summary>
		public WordInfo[] MorphologicalAnalysisOfWord(string word)
		{
			bool ret = false;

			Hashtable htRes = new Hashtable();
			ArrayList alWordInfo = new ArrayList();
			LFacade wm = m_WMaster as LFacade;
			HFacade hwm = m_WMaster as HFacade;

			if(wm != null)
				ret = this.TransformLFacade(wm, word, htRes, TransformMode.MorphologicalAnalysis);
			else if(hwm != null)
				ret = this.TransformHFacade(hwm, word, htRes, TransformMode.MorphologicalAnalysis); 
			else
				ret = this.TransformOld(word, htRes, TransformMode.MorphologicalAnalysis);

			if(ret == true)
			{
				foreach(DictionaryEntry ewi in htRes)
				{
					ArrayList alFilterWord = new ArrayList();
					WordInfo wi = (WordInfo)ewi.Value;
					for(int i = 0; i < wi.WordFormInfoList.Count; i++)
					{
						WordFormInfo wfi = (WordFormInfo)wi.WordFormInfoList[i];
						if(wfi.Word == word)
							alFilterWord.Add(wfi);
					}
					if(alFilterWord.Count > 0)
					{
						// Replaces the list on the WordInfo itself; htRes is local, so no other
						// caller sees the untrimmed list.
						wi.WordFormInfoList = alFilterWord;
						alWordInfo.Add(wi);
					}
				}
			}

			// When nothing matched, the result is an empty array, not null.
			return (WordInfo[])alWordInfo.ToArray(typeof(WordInfo));
		}

		private bool TransformLFacade(LFacade wmaster, string wordform, Hashtable htRes, TransformMode mode)
		{
			bool ret = false;

			// Resolved by name on every call; the handle selects each statement's ending-model
			// component.
			ObjectHandle EndingModel = Caldezo.Management.Utilites.ResolveHandle(DC, "Attributes", "Name", Concepts.KnownNames.EndingModel);

			// alMains[i] holds the waves reached after the first i+1 characters. Slots after the
			// first failed step stay null, and the second loop stops at the first null.
			ObjectHandle[][] alMains = new ObjectHandle[wordform.Length][];

			// The result is discarded and StrokeNode receives no node, so the walk depends on
			// position kept inside the LFacade; this reset must come before the loop.
			wmaster.StrokeRoot();

			for(int i = 0; i < wordform.Length; i++)
			{
				if(wmaster.StrokeNode(wordform[i], true) == false)
					break;

				ObjectHandle[] alWaves = wmaster.SelectWave();

				if(alWaves == null || alWaves.Length < 1)
					break;

				alMains[i] = alWaves;
			}

			for(int i = 0; i < wordform.Length; i++)
			{
				ObjectHandle[] alWaves = alMains[i];
				if(alWaves == null)
					break;
				ObjectHandle[] hCheckModels = null;
				string strEnding = string.Empty;
				string strBase = wordform;
				// Example with "cats": at i = 2 the base is "cat" and the ending "s"; at the last
				// index the base is the whole word and the ending stays empty.
				if(i+1 < wordform.Length)
				{
					strBase = wordform.Substring(0, i+1);
					strEnding = wordform.Substring(i+1,wordform.Length-i-1);
				}

				for(int j = 0; j < alWaves.Length; j++)
				{
					HandleCollection alStats = null;
					using (IComposite wave = wmaster.AttachConnector(alWaves[j]))
					{
						// Only non-empty stream waves yield statement handles; any other component
						// leaves alStats null and the wave is skipped.
						if(wave is System.IO.Stream)
						{
							System.IO.Stream st = wave as System.IO.Stream;
							if(st.Length > 0)
							{
								alStats = new HandleCollection();
								alStats.Serialize(SerializeDirection.In,null,st);
							}
						}
					}
				
					if(alStats != null)
					{
						// The ending is parsed once per split position, and only after some wave
						// there has statements.
						if(hCheckModels == null)
							hCheckModels = wmaster.ParseToken(strEnding, true);
						// An ending that parses to no token abandons the remaining waves at this
						// position; the outer loop then tries a longer base.
						if(hCheckModels == null || hCheckModels.Length < 1)
							break;
						ret = true;
						if(mode == TransformMode.MorphologicalAnalysis ||
							mode == TransformMode.Transform ||
							mode == TransformMode.Lemmatize)
						{

							//Выбираем все компоненты трансформаций для этих выражений
							foreach(ObjectHandle habSM in alStats)
							{
								using(IComposite SMComp = DC.AttachConnector(habSM))
								{
									using(IComposite EM = ((IContainer)SMComp).AttachConnector(EndingModel))
									{
										foreach(ObjectHandle hCheckModel in hCheckModels)
										{
											// A non-empty key list means this statement's ending
											// model accepts the parsed token.
											ObjectHandle[] passed = EM != null ? (EM as NativeWarden).KeysOf(hCheckModel) : null;
											if(passed != null && passed.Length > 0)
											{
												// Runs once per accepting token, with the base and
												// ending of the current split.
												DoTransform(habSM, null, EM, strBase, strEnding, mode, htRes);
											}
										}
									}
								}
							}

							// Moves on to the next wave; only SpellCheck mode stops at the first
							// hit.
							continue;
						}
						else if(mode == TransformMode.SpellCheck)
						{
							return ret;
						}
					}
				}
			}
			return ret;
		}

		private bool TransformHFacade(HFacade wmaster, string wordform, Hashtable htRes, TransformMode mode)
		{
			bool ret = false;

			// Supplies the ending-model handle used below in place of the name lookup in the other
			// walkers.
			ZlStatement.DomainProperties dp = ZlStatement.GetProperties(DC);

			// Maps a node handle to a table of transform ground handles, each holding primary
			// specifier handles as keys. It is filled from ZlTransform statements on root-line
			// waves and read when a wave line starts at that node.
			Hashtable htMains = new Hashtable();

			// Slot i is the node after i characters, with slot 0 the root, hence Length+1 slots;
			// "cats" gives slots for "", "c", "ca", "cat" and "cats".
			ObjectHandle[] hAlignedList = new ObjectHandle[wordform.Length+1];

			for(int i = 0; i <= wordform.Length; i++)
			{
				if(i == 0)
					hAlignedList[0] = wmaster.StrokeRoot();
				else
					hAlignedList[i] = wmaster.StrokeNode(wordform[i-1], hAlignedList[i-1], true);

				// A missing node ends the walk, and later slots stay Null.
				if(hAlignedList[i] == ObjectHandle.Null)
					break;

				string strRightText = string.Empty;
				
				// The unread remainder of the word; it is empty once i reaches the word length.
				if(i < wordform.Length)
					strRightText = wordform.Substring(i, wordform.Length-i);

				// A line equal to the root means the base starts at the word's beginning. Any
				// other line is looked up in htMains to limit the endings allowed after a prefix.
				ObjectHandle[] hChoises = wmaster.SelectLine(hAlignedList[i]);
				foreach(ObjectHandle hFWaveLine in hChoises)
				{
					ObjectHandle[] alWaves = wmaster.SelectWave(hAlignedList[i], hFWaveLine);

					if(alWaves == null || alWaves.Length < 1)
						continue;

					ObjectHandle[] hCheckModels = null;
					
					for(int j = 0; j < alWaves.Length; j++)
					{
						string strBase = null;
						HandleCollection alStats = null;
						using (IComposite wave = wmaster.AttachConnector(alWaves[j]))
						{
							// Keys from a warden wave and content from a stream wave are merged
							// into one statement collection.
							if(wave is NativeWarden)
							{
								NativeWarden warden = (NativeWarden)wave;
								foreach(DictionaryEntry de in warden)
								{
									ObjectHandle hWarden = (ObjectHandle)de.Key;
									if(alStats == null)
										alStats = new HandleCollection();
									alStats.Add(hWarden);
								}
							}
							if(wave is System.IO.Stream)
							{
								System.IO.Stream st = wave as System.IO.Stream;
								if(st.Length > 0)
								{
									if(alStats == null)
										alStats = new HandleCollection();
									alStats.Serialize(SerializeDirection.In,null,st);
								}
							}
						}
				
						if(alStats != null)
						{
							// Set once any wave has statements, even if no form is generated
							// afterward.
							ret = true;
							if(mode == TransformMode.MorphologicalAnalysis ||
								mode == TransformMode.Transform ||
								mode == TransformMode.Lemmatize)
							{

								//Выбираем все компоненты трансформаций для этих выражений
								foreach(ObjectHandle habSM in alStats)
								{
									using(IComposite SMComp = DC.AttachConnector(habSM))
									{
										if(SMComp.Component is ZlStatement)
										{
											if(hCheckModels == null)
											{
												// Parsed once per line; a null result becomes an
												// empty array, so parsing is not retried and the
												// block below is skipped.
												hCheckModels = ParseHToken(wmaster, strRightText, true);
												if(hCheckModels == null)
													hCheckModels = new ObjectHandle[0];
											}
						
											if(hCheckModels != null && hCheckModels.Length > 0)
											{
												Hashtable htPrefixes = null;
												Hashtable htEndings = null;

												ObjectHandle hPrefixModel =	(SMComp.Component as ZlStatement).PrefixModelGround;
												// Only a non-root line looks for constraints, namely
												// the specifiers recorded at that line's node under
												// this statement's prefix model.
												if(hFWaveLine != hAlignedList[0])
												{
													htPrefixes = htMains[hFWaveLine] as Hashtable;
													if(htPrefixes != null)
														htEndings = htPrefixes[hPrefixModel] as Hashtable;
												}

												using(IComposite EM = ((IContainer)SMComp).AttachConnector(dp.EndingModelHandle))
												{
													foreach(ObjectHandle hCheckModel in hCheckModels)
													{
														bool permitted = false;
														ObjectHandle[] passed = null;
														if(EM != null)
															passed = (EM as NativeWarden).KeysOf(hCheckModel);

														// On a non-root line, a form is permitted only if
														// some accepted ending key is among the recorded
														// specifiers; with no record, permitted stays false.
														if(htEndings != null && passed != null)
														{
															foreach(ObjectHandle hPassedModel in passed)
															{
																if(htEndings.ContainsKey(hPassedModel))
																	permitted = true;
															}
														}
														else if(hFWaveLine == hAlignedList[0])
														{
															// On the root line any accepting key permits the
															// form, and a statement without an ending model is
															// permitted for every token.
															if(passed != null && passed.Length > 0)
																permitted = true;
															else if(EM == null)
																permitted = true;
														}

														if(permitted)
														{
															if(strBase == null)
																strBase = Caldezo.Vocabulary.Desktop.Utilites.FilterNodeText(wmaster.ObtainPath(hAlignedList[i], hFWaveLine, alWaves[j]));

															IComposite PM = null;
															// A Null prefix model leaves PM null; using(null) is
															// legal, and DoTransform then works from the ending
															// model alone.
															if(hPrefixModel != ObjectHandle.Null)
																PM = wmaster.AttachConnector(hPrefixModel);

															using(PM)
															{
																DoTransform(habSM, PM, EM, strBase, strRightText, mode, htRes);
															}
														}
													}
												}
											}
										}
										else if(SMComp.Component is ZlTransform && hFWaveLine == hAlignedList[0]) 
										{
											// Transform statements on root-line waves generate
											// nothing here. They record, under the node reached,
											// which primary specifiers this wave carries, for
											// lines that later start at that node.
											ObjectHandle[] prefixSpecifiers = (SMComp as NativeWarden).KeysOf(alWaves[j]);
											if(prefixSpecifiers.Length > 0)
											{
												Hashtable htWaveLines = (Hashtable)htMains[hAlignedList[i]];
												if(htWaveLines == null)
												{
													htWaveLines = new Hashtable();
													htMains[hAlignedList[i]] = htWaveLines;
												}
												Hashtable htPrimarySpecifiers = (Hashtable)htWaveLines[SMComp.GroundHandle];
												if(htPrimarySpecifiers == null)
												{
													htPrimarySpecifiers = new Hashtable();
													htWaveLines[SMComp.GroundHandle] = htPrimarySpecifiers;
												}
												foreach(ObjectHandle hPrimarySpecifier in prefixSpecifiers)
												{
													// Only key presence is checked later, so the value
													// is an empty placeholder and duplicates are
													// ignored.
													if(htPrimarySpecifiers.ContainsKey(hPrimarySpecifier) == false)
														htPrimarySpecifiers.Add(hPrimarySpecifier, string.Empty);
												}
											}
										}
									}
								}

								continue;
							}
							else if(mode == TransformMode.SpellCheck)
							{
								return ret;
							}
						}
					}
				}
			}
			return ret;
		}


		private bool TransformOld(string wordform, Hashtable htRes, TransformMode mode)
		{
			bool ret = false;

			// The whole word is looked up as one quoted string, with the full word as base and an
			// empty ending. In analysis mode only specifiers with empty ending text then survive.
			ObjectHandle EndingModel = Caldezo.Management.Utilites.ResolveHandle(DC, "Attributes", "Name", Concepts.KnownNames.EndingModel);

			using (IComposite wordCollection = Caldezo.Vocabulary.Desktop.Utilites.AttachStringQuoted(m_WMaster, wordform, true))
			{
				if(wordCollection == null)
					return ret;

				if(wordCollection is NativeWarden)
				{
					// Warden keys are statement handles and are attached through the warden
					// itself.
					NativeWarden warden = (NativeWarden)wordCollection;
					if(warden.Count > 0)
					{
						ret = true;
						if(mode == TransformMode.MorphologicalAnalysis ||
							mode == TransformMode.Transform ||
							mode == TransformMode.Lemmatize)
						{
							foreach(DictionaryEntry word in warden)
							{
								ObjectHandle hSM = (ObjectHandle)word.Key;

								using (IComposite SMComp = warden.AttachConnector(hSM))
								{
									using (IComposite EM = ((IContainer)SMComp).AttachConnector(EndingModel))
									{
										DoTransform(hSM, null, EM, wordform, "", mode, htRes);
									}
								}
							}
						}
						else if(mode == TransformMode.SpellCheck)
						{
							return ret;
						}
					}
				}
				else if(wordCollection is System.IO.Stream)
				{
					System.IO.Stream st = wordCollection as System.IO.Stream;
					// Stream content is read as statement handles, which are attached through the
					// domain context instead.
					HandleCollection alStats = new HandleCollection();
					alStats.Serialize(SerializeDirection.In,null,st);

					if(alStats.Count > 0)
					{
						ret = true;
						if(mode == TransformMode.MorphologicalAnalysis ||
							mode == TransformMode.Transform ||
							mode == TransformMode.Lemmatize)
						{
							//Выбираем все компоненты трансформаций для этих выражений
							foreach(ObjectHandle habSM in alStats)
							{
								using(IComposite SMComp = DC.AttachConnector(habSM))
								{
									using(IComposite EM = ((IContainer)SMComp).AttachConnector(EndingModel))
									{
										// утанавливаем трансформацию
										DoTransform(habSM, null, EM, wordform, "", mode, htRes);
									}
								}
							}
						}
						else if(mode == TransformMode.SpellCheck)
						{
							return ret;
						}
					}
				}
			}
			return ret;
		}
		#region Transform

		// Установка основы слова и тип окончания накладываемых трансформаций
        private void DoTransform(ObjectHandle StatHandle, IComposite compP, IComposite compE, string wordbase, string Ending, TransformMode mode, Hashtable htRes)
		{
			// The model texts become both the grouping key and the transform names on the
			// WordInfo.
			string strSpecifierPrefix = "";  

			if(compP != null)
				strSpecifierPrefix = Convert.ToString(compP.Component);

			string strSpecifierEnding = "";

			if(compE != null)
				strSpecifierEnding = Convert.ToString(compE.Component);

			System.Collections.IDictionaryEnumerator enumerator = null;
            bool isBoth = false;
			bool isPrefix = false;
            bool isEnding = false;
			
			// Lemmatize does not enumerate the models. It builds one synthetic entry keyed by the
			// ending model's primary specifier, so each call yields at most one form, the lemma.
			if(mode == TransformMode.Lemmatize)
			{
				object objval = null;
				ObjectHandle hPrefixSpecifier = ObjectHandle.Null;
				ObjectHandle hEndingSpecifier = ObjectHandle.Null;

				Hashtable ht = new Hashtable();

				if(compE != null)
				{
					ZlTransform endingTransform = (ZlTransform)compE.Component;
					objval = endingTransform.GetAttributeVal("PrimarySpecifier");
					if(objval != null)
					{
						hEndingSpecifier = (ObjectHandle)objval;
						isEnding = true;
					}
				}
				if(compP != null)
				{
					ZlTransform prefixTransform = (ZlTransform)compP.Component;
					objval = prefixTransform.GetAttributeVal("PrimarySpecifier");
					if(objval != null)
					{
						hPrefixSpecifier = (ObjectHandle)objval;
						// The prefix's primary specifier counts only if it equals the ending's;
						// otherwise it is dropped and the lemma uses the ending alone.
						if(hPrefixSpecifier == hEndingSpecifier)
							isPrefix = true;
						else
							hPrefixSpecifier = ObjectHandle.Null;
					}
				}

				if(isPrefix)
				{
					if(isEnding)
						isBoth = true;
				}

				// The value copies the two-slot prefix-then-ending shape of the outer join, so the
				// isBoth branch below reads it the same way.
				ObjectHandle[] oharr = new ObjectHandle[2];
				oharr[0] = hPrefixSpecifier;
				oharr[1] = hEndingSpecifier;

				ht.Add(hEndingSpecifier, oharr);

				enumerator = ht.GetEnumerator();
			}
			else if(compP != null && compE != null)
			{
				// Each key is a specifier present in either model. The value is a two-slot array
				// whose slot is Null for a model lacking that specifier.
				enumerator = Caldezo.Runtime.Enumerators.CreateOuterJoinEnumerator(new IContainer[2] { (IContainer)compP, (IContainer)compE });
                isBoth = true;
			}
			else if(compE != null)
			{
				enumerator = (IDictionaryEnumerator)((IEnumerable)compE).GetEnumerator();
				isEnding = true;
			}
			else if(compP != null)
			{
				enumerator = (IDictionaryEnumerator)((IEnumerable)compP).GetEnumerator();
				isPrefix = true;
			}

			ObjectHandle hSPrefix = ObjectHandle.Null;
			ObjectHandle hSEnding = ObjectHandle.Null;

			// A statement with neither model has no specifiers, so it gives no forms.
			if(enumerator == null)
				return;

			//Выводим все трансформации комбинации контекстов
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				ObjectHandle hSpecifier = (ObjectHandle)enumerator.Key;
				if(isBoth)
				{
					ObjectHandle[] icValue = (ObjectHandle[])enumerator.Value;
					// Example: a specifier only in the ending model has icValue[0] Null, so
					// hSPrefix is Null and no prefix text is read for it.
					hSPrefix = ObjectHandle.Null.Equals(icValue[0])?	ObjectHandle.Null : hSpecifier;
					hSEnding = ObjectHandle.Null.Equals(icValue[1])?	ObjectHandle.Null : hSpecifier;
				}
				else if(isPrefix)
				{
					hSPrefix = hSpecifier;
				}
				else if(isEnding)
				{
					hSEnding = hSpecifier;
				}

				string strSpecifierName = null;
				string strPrefixText = string.Empty;
				string strEndingText = string.Empty;

				ZlSpecifier spec = null;
				ArrayList alAttrs = new ArrayList();
                //устанавливаем атрибуты трансформаций

				using(IComposite comp = DC.AttachConnector(hSpecifier))
				{
					if(comp.Component is ZlSpecifier)
					{
						// A component that is not a ZlSpecifier, or one without a name, produces
						// no form.
						strSpecifierName = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)comp, Caldezo.Specialized.Concepts.NameAttribute));
						spec = comp.Component as ZlSpecifier;

						foreach(ObjectHandle eHabAttr in spec.GetChildrenNodes("ZlAttributes"))
						{
							IComposite attr = DC.AttachConnector(eHabAttr);
							using(attr)
							{
								ZlAttribute attribute = (ZlAttribute)attr.Component;

								AttributeInfo ai = new AttributeInfo();

								ai.Name = attribute.GetAttributeVal("Name").ToString();
								ai.DisplayName = attribute.GetAttributeVal("DisplayName").ToString();
								ai.Description = attribute.GetAttributeVal("Description").ToString();
								alAttrs.Add(ai);
							}
						}
					}	
				}

				if(strSpecifierName != null && strSpecifierName != string.Empty)
				{
					// Text is read only from the model that holds this specifier, and the prefix
					// model is used only when hSPrefix was set from it.
					if(hSPrefix == hSpecifier)
					{
						IComposite spcomp = ((IContainer)compP).AttachConnector(hSPrefix);
						using(spcomp)
						{
							// Чтение префикса из базы
							if(this.m_WMaster is HFacade)
								strPrefixText = Caldezo.Vocabulary.Desktop.Utilites.FilterNodeText((this.m_WMaster as HFacade).ObtainText(spcomp));
							else
								strPrefixText = Convert.ToString(spcomp.Component);
						}
					}
					if(hSEnding == hSpecifier)
					{
						IComposite secomp = ((IContainer)compE).AttachConnector(hSEnding);
						using(secomp)
						{
							// Чтение окончания из базы
							if(this.m_WMaster is HFacade)
								strEndingText = Caldezo.Vocabulary.Desktop.Utilites.FilterNodeText((this.m_WMaster as HFacade).ObtainText(secomp));
							else
								strEndingText = Convert.ToString(secomp.Component);
						}
					}

					bool allow = true;

					if(mode == TransformMode.MorphologicalAnalysis && Ending != strEndingText)
					{
						allow = false;
					}

					if(allow)
					{
						WordFormInfo wfInfo = new WordFormInfo();
						wfInfo.AttributesList = alAttrs;
						wfInfo.Statement = StatHandle.ToString();
						// Example: prefix "", base "cat" and ending text "s" give the form "cats".
						wfInfo.Word = strPrefixText + wordbase + strEndingText;
						wfInfo.SpecifierName = strSpecifierName;

						WordInfo wiT = null;

						// With no prefix model the key starts with ";", so ending-only forms group
						// by the ending model text alone.
						string key = strSpecifierPrefix + ";"+ strSpecifierEnding;

						if(!htRes.ContainsKey(key))
						{
							wiT = new WordInfo();
							wiT.PrefixTransform = strSpecifierPrefix;
							wiT.EndingTransform = strSpecifierEnding;
							htRes.Add(key, wiT);
						}
						else
						{
							wiT = (WordInfo)htRes[key];
						}
						wiT.WordFormInfoList.Add(wfInfo);
					}
				}
			}

			// Only some enumerators hold resources, such as the outer join, so disposal is done
			// when the enumerator supports it.
			if(enumerator is System.IDisposable)
				((System.IDisposable)enumerator).Dispose();
        }

		/// <summary>
		/// Walks the text from the root one character at a time. The first missing character stops
		/// the walk with hLastCell Null, and waves are then selected from the last node with the
		/// root as line.
		/// </summary>
		private ObjectHandle[] ParseHToken(HFacade wmaster, string text, bool readOnly)
		{
			ObjectHandle hRoot = wmaster.StrokeRoot();

			ObjectHandle hLastCell = hRoot;
			
			for(int i = 0; i < text.Length; i++)
			{
				hLastCell = wmaster.StrokeNode(text[i], hLastCell, readOnly);
				if(hLastCell == ObjectHandle.Null)
					break;
			}

			ObjectHandle[] alLastCellWaves = wmaster.SelectWave(hLastCell, hRoot);

			return alLastCellWaves;
		}

		#endregion Transform
	}
}
