/*
 * Splits a prompt string into a lead clause and a subject clause at a single '^' marker.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PhrasePrompt {
	public string LeadClause;
	public string SubjectClause;

	protected PhrasePrompt() {
	}

	public PhrasePrompt(string lead, string subject) {
		LeadClause = lead;
		SubjectClause = subject;
	}

	/// <summary>
	/// "Find the^hidden word" gives lead "Find the" and subject "hidden word". With no marker the
	/// lead is empty. Two or more markers return null with a warning.
	/// </summary>
	public static PhrasePrompt ParsePrompt(string fullPrompt) {
		if (string.IsNullOrEmpty(fullPrompt)) {
			return null;
		}
		PhrasePrompt pp;
		if (fullPrompt.Contains("^")) {
			string[] pieces = fullPrompt.Split ('^');
			if (pieces.Length != 2) {
				Debug.LogWarning(string.Format("Unable to parse prompt \"{0}\"",fullPrompt));
				return null;
			}
			pp = new PhrasePrompt();
			pp.LeadClause = pieces[0];
			pp.SubjectClause = pieces[1];
		} else {
			pp = new PhrasePrompt();
			pp.LeadClause = string.Empty;
			pp.SubjectClause = fullPrompt;
		}
		return pp;
	}
}
