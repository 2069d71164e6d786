/*
 * Fills the inherited CannedResults array with four prebuilt clue results: a tweet, a web result,
 * an image search carrying CannedImage, and song data. Each is tagged with a hint type and a
 * float. Unity runs Awake before Start, so the array exists before base.Start runs.
 */
#define _DEBUG
using System;
using UnityEngine;

public class TestFlow : GameFlow
{
    /// <summary>
    /// Texture placed into the canned image-search result; if it is left unassigned, that result
    /// carries a null image.
    /// </summary>
    public Texture2D CannedImage;

    private void Awake()
    {
        Tweet tweetResult = new Tweet();
        tweetResult.from_user_name = "Brienne";
        tweetResult.from_user = "@ExampleTweeter";
        tweetResult.created_at = DateTime.Now;
        tweetResult.text = "Come on now, this is a fake tweet that doesn't really exist right?";

        Web_BingResults webResultA = new Web_BingResults();
        webResultA.Title = "The Beatles - Come Together - YouTube";
        webResultA.DisplayUrl = "www.youtube.com/watch?v=axb2sHpGwHQ";
        webResultA.Description = "The Beatles - Come Together [HQ] Official Videoby frank musik ... Godsmack - Come Togetherby GodsmacksChannel 261,962 views · 4:46 ...";

        GameObject imgObj = new GameObject();
        // The image search is a component, so it needs a host GameObject; the object is created in
        // the scene and nothing here destroys it.
        JsonBingImageSearch bingImageSearch = imgObj.AddComponent<JsonBingImageSearch>();
        bingImageSearch.SourceImage = new DownloadedImage();
        bingImageSearch.SourceImage.Title = "Come Together New Work | JANE SAMPLE";
        bingImageSearch.SourceImage.DisplayUrl = "http://images.example/come-together-new-work.jpg";
        bingImageSearch.SourceImage.Image = 
            CannedImage;

        // All song fields are passed to CwSongData.Instantiate as one pipe-separated string.
        CwSongData songData = CwSongData.Instantiate("Come Together|1969|The Beatles|Apple Records");

        // The tweet entry alone passes an extra string argument after its float.
        CannedResults = new ResultsCan[4]
        {
            new CannedClueResult<Tweet>(HintType.WORD_TWITTER_SEARCH,tweetResult,0.75f,"fake"),
            new CannedClueResult<Web_BingResults>(HintType.WORD_WEB_SEARCH,webResultA,1.5f),
            new CannedClueResult<JsonBingImageSearch>(HintType.WORD_IMAGE_SEARCH,bingImageSearch,2.5f),
            new CannedClueResult<CommonWordData>(HintType.WORD_COMMON_HINT,songData,0f),
        };
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }
}
