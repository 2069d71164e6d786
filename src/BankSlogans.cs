/*
 * Declares BankSlogans as a GestureReceiver subclass that adds no members.
 */
using UnityEngine;

public class BankSlogans : GestureReceiver
{
}
