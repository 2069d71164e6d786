/*
 * Restricts every word list to the entries a selector accepts, storing each restriction as a
 * WordSubset of original indexes with rebuilt running totals. WordSubset.GetIndex maps a value
 * below the subset's total back to an index in the full list.
 */
using System.Collections.Generic;

public struct WordIndex
{
    public int Index;
    public double CumulativeFreq;
    public WordIndex(int ndx, double freq)
    {
        Index = ndx;
        CumulativeFreq = freq;
    }
}

public class WordSubset
{
    public List<WordIndex> Subset;

    public WordSubset(List<WordIndex> subset)
    {
        Subset = subset;
    }

    /// <summary>
    /// Returns the original list index of the first entry whose running total is at least lVal; an
    /// empty Subset makes Subset[0] throw, which is why the place choices check Count first.
    /// </summary>
    public int GetIndex(float lVal)
    {
        int leftSide = 0;
        int rightSide = Subset.Count - 1;

        while (rightSide > leftSide)
        {
            int bisection = (leftSide + rightSide) / 2;
            if (Subset[bisection].CumulativeFreq < lVal)
            {
                leftSide = bisection + 1;
            }
            else
            {
                rightSide = bisection;
            }
        }
        return Subset[leftSide].Index;
    }
}

public class WordSelectionSubset
{
    public WordSubset WordChoiceSubset;

    public WordSubset FemaleSubset;
    public WordSubset MaleSubset;

    public WordSubset BrandSubset;

    /// <summary>
    /// The order matches RandomWordChooser's places array, since the same index picks from both.
    /// </summary>
    public WordSubset[] PlaceSubsets = new WordSubset[(int)RandomWordChooser.PlaceEnum.PLACE_MAX];

    public delegate WordSubset ListCut(ListOfWords words);
    /// <summary>
    /// Scans every list once, so all lists must be loaded first; female and male names get separate
    /// subsets.
    /// </summary>
    public WordSelectionSubset(StringSelector selector)
    {
        ProfileStruct prof = new ProfileStruct();

        RandomWordChooser rwc = RandomWordChooser.instance;
        WordChoiceSubset = rwc.words.BuildSubset(selector);
        BrandSubset = rwc.brands.BuildSubset(selector);

        FemaleSubset = rwc.names.BuildSubset(selector, true);
        MaleSubset = rwc.names.BuildSubset(selector, false);

        PlaceSubsets[0] = rwc.countries.BuildSubset(selector);
        PlaceSubsets[1] = rwc.states.BuildSubset(selector);
        PlaceSubsets[2] = rwc.usCities.BuildSubset(selector);
        PlaceSubsets[3] = rwc.worldCities.BuildSubset(selector);

        prof.Report();
    }

    public interface StringSelector
    {
        bool Belongs(string s, WordChoices.PartOfSpeech pos);
    }
}
