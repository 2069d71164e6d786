/*
 * Holds a weighted list of specialty words, such as places or brands, as running totals of weight,
 * so that a value below the total picks each word with probability proportional to its weight.
 * FindWord and BinarySearchIndex do that lookup, and BuildSubset makes a smaller weighted list
 * restricted to a selector.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialtyChoices : ListOfWords
{
    [System.Serializable]
    public struct SpecialtyStruct
    {
        public string Word;
        public long CumulativeFreq;
    }

    public SpecialtyStruct[] Words;

    public override string WordAtIndex(int ndx)
    {
        return Words[ndx].Word;
    }

    public override string FindWord(float value)
    {
        long lVal = (long)value;

        int ndx = BinarySearchIndex(lVal);

        return Words[ndx].Word;
    }

    /// <summary>
    /// Returns the first index whose running total is at least lVal, searching only the half on
    /// MedianIndex's side. Example: totals 3, 5, 10 and lVal 4 give index 1; a value above the
    /// total gives the last index.
    /// </summary>
    public override int BinarySearchIndex(long lVal)
    {
        int leftSide = MedianIndex;
        int rightSide = Words.Length - 1;

        if (lVal < Words[MedianIndex].CumulativeFreq)
        {
            leftSide = 0;
            rightSide = MedianIndex;
        }

        while (rightSide > leftSide)
        {
            int bisection = (leftSide + rightSide) / 2;
            if (Words[bisection].CumulativeFreq < lVal)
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

    public override WordSubset BuildSubset(WordSelectionSubset.StringSelector selector)
    {
        List<WordIndex> subset = new List<WordIndex>();
        long prev = 0;

        if (selector.Belongs(Words[0].Word, WordChoices.PartOfSpeech.POS_NOUN))
        {
            long w = Words[0].CumulativeFreq;
            prev = w;
            subset.Add(new WordIndex(0, w));
        }

        for (int i = 1; i < Words.Length; i++)
        {
            if (selector.Belongs(Words[i].Word, WordChoices.PartOfSpeech.POS_NOUN))
            {
                // Rebuilds the running totals from each kept entry's own weight. Example: totals
                // 3, 5, 10 keeping entries 0 and 2 give 3 and 8.
                long wFreq = Words[i].CumulativeFreq - Words[i - 1].CumulativeFreq;
                prev += wFreq;
                subset.Add(new WordIndex(i, prev));
            }
        }

        return new WordSubset(subset);
    }

}
