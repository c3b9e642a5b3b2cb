/*
 * An asset pairing a Type tag with fields for a clip, a number and a mutato type.
 */
using System;
using UnityEngine;

[Serializable]
public class RobotAudioStaticData : ScriptableObject
{
    public enum Type
    {
        AudioClip,
        Number,
        Mutato
    }

    public Type type;
    public AudioClip audioClip;
    public int number;
    public MutatoData.Type mutato;
}
