/*
 * Pairs a search GameObject with its hint type, word and use flags; Destroy removes the
 * GameObject.
 */
using UnityEngine;

public class SearchRepository
{
    public GameObject       Search;
    public HintType         HType;
    public string           WordText;
    public bool[]           UseList;

    public SearchRepository()
    {
    }

    public void Destroy()
    {
        Object.Destroy( Search );
    }
}
