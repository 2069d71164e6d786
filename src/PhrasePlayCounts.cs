/*
 * Keeps one play record per phrase theme and stores the list as XML in the app's persistent data
 * folder. ProcessChoices brings a loaded list in line with the current themes: it appends records
 * for unseen themes, then keeps only records flagged as existing. Played flags move in and out as
 * a BitArray whose bit i is the inverse of record i's Played flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class PhrasePlayCounts {
	private List<PhrasePlay> PlayList;

	public PhrasePlayCounts() {
		PlayList = null;
	}
	
	public PhrasePlayCounts(int nThemes) {
		PlayList = new List<PhrasePlay>(nThemes);
	}

	/// <summary>
	/// Example: Played flags [true, false, false] give bits [false, true, true]. Returns null when
	/// no list was created or loaded.
	/// </summary>
	public BitArray usedBits {
		get {
			if (PlayList == null) {
				return null;
			}
			BitArray bits = new BitArray(PlayList.Count);
			int i = 0;
			foreach (PhrasePlay pp in PlayList) {
				bits[i] = ! pp.Played;
				i++;
			}
			return bits;
		}
	}

	public void Reset() {
		foreach (PhrasePlay pp in PlayList) {
			pp.Played = false;
		}
	}

	public PhrasePlay PlayFromTheme(string theme) {
		foreach (PhrasePlay p in PlayList) {
			if (string.Equals(p.Theme, theme)) {
				return p;
			}
		}
		return null;
	}

	public void ProcessChoices(List<PhraseChoice> choices) {
		PhrasePlay p;
		foreach(PhraseChoice pc in choices) {
			p = PlayFromTheme(pc.Theme);
			if (p != null) {
				p.Exists = true;
			} else {
				PlayList.Add(new PhrasePlay(pc.Theme));
			}
		}

		// The list is rebuilt in its existing order, so bit positions shift when records are
		// dropped.
		List<PhrasePlay> updatedList = new List<PhrasePlay>(choices.Count);
		foreach(PhrasePlay pp in PlayList) {
			if (pp.Exists) {
				updatedList.Add(pp);
			}
		}
		PlayList = updatedList;
	}

	public void ProcessUsedBits(BitArray bits) {
		int i = 0;
		foreach (PhrasePlay pp in PlayList) {
			// bits must hold at least as many entries as the list. A set bit means the record has
			// not been played.
			pp.Played = ! bits[i];
			i++;
		}
	}

	public static string persistentFileName {
		get {
			return Application.persistentDataPath + 
				Path.DirectorySeparatorChar + "PhrasePlayCounts.xml";
		}
	}

	/// <summary>
	/// Any failure, such as a missing file, is logged and yields null.
	/// </summary>
	public static PhrasePlayCounts LoadPersistent() {
		try {
			XmlSerializer s = new XmlSerializer(typeof(List<PhrasePlay>));
			TextReader r = new StreamReader(persistentFileName);
			PhrasePlayCounts counts = new PhrasePlayCounts();
			counts.PlayList = (List<PhrasePlay>) s.Deserialize(r);
			r.Close();
			return counts;
		} catch (Exception e) {
			Debug.Log(e);
		}
		return null;
	}

	public void SavePersistent() {
		string fName = persistentFileName;
		Debug.Log("SavePersistent: " + fName);
		try {
			XmlSerializer s = new XmlSerializer(typeof(List<PhrasePlay>));
			TextWriter w = new StreamWriter(fName);
			s.Serialize(w, PlayList);
			w.Close();
		} catch (Exception e) {
			Debug.Log(e);
		}
	}
}
