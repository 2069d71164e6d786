/*
 * Sound callback that receives an AudioSource together with its PlayOptions.
 */
using UnityEngine;

public delegate void SoundUpdateFunction( AudioSource source, PlayOptions options );
