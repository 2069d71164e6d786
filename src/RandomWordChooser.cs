/*
 * Fills arrays of strings with random words, mixing a small random number of place names, person
 * names and brands in before the ordinary dictionary words. Awake makes one persistent instance
 * that owns every word list. A loader fills those lists and then calls OnWordListsLoaded, which
 * builds the shared part-of-speech subsets. ChooseWords fills slots from wordOffset onward in the
 * order places, names, brands, general words, passing the lemmas of the words before the offset to
 * each list's ChooseWithoutDuplicates, and then varies the capitalization of the general words.
 * GetSubset turns a selector string from a puzzle word into a WordSelectionSubset that restricts
 * every list to matching entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomWordChooser : MonoBehaviour 
{
    /// <summary>
    /// Set by the first Awake; the loader, WordSelectionSubset and GetSubset reach the lists
    /// through this field.
    /// </summary>
    public static RandomWordChooser instance = null;

    /// <summary>
    /// PLACE_MAX sizes both the places array and WordSelectionSubset.PlaceSubsets; the other values
    /// must follow the order places is filled in Awake.
    /// </summary>
    public enum PlaceEnum
    {
        PLACE_COUNTRY,
        PLACE_STATE,
        PLACE_US_CITY,
        PLACE_WORLD_CITY,
        PLACE_MAX
    }

    public SpecialtyChoices countries;
    public SpecialtyChoices states;
    public SpecialtyChoices usCities;
    public SpecialtyChoices worldCities;
    public SpecialtyChoices brands;

    public NameChoices names;
    public WordChoices words;

    // array of words that are being chosen from
    public string[] GameWords;
    // Dictionary words have different casing behavior
    public ListOfWords[] DictionaryWords;

    /// <summary>
    /// Indexed by the place kind that placeChooser returns.
    /// </summary>
    readonly SpecialtyChoices[] places = new SpecialtyChoices[(int)PlaceEnum.PLACE_MAX];
    /// <summary>
    /// Supplies the place-kind index for each place slot, over a range of PLACE_MAX.
    /// </summary>
    ChooseElimination placeChooser;

    public WordSelectionSubset VerbSubset;
    public WordSelectionSubset NounSubset;
    public WordSelectionSubset AdverbSubset;
    public WordSelectionSubset AdjectiveSubset;
    public WordSelectionSubset DeterminerSubset;

    /// <summary>
    /// Upper bounds, as fractions of the array length, on how many slots get places, names and
    /// brands; the actual share is the bound times the square of a uniform random value.
    /// </summary>
    public float MaxPlacePercentage = 0.02f;
    public float MaxNamePercentage = 0.03f;
    public float MaxBrandPercentage = 0.01f;
    /// <summary>
    /// Chance that a general word gets its first letter uppercased when capType is neither UPPER
    /// nor LOWER.
    /// </summary>
    public float CapitalizationPercentage = .2f;
    public float CommonCapPercentage = .10f;

    void Awake()
    {
        if(instance == null)
        {   // Only one instance of the Instance
            instance = this;
        }
        else
        {
            // A later copy destroys its whole GameObject and returns before creating any lists, so
            // the first instance's lists stay the ones in use.
            Destroy(this.gameObject);
            return;
        }

        // The lists start empty; TextFileImport fills their arrays later.
        countries = new SpecialtyChoices();
        states = new SpecialtyChoices();
        usCities = new SpecialtyChoices();
        worldCities = new SpecialtyChoices();
        brands = new SpecialtyChoices();

        names = new NameChoices();
        words = new WordChoices();

        // places list
        places[0] = countries;
        places[1] = states;
        places[2] = usCities;
        places[3] = worldCities;

        placeChooser = new ChooseElimination((int)PlaceEnum.PLACE_MAX);

        DictionaryWords = new ListOfWords[2];
        DictionaryWords[0] = words;
        DictionaryWords[1] = names;

        // Keeps the loaded lists alive across scene changes.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Must run after every list is loaded, because each WordSelectionSubset scans all lists when
    /// constructed; TextFileImport calls it at the end of its load. Building these five once lets
    /// GetPosSubset hand out shared subsets instead of rescanning.
    /// </summary>
    public void OnWordListsLoaded()
    {
        VerbSubset = new WordSelectionSubset(
            new PartOfSpeechSelector(WordChoices.PartOfSpeech.POS_VERB));
        NounSubset = new WordSelectionSubset(
            new PartOfSpeechSelector(WordChoices.PartOfSpeech.POS_NOUN));
        AdverbSubset = new WordSelectionSubset(
            new PartOfSpeechSelector(WordChoices.PartOfSpeech.POS_ADVERB));
        AdjectiveSubset = new WordSelectionSubset(
            new PartOfSpeechSelector(WordChoices.PartOfSpeech.POS_ADJECTIVE));
        DeterminerSubset = new WordSelectionSubset(
            new PartOfSpeechSelector(WordChoices.PartOfSpeech.POS_DETERMINER_PROPERTY));

    }


    // Get lemmas so avoid picking forms
    public string[] GetLemmas(string[] original, int offset)
    {
        // Only the first offset entries get lemmas; later entries stay null because ChooseWords is
        // about to fill those slots. Example: offset 2 on a length-5 array gives two lemmas and
        // three nulls.
        string[] lemmas = new string[original.Length];
        for(int i = 0; i < offset; i++)
        {
            lemmas[i] = PhraseWord.GetSingularLowerCase(original[i]);
        }

        return lemmas;
    }

    // offset is where to start choosing words.
    public void ChooseWords(string[] toChoose, int wordOffset = 0, GameStateManager.Capitalization capType = GameStateManager.Capitalization.RANDOM)
    {
        int n = toChoose.Length;
        int i = wordOffset;
        // square random value before applying percentage adds more to lower values
        float frac = Random.value;
        // The + 0.5 rounds to nearest. Example: n = 200 and frac = 0.5 give 0.25 * 0.03 * 200 +
        // 0.5 = 2 names. With the default bounds, an array under 17 slots never gets a name, since
        // even frac = 1 leaves the value below 1.
        int nNames = (int)(frac * frac * MaxNamePercentage * n + 0.5f);
        frac = Random.value;
        int nPlaces = (int)(frac * frac * MaxPlacePercentage * n + 0.5f);
        frac = Random.value;
        int nBrands = (int)(frac * frac * MaxBrandPercentage * n + 0.5f);

        string[] lemmas = GetLemmas(toChoose, wordOffset);

        // Each place slot picks a place kind on its own and takes one word from that list; the
        // loop also stops once the array is full.
        for (int j = 0; j < nPlaces && i < n; j++, i++)
        {
            placeChooser.Choose(out int k);
            SpecialtyChoices place = places[k];
            place.ChooseWithoutDuplicates(toChoose, i, 1, lemmas);
        }

        // Factor in failure to find enough places
        nNames = Mathf.Min(nNames, n - i);
        // Names, then brands, take the next consecutive slots; clamping to n - i keeps them inside
        // the array.
        names.ChooseWithoutDuplicates(toChoose, i, nNames, lemmas);

        i += nNames;
        // Factor in failure
        nBrands = Mathf.Min(nBrands, n - i);
        brands.ChooseWithoutDuplicates(toChoose, i, nBrands, lemmas);

        i += nBrands;
        // Every remaining slot gets a general dictionary word.
        int wordCount = n - i;

        words.ChooseWithoutDuplicates(toChoose, i, wordCount, lemmas);
        // Capitalization touches only the general-word slots, since i already points past the
        // places, names and brands.
        for (;i < n; ++i)
        {
            toChoose[i] = CapitalizeWord(toChoose[i], capType);
        }
    }

    /// <summary>
    /// Same slot layout as the other overload, but each list draws only from the subset's matching
    /// entries; a null subset falls back to unrestricted choice.
    /// </summary>
    public void ChooseWords(string[] toChoose, WordSelectionSubset subset, int wordOffset = 0, GameStateManager.Capitalization capType = GameStateManager.Capitalization.RANDOM)
    {
        if(subset == null)
        {
            ChooseWords(toChoose, wordOffset, capType);
            return;
         }

        int n = toChoose.Length;
        int i = wordOffset;

        string[] allLemmas = GetLemmas(toChoose, wordOffset);

        // square random value before applying percentage adds more to lower values
        float frac = Random.value;
        int nNames = (int)(frac * frac * MaxNamePercentage * n + 0.5f);
        frac = Random.value;
        int nPlaces = (int)(frac * frac * MaxPlacePercentage * n + 0.5f);
        frac = Random.value;
        int nBrands = (int)(frac * frac * MaxBrandPercentage * n + 0.5f);

        for (int j = 0; j < nPlaces && i < n; j++, i++)
        {
            placeChooser.Choose(out int k);
            SpecialtyChoices place = places[k];
            // When the chosen kind has no matching entries, the slot is left for later lists, and
            // that attempt still uses up one of nPlaces.
            if(subset.PlaceSubsets[k].Subset.Count > 0)
            {
                place.ChooseWithoutDuplicates(toChoose, i, 1, subset.PlaceSubsets[k], allLemmas);
            }
            else
            {
                i--; // Undo adding 1 if nothing to add.
            }
        }

        // Factor in failure to find enough places
        nNames = Mathf.Min(nNames, n - i);
        // This names overload returns how many names it wrote, so i advances by that count rather
        // than by nNames.
        i += names.ChooseWithoutDuplicates(toChoose, subset, i, nNames);

        // Factor in failure
        nBrands = Mathf.Min(nBrands, n - i);
        if (subset.BrandSubset.Subset.Count > n)
        {
            brands.ChooseWithoutDuplicates(toChoose, i, nBrands, subset.BrandSubset, allLemmas);
            i += nBrands;
        }

        int wordCount = n - i;
        // The remaining slots draw only from the matching dictionary words.
        words.ChooseWithoutDuplicates(toChoose, i, wordCount, subset.WordChoiceSubset, allLemmas);
        for (; i < n; ++i)
        {
            toChoose[i] = CapitalizeWord(toChoose[i], capType);
        }
    }

    /// <summary>
    /// Only the first character is changed. Example: "apple" becomes "Apple" under UPPER and stays
    /// "apple" under LOWER; any other capType uppercases it with probability
    /// CapitalizationPercentage. An empty string falls through unchanged.
    /// </summary>
    string CapitalizeWord(string original, GameStateManager.Capitalization capType)
    {
        if(original == null)
        {
            return null;
        }

        if (original.Length == 1)
        {
            // The lone pronoun is uppercased whatever capType asks for.
            if (original == "i" || original == "I")
            {
                return "I";
            }

            if (capType == GameStateManager.Capitalization.UPPER)
            {
                return string.Format("{0}", char.ToUpper(original[0]));
            }
            else if (capType == GameStateManager.Capitalization.LOWER)
            {
                return string.Format("{0}", char.ToLower(original[0]));
            }
            else if (Random.value < CapitalizationPercentage)
            {
                return string.Format("{0}", char.ToUpper(original[0]));
            }
        }
        else if (original.Length > 1)
        {
            if (capType == GameStateManager.Capitalization.UPPER)
            {
                return string.Format("{0}{1}", char.ToUpper(original[0]), original.Substring(1));
            }
            else if (capType == GameStateManager.Capitalization.LOWER)
            {
                return string.Format("{0}{1}", char.ToLower(original[0]), original.Substring(1));
            }
            else if (Random.value < CapitalizationPercentage)
            {
                return string.Format("{0}{1}", char.ToUpper(original[0]), original.Substring(1));
            }
        }


        return original;
    }


    /// <summary>
    /// The first token from StandardSplit names the selector case-insensitively, and the remaining
    /// tokens go to parms. Empty or tokenless input returns null, which ChooseWords treats as no
    /// restriction.
    /// </summary>
    public static WordSelectionSubset GetSubset(string selectorString, StoryChapterPuzzlePword word)
    {
        if(string.IsNullOrEmpty(selectorString))
        {
            return null;
        }

        string[] tokens = StringUtils.StandardSplit(selectorString);
        if(tokens == null || tokens.Length <= 0)
        {
            return null;
        }

        string selectorName = tokens[0].ToLower();
        string[] parms = null;
        if(tokens.Length > 1)
        {
            parms = new string[tokens.Length - 1];
            for(int i = 1; i < tokens.Length; i++)
            {
                parms[i - 1] = tokens[i];
            }
        }


        WordSelectionSubset newSubset = null;
        // Reuses the shared subsets from OnWordListsLoaded, avoiding a scan of every list; other
        // selectors build a new subset, which scans all lists on each call.
        if(selectorName == "pos")
        {   // Overload for pos when left out of defined list
            newSubset = instance.GetPosSubset(word, parms);
        }
        else
        {
            WordSelectionSubset.StringSelector selector = GetSelector(selectorName, parms, word);
            if (selector == null)
            {
                // An unknown name is logged and yields null, so the caller gets unrestricted
                // choice.
                Debug.LogError(string.Format("No selector function for \"{0}\"", selectorName));
                return null;
            }


            newSubset = new WordSelectionSubset(selector);
        }

        return newSubset;
    }

    /// <summary>
    /// Returns null for any name other than the three listed; names must already be lowercase, as
    /// GetSubset passes them.
    /// </summary>
    public static WordSelectionSubset.StringSelector GetSelector(string selectorName, string[] parms, StoryChapterPuzzlePword word)
    {
        if(selectorName == "firstletter")
        {
            return new FirstLetterSelector(word);
        }
        if (selectorName == "pos")
        {
            return new PartOfSpeechSelector(word);
        }
        if(selectorName == "lettercount")
        {
            return new LetterCountSelector(word);
        }

        return null;
    }

    /// <summary>
    /// Maps the puzzle word's part of speech to one of five basic buckets and returns the matching
    /// prebuilt subset; these are null until OnWordListsLoaded has run.
    /// </summary>
    public WordSelectionSubset GetPosSubset(StoryChapterPuzzlePword word, string[] parms)
    {
        WordChoices.PartOfSpeech basicPos = WordChoices.ToBasicPos(PhraseLoader.instance.PoSpeech.GetPartOfSpeech(word.pos));

        switch (basicPos)
        {
            case WordChoices.PartOfSpeech.POS_VERB:
                return VerbSubset;
            case WordChoices.PartOfSpeech.POS_NOUN:
                return NounSubset;
            case WordChoices.PartOfSpeech.POS_ADVERB:
                return AdverbSubset;
            case WordChoices.PartOfSpeech.POS_ADJECTIVE:
                return AdjectiveSubset;
            case WordChoices.PartOfSpeech.POS_DETERMINER_PROPERTY:
                return DeterminerSubset;
            // Noun fail-safes
            default:
                Debug.Log("Unable to find subset for basic POS " + basicPos.ToString());
                return NounSubset;
        }
    }

    #region Subsets

    /// <summary>
    /// Matches words whose first letter equals the solution's first letter, ignoring case; an empty
    /// solution makes the constructor throw.
    /// </summary>
    public class FirstLetterSelector : WordSelectionSubset.StringSelector
    {
        public char FirstLetter;
        public FirstLetterSelector(StoryChapterPuzzlePword word)
        {
            FirstLetter = char.ToLower(word.solution[0]);
        }

        public bool Belongs(string s, WordChoices.PartOfSpeech pos)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            return char.ToLower(s[0]) == FirstLetter;
        }
    }

    /// <summary>
    /// Compares basic parts of speech only and ignores the string. SpecialtyChoices.BuildSubset
    /// reports every entry as POS_NOUN, so only noun selectors match places and brands.
    /// </summary>
    public class PartOfSpeechSelector : WordSelectionSubset.StringSelector
    {
        public WordChoices.PartOfSpeech Pos;
        public PartOfSpeechSelector(StoryChapterPuzzlePword word)
        {
            Pos = WordChoices.ToBasicPos(PhraseLoader.instance.PoSpeech.GetPartOfSpeech(word.pos));
        }

        public PartOfSpeechSelector(WordChoices.PartOfSpeech basicPos)
        {
            Pos = basicPos;
        }

        public bool Belongs(string s, WordChoices.PartOfSpeech pos)
        {
            return WordChoices.ToBasicPos(pos) == Pos;
        }
    }

    /// <summary>
    /// Matches words with exactly as many characters as the puzzle solution.
    /// </summary>
    public class LetterCountSelector : WordSelectionSubset.StringSelector
    {
        public int wLength;
        public LetterCountSelector(StoryChapterPuzzlePword word)
        {
            wLength = word.solution.Length;
        }

        public bool Belongs(string s, WordChoices.PartOfSpeech pos)
        {
            return s.Length == wLength;
        }
    }

    #endregion // Subsets

}
