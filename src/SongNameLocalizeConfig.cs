/*
 * Row type for a localized song-name table: a key column NAME and one string column per language
 * code.
 */
using System;

using UnityEngine;

[Serializable]
public class SongNameLocalizeConfig : ExternalMembers
{
    public string NAME;
    public string EN;
    public string CN;
    public string TW;
    public string RU;
    public string DE;
    public string KR;
    public string JP;
    public string FR;
    public string AR;
    public string ES;
    public string IT;
}
