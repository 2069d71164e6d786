using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The live image search that an image clue falls back to once the word's recorded images are
/// used, against the image search stand-in (stubs/ImageSearch) run on this machine.
/// </summary>
public class ImageSearchTests : PlayTests
{
    const int Port = 5071;

    [Fact]
    public void ImageClueBeyondTheRecordedOnesIsFoundByItsSearchTermsOrFails()
    {
        // Set before the game is built.
        Environment.SetEnvironmentVariable("GAME_IMAGE_SEARCH_URL", "http://127.0.0.1:" + Port + "/");
        Play play = Play.AtBuriedGold();
        PhraseWord word = PhraseObject.ActivePhrase.Words[0];
        Process server = StartServer();
        try
        {
            // Index 0 is bought and given time first, so the request at index 1 goes past it to
            // the live search.
            new MessageHintApplied(word, HintType.WORD_IMAGE_SEARCH, true, 0, false);
            play.Wait(3);
            new MessageHintApplied(word, HintType.WORD_IMAGE_SEARCH, true, 1, false);
            WaitFor(play, () => word.Hints.ImageSearchResult(1).Result != HintResult.ResultValue.IN_PROGRESS);
            HintCache.ISResult found = word.Hints.ImageSearchResult(1);
            Assert.Equal(HintResult.ResultValue.SUCCESS, found.Result);
            Assert.Contains("hidden-door.png", found.DisplayUrl);
            Assert.Equal(10, found.Image.width);
        }
        finally
        {
            // Kill(true) ends the whole process tree, including the program that dotnet run
            // launched. WaitForExit makes sure it is gone before the next word is tried.
            server.Kill(true);
            server.WaitForExit();
        }
        PhraseWord other = PhraseObject.ActivePhrase.Words[1];
        new MessageHintApplied(other, HintType.WORD_IMAGE_SEARCH, true, 0, false);
        play.Wait(3);
        new MessageHintApplied(other, HintType.WORD_IMAGE_SEARCH, true, 1, false);
        WaitFor(play, () => other.Hints.ImageSearchResult(1).Result != HintResult.ResultValue.IN_PROGRESS);
        // With no server listening, the other word's live search is expected to end in FAILURE.
        Assert.Equal(HintResult.ResultValue.FAILURE, other.Hints.ImageSearchResult(1).Result);
        server = StartServer(Application.persistentDataPath);
        new MessageHintApplied(word, HintType.WORD_IMAGE_SEARCH, true, 2, false);
        WaitFor(play, () => word.Hints.ImageSearchResult(2).Result != HintResult.ResultValue.IN_PROGRESS);
        server.Kill(true);
        Assert.Equal("Unable to download image", word.Hints.ImageSearchResult(2).DisplayUrl);
    }

    /// <summary>
    /// Up to 300 rounds of 0.1 game seconds (30 in all), each with a 20 ms real pause for
    /// background work. If the condition never holds, the method returns anyway and leaves the
    /// failure to the assertion that follows.
    /// </summary>
    static void WaitFor(Play play, Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            play.Wait(0.1f);
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// The stand-in, serving its own images or those of the given folder, once it answers.
    /// </summary>
    static Process StartServer(string folder = "stubs/ImageSearch/images", [CallerFilePath] string here = "")
    {
        // CallerFilePath gives this source file's path. Two GetDirectoryName steps climb from the
        // file through tests to the folder above it, where stubs/ImageSearch is resolved.
        string root = Path.GetDirectoryName(Path.GetDirectoryName(here));
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "run --project stubs/ImageSearch -- \"" + folder + "\" " + Port);
        start.WorkingDirectory = root;
        start.RedirectStandardOutput = true;
        Process server = Process.Start(start);
        using (HttpClient client = new HttpClient())
        {
            // Polled up to 120 times at 500 ms, about a minute. A refused connection surfaces from
            // .Result as an AggregateException and is retried.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    client.GetAsync("http://127.0.0.1:" + Port + "/Image").Result.EnsureSuccessStatusCode();
                    return server;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(500);
                }
            }
        }
        throw new TimeoutException("the image search stand-in did not start");
    }
}
