/*
 * Loads the brand, place, name and word-frequency lists from text assets into the lists owned by
 * RandomWordChooser.instance, then lets it build its part-of-speech subsets. InternalLoad runs the
 * stages in a fixed order as a coroutine, waiting for the end of a frame between stages unless
 * Urgent is set, which spreads the loading over frames. Each loader stores running totals of
 * weight, keeps the final total as the maximum value, and stores the index of the half-way total
 * as MedianIndex to speed up lookups.
 */
using System;
using System.Collections;
using UnityEngine;


public class TextFileImport : LazyLoadResource 
{
	public TextAsset Countries;
    public TextAsset Names;
	public TextAsset States;
	public TextAsset US_Cities;
	public TextAsset World_Cities;
	public TextAsset Word_Frequency;
	public TextAsset Brands;

	/// <summary>
	/// The number of extra frames the word-list load is spread over when the load isn't urgent.
	/// </summary>
	public int WordLoadFrames = 3;

    protected override IEnumerator InternalLoad()
    {
		LoadBrands();
		if(!Urgent)
		{
            yield return new WaitForEndOfFrame();
        }
		LoadPlaces();
        if (!Urgent)
        {
            yield return new WaitForEndOfFrame();
        }
        LoadNames();
        if (!Urgent)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return  StartCoroutine(LazyLoadWords());

        // Subsets scan every kind of list, so they are built only after the whole word load has
        // finished.
        if (RandomWordChooser.instance != null)
        {
            RandomWordChooser.instance.OnWordListsLoaded();
        }
    }

