using System;

namespace ElleLix.Visualization.GraphicLibrary
{	
	/// <summary>
	/// A translatable phrase with its id, usage context and value.
    /// </summary>
	public class aaPhraseItem : IDisposable
	{
        //Using a delimiter as ';' to concatenate the Context(Usage), PhraseId and LCID for 
        //purposes of hierarchical structuring of the tree view so that TreeViews can have
        //PhraseId as leaf nodes and each Phrase Id will have a list of its LCIDs, while the 
        //translation will go against each LCID
        protected const char HIERARCHICAL_NAME_SEPARATOR = ';';
        //"Id" of a phrase
        private string m_phraseId;
        //Value of the phrase
        private aaGenericBase m_value;
        //Context(Usage) of a phrase
        private string m_context = string.Empty;
        //Phrase to be translated
        private string m_phrase = string.Empty;
        //Flag to determine if any custom font override is applied to the phrase
        private bool m_isFontOverridden = false;
     
        /// <summary>
        /// Constructor for context free phrases
        /// </summary>
        /// <param name="phraseId">Phrase Id</param>
        /// <param name="value">The Actual Value to be set</param>
        public aaPhraseItem(string phraseId, aaGenericBase value)
        {
            m_phraseId = phraseId;
            m_value = value;
        }

        /// <summary>
        /// Constructor for context dependent phrases
        /// </summary>
        /// <param name="phrase">Phrase</param>
        /// <param name="phraseId">Phrase Id</param>
        /// <param name="context">Context(usage)</param>
        /// <param name="value">The value to be set</param>
        public aaPhraseItem(string phrase, string phraseId, string context, aaGenericBase value) : this(phraseId, value)
        {    
            m_phrase = phrase;
            m_context = context;
        }

        /// <summary>
        /// Reaching the finalizer means Dispose was not called, which is logged.
        /// </summary>
        ~aaPhraseItem ()
        {
            aaVisLogger.LogDisposeError(GetType()); 
        }

        public void Dispose()
        {
            // The phrase holds nothing to release; Dispose only stops the finalizer from logging a
            // missed dispose.
            GC.SuppressFinalize(this);      
        }

        public string Phrase
		{
			get {return m_phrase;}
        }

        public string PhraseId
        {
            get { return m_phraseId; }
        }

        public string Context
		{
			get {return m_context;}
        }

        public aaGenericBase Value
        {
            get { return m_value; }
		}

        /// <summary>
        /// Calculates the LCID from the phraseId
        /// </summary>
        public int LCID
        {
            get 
            {
                int lcid = 0;               
                // A null or empty id gives 0.
                if (m_phraseId != null && m_phraseId != string.Empty)
                {
                    // The LCID is the second ';'-separated field of the id, for example
                    // "Title;1033" gives 1033.
                    string[] lcids = m_phraseId.Split(new char[] { HIERARCHICAL_NAME_SEPARATOR });
                    // An id with no separator gives 0.
                    if (lcids.Length >= 2)
                    {
                        string lcidStr = lcids[1];
                        try
                        {
                            // A field that is not a whole number, or is too large for Int32,
                            // throws here and the error is swallowed, so the LCID stays 0.
                            lcid = Int32.Parse(lcidStr);
                        }
                        catch
                        {
                        }
                    }
                }
                
                return lcid;
            }
        }
        public bool IsFontOverridden
        {
            get 
            { 
                return m_isFontOverridden;
            }

            set 
            { 
                m_isFontOverridden = value;
            }
        }
	}
}
