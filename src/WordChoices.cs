/*
 * Holds the general dictionary as a frequency-weighted list of words tagged with parts of speech,
 * looked up by running total like the specialty lists but with double totals. It also keeps a
 * sorted list of common part-of-speech strings with a membership test on the lowercased query.
 * Static helpers map one-letter codes and descriptions to PartOfSpeech and collapse its values
 * into five basic buckets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class WordChoices : ListOfWords 
{
    /// <summary>
    /// The values line up with the one-letter codes in GetPartOfSpeech, which never returns
    /// POS_MAX.
    /// </summary>
    public enum PartOfSpeech
    {
        POS_ARTICLE = 0,
        POS_VERB = 1,
        POS_CONJUNCTION = 2,
        POS_PREPOSITION = 3,
        POS_INFINITIVE_MARKER = 4,
        POS_PRONOUN = 5,
        POS_NOUN = 6,
        POS_DETERMINER_PROPERTY = 7,
        POS_NOT = 8,
        POS_ADVERB = 9,
        POS_ADJECTIVE = 10,
        POS_NUMBER_WORD = 11,
        POS_ALPHABET_LETTER = 12,
        POS_EXISTENTIAL_THERE = 13,
        POS_INTERJECTION = 14,
        POS_MAX = 15
    }

    [System.Serializable]
    public struct WordStruct
    {
        public string Word;
        public PartOfSpeech Pos;
        public double CumulativeFreq;
    }

    /// <summary>
    /// The total of all frequencies; GetMaxValue narrows it to float, losing precision for large
    /// totals.
    /// </summary>
    public double MaxV;
    public WordStruct[] Words;
    public string[] CommonPartsOfSpeech;

    public override float GetMaxValue()
    {
        return (float)MaxV;
    }

    public override string WordAtIndex(int ndx)
    {
        return Words[ndx].Word;
    }

    /// <summary>
    /// The float is widened to double, and the result is the first word whose running total reaches
    /// it.
    /// </summary>
    public override string FindWord(float value)
    {
        int ndx = BinarySearchIndex((double)value);
        return Words[ndx].Word;
    }

    /// <summary>
    /// Searches only the half of Words on MedianIndex's side, then narrows to the first running
    /// total that is at least d. Example: totals 1.5, 4.0, 9.0 with d 2.0 give index 1; any d above
    /// the total gives the last index.
    /// </summary>
    public int BinarySearchIndex(double d)
    {
        int leftSide = MedianIndex;
        int rightSide = Words.Length - 1;

        if(d < Words[MedianIndex].CumulativeFreq)
        {
            leftSide = 0;
            rightSide = MedianIndex;
        }

        while (rightSide > leftSide)
        {
            int bisection = (leftSide + rightSide)/2;
            if(Words[bisection].CumulativeFreq < d)
            {
                leftSide = bisection + 1;
            }
            else
            {
                rightSide = bisection;
            }
        }
        return leftSide;
    }

    /// Not for use with floating point
    public override int BinarySearchIndex(long lVal)
    {
        return -1;
    }

    /// <summary>
    /// Sorts the caller's list in place before copying it, because IsCommonPartOfSpeech needs
    /// ascending order.
    /// </summary>
    public void SetCommonPartsOfSpeech(List<string> acp)
    {
        acp.Sort(delegate (string x, string y)
        {
            return string.Compare(x, y);
        });
        CommonPartsOfSpeech = new string[acp.Count];
        for(int i=0; i < acp.Count; i++)
        {
            CommonPartsOfSpeech[i] = acp[i];
        }
    }

    /// <summary>
    /// Lowercases only the query, so stored entries must be lowercase to match. Example: entries
    /// adj, noun, verb and the query Verb end the loop at index 2, and the final check returns
    /// true. An empty array returns false because rightSide is -1.
    /// </summary>
    public bool IsCommonPartOfSpeech(string str)
    {
        int leftSide = 0;
        int rightSide = CommonPartsOfSpeech.Length - 1;

        string lower = str.ToLower();

        while (rightSide > leftSide)
        {
            int bisection = (leftSide + rightSide) / 2;
            int comp = CommonPartsOfSpeech[bisection].CompareTo(lower);
            if (comp == 0)
            {
                return true;
            }
            if (comp < 0)
            {
                leftSide = bisection + 1;
            }
            else
            {
                rightSide = bisection;
            }
        }
        return rightSide >= 0 && CommonPartsOfSpeech[leftSide].CompareTo(lower) == 0;
    }

    /// <summary>
    /// Rebuilds the totals the same way as SpecialtyChoices.BuildSubset, but passes each word's own
    /// part of speech to the selector.
    /// </summary>
    public override WordSubset BuildSubset(WordSelectionSubset.StringSelector selector)
    {
        List<WordIndex> subset = new List<WordIndex>();
        double prev = 0;
        if (selector.Belongs(Words[0].Word, Words[0].Pos))
        {
            double w = Words[0].CumulativeFreq;
            prev = w;
            subset.Add(new WordIndex(0, w));
        }

        for (int i = 1; i < Words.Length; i++)
        {
            if (selector.Belongs(Words[i].Word, Words[i].Pos))
            {
                double wFreq = Words[i].CumulativeFreq - Words[i - 1].CumulativeFreq;
                prev += wFreq;
                subset.Add(new WordIndex(i, prev));
            }
        }

        return new WordSubset(subset);
    }

    #region staticFunctions
    /// <summary>
    /// Maps the first character of a part-of-speech field; any other character is logged and throws
    /// UnassignedReferenceException, which aborts the word load.
    /// </summary>
    public static PartOfSpeech GetPartOfSpeech(char c)
    {
        switch (c)
        {
            case 'a':
                return WordChoices.PartOfSpeech.POS_ARTICLE;
            case 'v':
                return WordChoices.PartOfSpeech.POS_VERB;
        case 'c':
                return WordChoices.PartOfSpeech.POS_CONJUNCTION;
        case 'i':
                return WordChoices.PartOfSpeech.POS_PREPOSITION;
        case 't':
                return WordChoices.PartOfSpeech.POS_INFINITIVE_MARKER;
        case 'p':
                return WordChoices.PartOfSpeech.POS_PRONOUN;
        case 'n':
                return WordChoices.PartOfSpeech.POS_NOUN;
        case 'd':
                return WordChoices.PartOfSpeech.POS_DETERMINER_PROPERTY;
        case 'x':
                return WordChoices.PartOfSpeech.POS_NOT;
        case 'r':
                return WordChoices.PartOfSpeech.POS_ADVERB;
        case 'j':
                return WordChoices.PartOfSpeech.POS_ADJECTIVE;
        case 'm':
                return WordChoices.PartOfSpeech.POS_NUMBER_WORD;
        case 'z':
                return WordChoices.PartOfSpeech.POS_ALPHABET_LETTER;
        case 'e':
                return WordChoices.PartOfSpeech.POS_EXISTENTIAL_THERE;
        case 'u':
                return WordChoices.PartOfSpeech.POS_INTERJECTION;
        }

        Debug.LogError(c);
        throw new UnassignedReferenceException();
    }

    /// <summary>
    /// Collapses to verb, noun, adverb, adjective or the determiner/property bucket. Pronouns count
    /// as nouns, and every other value, including conjunctions and prepositions through default,
    /// falls into the determiner bucket.
    /// </summary>
    public static PartOfSpeech ToBasicPos(PartOfSpeech pos)
    {
        switch (pos)
        {
            case PartOfSpeech.POS_VERB:
                return PartOfSpeech.POS_VERB;
            case PartOfSpeech.POS_PRONOUN:
            case PartOfSpeech.POS_NOUN:
                return PartOfSpeech.POS_NOUN;
            case PartOfSpeech.POS_ADVERB:
                return PartOfSpeech.POS_ADVERB;
            case PartOfSpeech.POS_ADJECTIVE:
                return PartOfSpeech.POS_ADJECTIVE;
            case PartOfSpeech.POS_ARTICLE:
            case PartOfSpeech.POS_NUMBER_WORD:
            case PartOfSpeech.POS_ALPHABET_LETTER:
            case PartOfSpeech.POS_EXISTENTIAL_THERE:
            case PartOfSpeech.POS_INTERJECTION:
            default:
                return PartOfSpeech.POS_DETERMINER_PROPERTY;
        }
    }

    /// <summary>
    /// Matches exact lowercase words only; anything else, including capitalized forms, gives the
    /// determiner bucket.
    /// </summary>
    public static PartOfSpeech ToBasicPos(string posDescription)
    {
        if (posDescription == "noun" || posDescription == "pronoun")
        {
            return PartOfSpeech.POS_NOUN;
        }
        if (posDescription == "adjective")
        {
            return PartOfSpeech.POS_ADJECTIVE;
        }
        if (posDescription == "verb")
        {
            return PartOfSpeech.POS_VERB;
        }
        if(posDescription == "adverb")
        {
            return PartOfSpeech.POS_ADVERB;
        }
        return PartOfSpeech.POS_DETERMINER_PROPERTY;
    }

    #endregion
}