    /// <summary>
    /// The asset alternates names and integer weights separated by spaces or newlines, so a name
    /// can't contain a space, and a trailing odd token is ignored. Example: the pairs A 5 and B 2
    /// give totals 5 and 7, MaximumValue 7, and a MedianIndex found by searching for 3.
    /// </summary>
    private void LoadBrands()
    {
        // Requires RandomWordChooser.instance to exist, since it is used here without a check.
        SpecialtyChoices choices = RandomWordChooser.instance.brands;
        string[] wordStr = Brands.text.Split(new char[] { ' ', '\n' });
        int n = wordStr.Length / 2;
        long cProb = 0;
        choices.Words = new SpecialtyChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < n; i++)
        {
            choices.Words[i].Word = wordStr[i * 2].Trim();

            long proportion = Convert.ToInt64(wordStr[i * 2 + 1]);
            cProb += proportion;
            choices.Words[i].CumulativeFreq = cProb;
        }
        choices.MaximumValue = cProb;
        choices.MedianIndex = choices.BinarySearchIndex(cProb / 2);
    }

    /// <summary>
    /// Loads four lists with the same format and steps as the brand list, each from its own asset,
    /// with totals restarting at zero for each list. An entry with an empty name throws
    /// MissingReferenceException, which stops the load coroutine.
    /// </summary>
    private void LoadPlaces()
    {
        // load countries
        SpecialtyChoices countries = RandomWordChooser.instance.countries;
        SpecialtyChoices states = RandomWordChooser.instance.states;
        SpecialtyChoices us = RandomWordChooser.instance.usCities;
        SpecialtyChoices wCities = RandomWordChooser.instance.worldCities;
        string[] wordStr = Countries.text.Split(new char[] { ' ', '\n' });
        int n = wordStr.Length / 2;
        long cProb = 0;
        countries.Words = new SpecialtyChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < n; i++)
        {
            countries.Words[i].Word = wordStr[i * 2].Trim();

            long proportion = Convert.ToInt64(wordStr[i * 2 + 1]);

            if (countries.Words[i].Word.Length <= 0)
            {
                throw new MissingReferenceException();
            }

            cProb += proportion;
            countries.Words[i].CumulativeFreq = cProb;
        }
        countries.MaximumValue = cProb;
        countries.MedianIndex = countries.BinarySearchIndex(cProb / 2);


        // load states
        wordStr = States.text.Split(new char[] { ' ', '\n' });
        int sN = wordStr.Length / 2;
        cProb = 0;
        states.Words = new SpecialtyChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < sN; i++)
        {
            states.Words[i].Word = wordStr[i * 2].Trim();

            long proportion = Convert.ToInt64(wordStr[i * 2 + 1]);

            if (states.Words[i].Word.Length <= 0)
            {
                throw new MissingReferenceException();
            }


            cProb += proportion;
            states.Words[i].CumulativeFreq = cProb;
        }
        states.MaximumValue = cProb;
        states.MedianIndex = states.BinarySearchIndex(cProb / 2);

        // load us
        wordStr = US_Cities.text.Split(new char[] { ' ', '\n' });
        sN = wordStr.Length / 2;
        cProb = 0;
        us.Words = new SpecialtyChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < sN; i++)
        {
            us.Words[i].Word = wordStr[i * 2].Trim();

            long proportion = Convert.ToInt64(wordStr[i * 2 + 1]);

            if (us.Words[i].Word.Length <= 0)
            {
                throw new MissingReferenceException();
            }


            cProb += proportion;
            us.Words[i].CumulativeFreq = cProb;
        }
        us.MaximumValue = cProb;
        us.MedianIndex = us.BinarySearchIndex(cProb / 2);

        // load worlds
        wordStr = World_Cities.text.Split(new char[] { ' ', '\n' });
        sN = wordStr.Length / 2;
        cProb = 0;
        wCities.Words = new SpecialtyChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < sN; i++)
        {
            wCities.Words[i].Word = wordStr[i * 2].Trim();

            long proportion = Convert.ToInt64(wordStr[i * 2 + 1]);

            if (wCities.Words[i].Word.Length <= 0)
            {
                throw new MissingReferenceException();
            }


            cProb += proportion;
            wCities.Words[i].CumulativeFreq = cProb;
        }
        wCities.MaximumValue = cProb;
        wCities.MedianIndex = wCities.BinarySearchIndex(cProb / 2);
    }

    /// <summary>
    /// Each line holds a male and a female name rather than a weight, so the weight comes from
    /// position and falls by 5 per line, making earlier lines more likely to be picked. Example:
    /// three lines give weights 20, 15, 10 and totals 20, 35, 45.
    /// </summary>
    private void LoadNames()
    {
        NameChoices choices = RandomWordChooser.instance.names;
        string[] wordStr = Names.text.Split(new char[] { ' ', '\n' });
        int n = wordStr.Length / 2;
        long cProb = 0;        
        int divisor = 5;
        // Scaling by n + 1 keeps every weight positive; the last line gets 10.
        int countScale = divisor * (n + 1);
        choices.Names = new NameChoices.SpecialtyStruct[wordStr.Length / 2];
        for (int i = 0; i < n; i++)
        {
            choices.Names[i].MaleName = wordStr[i * 2].Trim();
            choices.Names[i].FemaleName= wordStr[i * 2 + 1].Trim();

            long proportion = countScale - i * divisor;

            if (choices.Names[i].MaleName.Length <= 0)
            {
                throw new MissingReferenceException();
            }
            if (choices.Names[i].FemaleName.Length <= 0)
            {
                throw new MissingReferenceException();
            }


            cProb += proportion;
            choices.Names[i].CumulativeFreq = cProb;
        }
        choices.MaximumValue = cProb;
        choices.MedianIndex = choices.BinarySearchIndex(cProb / 2);
    }

    /// <summary>
    /// Records are separated by carriage returns. Each holds the word, a part-of-speech field whose
    /// first character is the code, and a decimal frequency, split at the first and last space.
    /// Words the common-words list recognises are dropped and add nothing to the total.
    /// </summary>
    IEnumerator LazyLoadWords()
    {
        WordChoices wChoices = RandomWordChooser.instance.words;
        string[] allFrequencies = Word_Frequency.text.Split(new char[] { '\r' });
        int nWords = allFrequencies.Length;
        double cFrequency = 0;

        if (!Urgent)
        {
            yield return new WaitForEndOfFrame();
        }


        // The output array is sized on the expectation of exactly this many common words, and the
        // assert after the loop checks the count.
        int assumedCommon = 121;
        WordChoices.WordStruct[] wc = new WordChoices.WordStruct[nWords - assumedCommon];
        int commonCount = 0;

        for (int i = 0; i < nWords; i++)
        {
            WordChoices.WordStruct ws = new WordChoices.WordStruct();

            int s1 = allFrequencies[i].IndexOf(' ');

            int s2 = allFrequencies[i].LastIndexOf(' ');

            string word = allFrequencies[i].Substring(0, s1);
            string wordPos = allFrequencies[i].Substring(s1 + 1, s2 - s1 - 1);
            string wordFrequency = allFrequencies[i].Substring(s2 + 1, allFrequencies[i].Length - s2 - 1);

            ws.Word = word;
            ws.Pos = WordChoices.GetPartOfSpeech(wordPos[0]);

            if (PhraseLoader.instance.CommonWords.IsCommonLower(ws.Word))
            {
                commonCount++;
                continue;
            }
            
            double freq = Convert.ToDouble(wordFrequency);
            cFrequency += freq;
            ws.CumulativeFreq = cFrequency;

            // Subtracting commonCount packs the kept words together, leaving no gaps for the
            // skipped ones.
            wc[i - commonCount] = ws;

            if (!Urgent)
            {
                if (i > 0)
                {
                    // Example: 4000 records with WordLoadFrames 3 give a divisor of 1000, so the
                    // load yields at records 1000, 2000 and 3000, unless one of those was a common
                    // word skipped by continue.
                    int divisor = nWords/(WordLoadFrames + 1);
                    // Evenly spaced out frames
                    if (i % (divisor) == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        Asserts.Assert(assumedCommon == commonCount);

        wChoices.Words = wc;
        nWords = wChoices.Words.Length;
        wChoices.MaximumValue = -1; // Means max value isn't actually long
        // MaxV carries the true total as a double, and WordChoices.GetMaxValue returns it.
        wChoices.MaxV = cFrequency;
        // Uses the double overload, since the long overload in WordChoices returns -1.
        wChoices.MedianIndex = wChoices.BinarySearchIndex(cFrequency / 2);
    }
}
