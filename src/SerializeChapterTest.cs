using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// This was a "real" tool that took a text asset (ie. raw text input from Maya project) and
/// reserialized it after performing color and other normalizations (blender uses a different color channel
/// ordering for instance for textures vs colours).  This was written just prior to the GameProfile subsystem being
/// integrated, and later utilities were written in C++ that replaced the need for this tool.
///
/// </summary>
public class SerializeChapterTest : MonoBehaviour
{
    public TextAsset Xml;
	
	void Start ()
    {
        StartCoroutine(RunChapterDeserialize());
	}
	
	void Update ()
    {
	    
	}

    IEnumerator RunChapterDeserialize()
    {
        yield return new WaitForSeconds(0.1f);
        XmlSerializer ser = new XmlSerializer(typeof(StoryChapter));
        // The text is re-encoded to UTF-8 bytes so the serializer reads it from a stream.
        byte[] byteArray = Encoding.UTF8.GetBytes(Xml.text);
        MemoryStream stream = new MemoryStream(byteArray);
        StreamReader reader = new StreamReader(stream);
        XmlReaderSettings settings = new XmlReaderSettings();
        // With a null XmlResolver, external entities and DTDs referenced by the XML are not
        // fetched.
        settings.XmlResolver = null;
        StoryChapter c = ser.Deserialize(XmlReader.Create(reader, settings)) as StoryChapter;
        // OnLoadComplete is called before the null check, so a failed cast throws here before
        // "Deserialization failed" can be logged.
        c.OnLoadComplete();
        
        if (c == null)
        {
            Debug.Log("Deserialization failed");
        }
        else
        {
            Debug.Log(c.ToString());
            // This assumes at least one puzzle and one pword; an empty list throws.
            StoryChapterPuzzlePword pw = c.puzzle[0].pword[0];
            Debug.Log(pw.ew_algorithm + " " + c.puzzle[0].heart_count);
        }
    }
}
