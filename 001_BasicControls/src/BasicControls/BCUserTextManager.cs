/*
 * Holds localized texts for every configured language and returns the active language's text by
 * numeric ID, with a default string when an ID has none. Configure maps key names to IDs through
 * an application enum and GlobalTextID, then loads each language's texts. It reports unknown,
 * repeated and missing keys to the error collector and then activates the default language.
 * SetLanguage swaps the active table and raises LanguageChanged, which the editors and their list
 * items use to refresh captions. One shared instance is reached through the static UserTextManager
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BasicInterfaces;

namespace BasicControls
{
    /// <summary>
    /// This class provides an interface to localize the BasicControls
    /// 
    /// You can derive from this class to build an application specific localization
    /// </summary>
    public class BCUserTextManager
    {
        private static BCUserTextManager s_UserTextManager;
        /// <summary>
        /// Created on first use with an empty text table, so before Configure runs every lookup
        /// returns its default text; Configure replaces it with the configured instance.
        /// </summary>
        public static BCUserTextManager UserTextManager
        {
            get
            {
                if (s_UserTextManager == null)
                {
                    s_UserTextManager = new BCUserTextManager();
                }
                return s_UserTextManager;
            }
            set
            {
                s_UserTextManager = value;
            }
        }

        /// <summary>
        /// Text IDs of the application's text table that the basic controls name themselves.
        /// </summary>
        public enum ID
        {
            CONF_COLUMN_DEVICE = 146,
            ALL_DEVICES = 193,
            NOT_CONNECTED = 162,
            EXCEL_NOT_AVAILABLE = 115,
            NO_REGISTER_OPENED = 232
        }

        public delegate void LanguageChangedHandler(BCUserTextManager UserTextManager);
        public event LanguageChangedHandler LanguageChanged;

        //first key is language, second key is ID, return text
        private Dictionary<string, Dictionary<int, string>> m_Data = new Dictionary<string, Dictionary<int,string>>();
        /// <summary>
        /// Active language's table. After SetLanguage it is the same dictionary object held in
        /// m_Data, not a copy.
        /// </summary>
        private Dictionary<int, string> m_Text = new Dictionary<int, string>();
        /// <summary>
        /// Language names in the order they were first seen during Configure; GetLanguages and
        /// m_SelectedLanguage index into this list.
        /// </summary>
        private List<string> m_Languages = new List<string>();
        /// <summary>
        /// Stays -1 until SetLanguage finds a loaded language.
        /// </summary>
        private int m_SelectedLanguage = -1;

        protected BCUserTextManager()
        {
        }

        /// <summary>
        /// A missing ID and an ID stored with a null text both yield DefaultText.
        /// </summary>
        public string GetText(int ID, string DefaultText)
        {
            string t = null;
            m_Text.TryGetValue(ID, out t);
            if (t != null)
            {
                return t;
            }
            return DefaultText;
        }
        public string GetText(int ID)
        {
            return GetText(ID, "---");
        }
        public string GetText(GlobalTextID ID)
        {
            return GetText((int)ID, "---");
        }

        public string GetText(Enum ID)
        {
            return GetText(Convert.ToInt32(ID), "---");
        }

        public string GetText(GlobalTextID ID, string DefaultText)
        {
            return GetText((int)ID, DefaultText);
        }


        /// <summary>
        /// Up to four arguments fill the placeholders {0} to {3}; e.g. the text "Port {0} closed"
        /// with Parameter1 5 gives "Port 5 closed". If string.Format throws, such as for {4} or a
        /// stray brace, the unformatted text is returned, and a missing ID gives "---".
        /// </summary>
        public string GetFormatedText(int ID, object Parameter1 = null, object Parameter2 = null, object Parameter3 = null, object Parameter4 = null)
        {
            string ResultText = GetText(ID, "---");
            try
            {
                return string.Format(ResultText, Parameter1, Parameter2, Parameter3, Parameter4);
            }
            catch
            {
                return ResultText;
            }
        }

        public string GetFormatedText(Enum ID, object Parameter1 = null, object Parameter2 = null, object Parameter3 = null, object Parameter4 = null)
        {
            return GetFormatedText(Convert.ToInt32(ID), Parameter1, Parameter2, Parameter3, Parameter4);
        }

        public void Configure(IBIUserTextConfiguration Configuration, Type EnumType, ErrorCollector.IECCollector ErrorCollector)
        {
            // This instance is registered as the shared one before loading, so controls created
            // afterwards use it.
            UserTextManager = this;
            //add key values with enums
            Array values = Enum.GetValues(EnumType);
            // Maps each enum member name, which is the key used in the configuration texts, to its
            // int ID.
            Dictionary<string, int> TempKeyTable = new Dictionary<string, int>();
            //update the key table
            foreach (Enum value in values)
            {
                string keyname = Enum.GetName(EnumType, value);
                TempKeyTable.Add(keyname, Convert.ToInt32(value));
            }
            {
                Type GlobalTextType = typeof(GlobalTextID);
                Array GlobalTextValues = Enum.GetValues(GlobalTextType);
                foreach (Enum GlobalValue in GlobalTextValues)
                {
                    string keyname = Enum.GetName(GlobalTextType, GlobalValue);
                    try
                    {
                        // Dictionary.Add throws on a name the application enum already defines,
                        // and the empty catch keeps the application's ID for that shared name.
                        TempKeyTable.Add(keyname, Convert.ToInt32(GlobalValue));
                    }
                    catch
                    {
                    }
                }

                //go through all languages
                for (int i = 0; i < Configuration.Languages.Count; i++)
                {
                    string languageName = Configuration.Languages[i].Name;

                    Dictionary<int, string> LanguageMap = null;
                    m_Data.TryGetValue(languageName, out LanguageMap);
                    // A repeated language is only logged, and its texts are merged into the map of
                    // its first occurrence. Calling Configure a second time takes this branch for
                    // every language already loaded.
                    if (LanguageMap != null) //exists already
                    {
                        ErrorCollector.AddLog(new ErrorCollector.ECTextEntry(string.Format("Language {0} exists a second time", languageName)));
                    }
                    else
                    {
                        LanguageMap = new Dictionary<int, string>();
                        m_Languages.Add(languageName);
                        m_Data.Add(Configuration.Languages[i].Name, LanguageMap);
                    }

                    //go throug text list of the language
                    List<IBIUserTextConfigurationText> Texts = Configuration.Languages[i].Texts;
                    for (int textindex = 0; textindex < Texts.Count; textindex++)
                    {
                        string text = Texts[textindex].Text;
                        string key  = Texts[textindex].Key;

                        // Keys that match no enum name are reported and skipped.
                        bool Contained = TempKeyTable.Keys.Contains(key);
                        if (! Contained)
                        {
                            ErrorCollector.AddError(new ErrorCollector.ECTextEntry(string.Format("Language {0} has unnecessary entry with key {1}", languageName, key)));
                            continue;
                        }
                        //translate key name to ID
                        int ID = TempKeyTable[key];

                        //check double entry
                        string t = null;
                        LanguageMap.TryGetValue(ID, out t);

                        // The first text for an ID is kept; any later text for it is reported and
                        // dropped.
                        if (t == null)
                        {
                            LanguageMap.Add(ID, text);
                        }
                        else
                        {
                            ErrorCollector.AddError(new ErrorCollector.ECTextEntry(string.Format("Language {0} has second text entry with key {1}", languageName, key)));
                        }
                    }

                    //check for wrong message lists

                    foreach (Enum value in values)
                    {
                        // Every application enum value, and in the next loop every GlobalTextID,
                        // is checked per language. An incomplete language is reported but still
                        // loaded, and its gaps fall back to the default texts.
                        string t = null;
                        LanguageMap.TryGetValue(Convert.ToInt32(value),out t);

                        if (t == null)
                        {
                            string keyname = Enum.GetName(EnumType, value);
                            ErrorCollector.AddError(new ErrorCollector.ECTextEntry(string.Format("Language {0} has no text entry with key {1}", languageName, keyname)));
                        }


                    }
                    foreach (Enum GlobalValue in GlobalTextValues)
                    {
                        string t = null;
                        LanguageMap.TryGetValue(Convert.ToInt32(GlobalValue), out t);

                        if (t == null)
                        {
                            string keyname = Enum.GetName(GlobalTextType, GlobalValue);
                            ErrorCollector.AddError(new ErrorCollector.ECTextEntry(string.Format("Language {0} has no text entry with key {1}", languageName, keyname)));
                        }
                    }

                }
                
                // A default language that was not loaded leaves the active table as it was.
                SetLanguage(Configuration.DefaultLanguage);
            }
        
        }

        public void SetLanguage(string NewLanguage)
        {
            {
                Dictionary<int, string> temp = null;
                // An unknown name is ignored and raises no LanguageChanged. A known name, even the
                // current one, swaps the table and raises the event, whose handlers run before
                // this method returns.
                m_Data.TryGetValue(NewLanguage, out temp);
                if (temp != null)
                {
                    m_Text = temp;
                    for (int i = 0; i < m_Languages.Count; i++)
                    {
                        if (NewLanguage == m_Languages[i])
                        {
                            m_SelectedLanguage = i;
                            break;
                        }
                    }

                    //inform all elements about language change
                    if (LanguageChanged != null)
                    {
                        LanguageChanged(this);
                    }
                }
            }
        }


        public string[] GetLanguages()
        {
            // Returns a copy, so callers cannot change the manager's list.
            string[] tempList = new string[m_Languages.Count];
            for (int i = 0; i < m_Languages.Count; i++)
            {
                tempList[i] = m_Languages[i];
            }
            return tempList;
        }

        public int GetSelectedLanguageIndex()
        {
            return m_SelectedLanguage;
        }
    }
}
