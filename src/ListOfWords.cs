using UnityEngine;

/// <summary>
/// A weighted word list: each entry carries the running total of the weights up to it, so a
/// uniform value in [0, GetMaxValue()] picks entries in proportion to their weight.
/// </summary>
public abstract class ListOfWords
{
    /// <summary>
    /// Weight total of the list; -1 when the list keeps it as a double instead
    /// (WordChoices.MaxV).
    /// </summary>
    public long MaximumValue;
    /// <summary>
    /// Entry at half the weight total, where binary searches start.
    /// </summary>
    public int MedianIndex;

    /// <summary>
    /// Tries per slot to find a word not already in the list before a repeat is accepted.
    /// </summary>
    protected const int MaxPickTries = 50;

    public abstract string WordAtIndex(int ndx);
    public abstract string FindWord(float value);
    public abstract int BinarySearchIndex(long lVal);
    public abstract WordSubset BuildSubset(WordSelectionSubset.StringSelector selector);

    public virtual float GetMaxValue()
    {
        return MaximumValue;
    }

    /// <summary>
    /// Fills toChoose[offset .. offset+n) with weighted picks from the whole list. lemmas holds the
    /// singular lowercase form of each word already placed (null where none is), and gets the new
    /// words' lemmas, so no word is placed twice in any form.
    /// </summary>
    public void ChooseWithoutDuplicates(string[] toChoose, int offset, int n, string[] lemmas)
    {
        float max = GetMaxValue();
        for (int i = offset; i < offset + n; i++)
        {
            string word = null;
            string lemma = null;
            for (int tries = 0; tries < MaxPickTries; tries++)
            {
                word = FindWord(Random.value * max);
                lemma = PhraseWord.GetSingularLowerCase(word);
                if (!ContainsLemma(lemmas, lemma))
                    break;
            }
            toChoose[i] = word;
            lemmas[i] = lemma;
        }
    }

    /// <summary>
    /// Same as the whole-list version, but picks only among the subset's entries, by their weight
    /// within the subset. The subset must not be empty.
    /// </summary>
    public void ChooseWithoutDuplicates(string[] toChoose, int offset, int n, WordSubset subset, string[] lemmas)
    {
        if (n <= 0)
            return;
        double max = subset.Subset[subset.Subset.Count - 1].CumulativeFreq;
        for (int i = offset; i < offset + n; i++)
        {
            string word = null;
            string lemma = null;
            for (int tries = 0; tries < MaxPickTries; tries++)
            {
                word = WordAtIndex(subset.GetIndex((float)(Random.value * max)));
                lemma = PhraseWord.GetSingularLowerCase(word);
                if (!ContainsLemma(lemmas, lemma))
                    break;
            }
            toChoose[i] = word;
            lemmas[i] = lemma;
        }
    }

    protected static bool ContainsLemma(string[] lemmas, string lemma)
    {
        foreach (string l in lemmas)
        {
            if (l == lemma)
                return true;
        }
        return false;
    }
}
