/*
 * Listens for phrase-solved and word-solved messages and requests a new game after the first frame
 * ends. A phrase-solved message produces a victory message only when every loaded phrase reports
 * solved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Transitional class for refactoring the Solver utility namespace
/// </summary>
public class SolverState : MonoBehaviour {
	
	private void Start()
	{
		Messenger.Register(typeof(MessagePhraseSolved), gameObject);
		Messenger.Register(typeof(MessageWordSolved), gameObject);

		// The new-game coroutine starts only when Messenger.instance exists.
		if (Messenger.instance != null)
			StartCoroutine(LaunchNewGame());
	}
	
	private void Update()
	{
	}
	
	IEnumerator LaunchNewGame()
	{
		yield return new WaitForEndOfFrame();
		new MessageRequestNewGame();
	}
	
	// PhraseSolved
	public void _PhraseSolved(MessagePhraseSolved message)
	{
		bool complete = true;
		foreach (PhraseObject phrase in PhraseLoader.instance.Phrases)
		{
			if (!phrase.IsSolved())
			{
				complete = false;
				break;
			}
		}
		if (complete)
		{
			new MessageVictory();
		}
	}	
	
	public void _WordSolved(MessageWordSolved message)
	{
		if (!message.Word.Parent.IsSolved()) {
		}
	}
}
