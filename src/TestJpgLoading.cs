using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// This is a tool script used to load all of the jpg assets at runtime -- the goal here was to read
/// in jpeg assets on-the-fly to remove them from the bank built and distributed with the game build
/// (where os/device-specific compression and texturing decisions could be leveraged).  Although I was
/// able to determine that this was a valid strategy, the changes would have resulted in a deeper, more
/// specific integration with PNG/AndroidFileUtil/Unity that was not something we could have afforded
/// time-wise.  If this assets are all included in the build there is still a tremendous amount of time
/// spend at load time to process the JPG asset at load time, whereas GPU-specific cached textures would
/// be available without performing so.  This is a dead end and can be deleted.
/// </summary>
public class TestJpgLoading : MonoBehaviour
{
	IEnumerator Start()
    {
        // Three frames pass before loading so the timing reports are not mixed into scene startup.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // The starting size is replaced by LoadImage, which resizes the texture to match the
        // decoded image.
        Texture2D t2d = new Texture2D(1288, 920);
        byte[] data = ReadFile();
        LoadImage(t2d, data);
    }

    public static Texture2D LoadImage(string chapterName, string imgName)
    {
        // The path is built under Application.dataPath, which is the Assets folder in the editor,
        // so the files must be on disk there.
        string path = Path.DirectorySeparatorChar + "Resources" + Path.DirectorySeparatorChar + chapterName + Path.DirectorySeparatorChar + imgName;
    	path = Application.dataPath + path;
        Texture2D t2d = new Texture2D(1288, 920);
        byte[] data = ReadFile(path);
        LoadImage(t2d, data);
        return t2d;
    }

    static byte[] ReadFile(string fname)
    {
        // ProfileStruct starts timing when constructed, and Report gives the time since then,
        // measuring only the read.
        ProfileStruct ps = new ProfileStruct();
        byte[] data = File.ReadAllBytes(fname);
        ps.Report();
        return data;
    }

    static byte[] ReadFile()
    {
        ProfileStruct ps = new ProfileStruct();
        // The file extension is written as "._jpg", so Unity does not import it as a texture
        // asset.
        string subPath = @"" + Path.DirectorySeparatorChar + "Resources" + Path.DirectorySeparatorChar + "Chapter 1" + Path.DirectorySeparatorChar + "2_3_full_40._jpg";
        string path = Application.dataPath + subPath;
        byte[] data = File.ReadAllBytes(path);
        ps.Report();
        return data;
    }

    public static void LoadImage(Texture2D t2d, byte[] data)
    {
        ProfileStruct ps = new ProfileStruct();
        // Texture2D.LoadImage decodes the JPG on the CPU, and that is the cost being measured.
        t2d.LoadImage(data);
        ps.Report();
    }

    void Update()
    { 
    }
}
