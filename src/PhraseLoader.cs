using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton holding the word tables the phrase code looks things up in: the common words, the
/// bad words and the part-of-speech names. The common words are read in Awake from a text
/// resource with one lowercase word per line.
/// </summary>
public class PhraseLoader : MonoBehaviour
{
    public static PhraseLoader instance;

    public string CommonWordsResource = "CommonWords";
    public string Theme = string.Empty;

    /// <summary>
    /// The most frequent English words, which get their own clue type and candidate lists.
    /// </summary>
    public class CommonWordList
    {
        public string[] Words;
        protected HashSet<string> mLookup;
        protected ChooseElimination mChooser = new ChooseElimination();

        public CommonWordList(string text)
        {
            List<string> words = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string w = line.Trim();
                if (w.Length > 0)
                    words.Add(w);
            }
            Words = words.ToArray();
            mLookup = new HashSet<string>(Words);
        }

        public bool IsCommonLower(string lower)
        {
            return mLookup.Contains(lower);
        }

        /// <summary>
        /// count different words: first the answer, then the inclusion list, then common words
        /// picked at random.
        /// </summary>
        public string[] ChooseWords(int count, string lower, string[] inclusionList)
        {
            List<string> chosen = new List<string>(count);
            chosen.Add(lower);
            if (inclusionList != null)
            {
                foreach (string s in inclusionList)
                {
                    if (chosen.Count < count && !chosen.Contains(s))
                        chosen.Add(s);
                }
            }
            // One pass over the shuffled list at most, so a short list cannot loop forever.
            mChooser.Reset(Words.Length);
            for (int tries = 0; tries < Words.Length && chosen.Count < count; tries++)
            {
                int pick;
                mChooser.Choose(out pick);
                if (!chosen.Contains(Words[pick]))
                    chosen.Add(Words[pick]);
            }
            return chosen.ToArray();
        }
    }

    /// <summary>
    /// Reads the part of speech written on a puzzle word: a name such as "noun" or "adjective", or
    /// the one-letter code of the word-frequency list.
    /// </summary>
    public class PartOfSpeechTable
    {
        public WordChoices.PartOfSpeech GetPartOfSpeech(string pos)
        {
            if (string.IsNullOrEmpty(pos))
                return WordChoices.PartOfSpeech.POS_NOUN;
            string p = pos.Trim().ToLower();
            if (p.Length == 1)
                return WordChoices.GetPartOfSpeech(p[0]);
            switch (p)
            {
                case "article": return WordChoices.PartOfSpeech.POS_ARTICLE;
                case "verb": return WordChoices.PartOfSpeech.POS_VERB;
                case "conjunction": return WordChoices.PartOfSpeech.POS_CONJUNCTION;
                case "preposition": return WordChoices.PartOfSpeech.POS_PREPOSITION;
                case "infinitive": return WordChoices.PartOfSpeech.POS_INFINITIVE_MARKER;
                case "pronoun": return WordChoices.PartOfSpeech.POS_PRONOUN;
                case "noun": return WordChoices.PartOfSpeech.POS_NOUN;
                case "determiner": return WordChoices.PartOfSpeech.POS_DETERMINER_PROPERTY;
                case "not": return WordChoices.PartOfSpeech.POS_NOT;
                case "adverb": return WordChoices.PartOfSpeech.POS_ADVERB;
                case "adjective": return WordChoices.PartOfSpeech.POS_ADJECTIVE;
                case "number": return WordChoices.PartOfSpeech.POS_NUMBER_WORD;
                case "letter": return WordChoices.PartOfSpeech.POS_ALPHABET_LETTER;
                case "there": return WordChoices.PartOfSpeech.POS_EXISTENTIAL_THERE;
                case "interjection": return WordChoices.PartOfSpeech.POS_INTERJECTION;
            }
            Debug.LogWarning("Unknown part of speech \"" + pos + "\", taken as a noun");
            return WordChoices.PartOfSpeech.POS_NOUN;
        }
    }

    public CommonWordList CommonWords;
    public BadWordDictionary BadWords;
    public PartOfSpeechTable PoSpeech;

    /// <summary>
    /// The phrases in play: the active one.
    /// </summary>
    public IEnumerable<PhraseObject> Phrases
    {
        get
        {
            if (PhraseObject.ActivePhrase != null)
                yield return PhraseObject.ActivePhrase;
        }
    }

    public PhraseObject Phrase1
    {
        get { return PhraseObject.ActivePhrase; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);

        TextAsset common = Resources.Load(CommonWordsResource, typeof(TextAsset)) as TextAsset;
        CommonWords = new CommonWordList(common.text);
        BadWords = new BadWordDictionary();
        PoSpeech = new PartOfSpeechTable();
    }
}
