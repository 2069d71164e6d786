using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// First names by rank, a male and a female name per entry, weighted by rank.
/// </summary>
public class NameChoices : ListOfWords
{
    [System.Serializable]
    public struct SpecialtyStruct
    {
        public string MaleName;
        public string FemaleName;
        public long CumulativeFreq;
    }

    public SpecialtyStruct[] Names;

    /// <summary>
    /// The male or the female name of the entry, at random.
    /// </summary>
    public override string WordAtIndex(int ndx)
    {
        return Random.value < 0.5f ? Names[ndx].MaleName : Names[ndx].FemaleName;
    }

    public override string FindWord(float value)
    {
        return WordAtIndex(BinarySearchIndex((long)value));
    }

    /// <summary>
    /// First entry whose cumulative weight is at least lVal, searching from the median's half.
    /// </summary>
    public override int BinarySearchIndex(long lVal)
    {
        int leftSide = MedianIndex;
        int rightSide = Names.Length - 1;

        if (lVal < Names[MedianIndex].CumulativeFreq)
        {
            leftSide = 0;
            rightSide = MedianIndex;
        }

        while (rightSide > leftSide)
        {
            int bisection = (leftSide + rightSide) / 2;
            if (Names[bisection].CumulativeFreq < lVal)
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

    /// <summary>
    /// Entries with either name matching; every name is tested as a noun.
    /// </summary>
    public override WordSubset BuildSubset(WordSelectionSubset.StringSelector selector)
    {
        List<WordIndex> subset = new List<WordIndex>();
        long total = 0;
        for (int i = 0; i < Names.Length; i++)
        {
            if (selector.Belongs(Names[i].MaleName, WordChoices.PartOfSpeech.POS_NOUN)
                || selector.Belongs(Names[i].FemaleName, WordChoices.PartOfSpeech.POS_NOUN))
            {
                total += Weight(i);
                subset.Add(new WordIndex(i, total));
            }
        }
        return new WordSubset(subset);
    }

    /// <summary>
    /// Entries whose female (or male) name matches, weighted as in the whole list.
    /// </summary>
    public WordSubset BuildSubset(WordSelectionSubset.StringSelector selector, bool female)
    {
        List<WordIndex> subset = new List<WordIndex>();
        long total = 0;
        for (int i = 0; i < Names.Length; i++)
        {
            string name = female ? Names[i].FemaleName : Names[i].MaleName;
            if (selector.Belongs(name, WordChoices.PartOfSpeech.POS_NOUN))
            {
                total += Weight(i);
                subset.Add(new WordIndex(i, total));
            }
        }
        return new WordSubset(subset);
    }

    /// <summary>
    /// Fills up to n slots from offset with names from the subset's female and male parts, a coin
    /// toss deciding each time when both have names; returns how many slots were filled (0 when
    /// neither has any). Names already in toChoose, in any form, are avoided.
    /// </summary>
    public int ChooseWithoutDuplicates(string[] toChoose, WordSelectionSubset subset, int offset, int n)
    {
        WordSubset female = subset.FemaleSubset;
        WordSubset male = subset.MaleSubset;
        bool hasFemale = female != null && female.Subset.Count > 0;
        bool hasMale = male != null && male.Subset.Count > 0;
        if (!hasFemale && !hasMale)
            return 0;

        int filled = 0;
        for (int i = offset; i < offset + n; i++)
        {
            string word = null;
            for (int tries = 0; tries < MaxPickTries; tries++)
            {
                bool useFemale = hasFemale && (!hasMale || Random.value < 0.5f);
                WordSubset part = useFemale ? female : male;
                double max = part.Subset[part.Subset.Count - 1].CumulativeFreq;
                int ndx = part.GetIndex((float)(Random.value * max));
                word = useFemale ? Names[ndx].FemaleName : Names[ndx].MaleName;
                if (!AlreadyChosen(toChoose, i, word))
                    break;
            }
            toChoose[i] = word;
            filled++;
        }
        return filled;
    }

    private long Weight(int i)
    {
        return i == 0 ? Names[0].CumulativeFreq : Names[i].CumulativeFreq - Names[i - 1].CumulativeFreq;
    }

    private static bool AlreadyChosen(string[] toChoose, int count, string word)
    {
        string lemma = PhraseWord.GetSingularLowerCase(word);
        for (int i = 0; i < count; i++)
        {
            if (toChoose[i] != null && PhraseWord.GetSingularLowerCase(toChoose[i]) == lemma)
                return true;
        }
        return false;
    }
}
