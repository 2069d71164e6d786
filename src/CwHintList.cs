using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The common-word clues, read on first use from the text resource CommonWordHints: one clue per
/// line, "word|KIND|fields", where KIND and fields are
/// SONG|Title|Year|Artist|Label, BOOK|Title|Author,
/// MOVIE|Title|Director|Actor1|Role1|Actor2|Role2, QUOTATION|Quote|Author|Source or SAYING|Saying.
/// A clue's index is its line among the clues, which saved games keep.
/// </summary>
public static class CwHintList
{
    public static string ResourceName = "CommonWordHints";

    private static List<string> sWords;
    private static List<CommonWordData> sData;

    /// <summary>
    /// A clue for the lowercase common word, picked at random among its clues; null, and index
    /// -1, when it has none.
    /// </summary>
    public static CommonWordData GetData(string lowerText, out int index)
    {
        Load();
        List<int> matches = new List<int>();
        for (int i = 0; i < sWords.Count; i++)
        {
            if (sWords[i] == lowerText)
                matches.Add(i);
        }
        if (matches.Count == 0)
        {
            index = -1;
            return null;
        }
        index = matches[Random.Range(0, matches.Count)];
        return sData[index];
    }

    /// <summary>
    /// The clue at an index GetData gave; null when out of range.
    /// </summary>
    public static CommonWordData GetDataAt(int index)
    {
        Load();
        if (index < 0 || index >= sData.Count)
            return null;
        return sData[index];
    }

    private static void Load()
    {
        if (sData != null)
            return;
        sWords = new List<string>();
        sData = new List<CommonWordData>();
        TextAsset text = Resources.Load(ResourceName, typeof(TextAsset)) as TextAsset;
        foreach (string line in text.text.Split('\n'))
        {
            string l = line.Trim();
            if (l.Length == 0)
                continue;
            string[] f = l.Split('|');
            CommonWordData data = Parse(f);
            if (data == null)
            {
                Debug.LogError("Bad common-word clue: " + l);
                continue;
            }
            sWords.Add(f[0].ToLower());
            sData.Add(data);
        }
    }

    private static CommonWordData Parse(string[] f)
    {
        if (f.Length < 3)
            return null;
        switch (f[1])
        {
            case "SONG":
                if (f.Length < 6)
                    return null;
                return CwSongData.Instantiate(string.Join("|", f, 2, 4));
            case "BOOK":
                if (f.Length < 4)
                    return null;
                CwBookData book = new CwBookData();
                book.labelText = "Book Title";
                book.bodyText = f[2];
                book.Author = f[3];
                return book;
            case "MOVIE":
                if (f.Length < 8)
                    return null;
                CwMovieData movie = new CwMovieData();
                movie.labelText = "Movie Title";
                movie.bodyText = f[2];
                movie.Director = f[3];
                movie.Actor1 = f[4];
                movie.Role1 = f[5];
                movie.Actor2 = f[6];
                movie.Role2 = f[7];
                return movie;
            case "QUOTATION":
                if (f.Length < 5)
                    return null;
                CwQuotationData quote = new CwQuotationData();
                quote.labelText = "Quotation";
                quote.bodyText = f[2];
                quote.Author = f[3];
                quote.Source = f[4];
                return quote;
            case "SAYING":
                CwSayingData saying = new CwSayingData();
                saying.labelText = "Saying";
                saying.bodyText = f[2];
                return saying;
        }
        return null;
    }
}
