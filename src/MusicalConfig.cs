/*
 * Musical table row; CSV cells fill these public fields by header name.
 */
using System;

[Serializable]
public class MusicalConfig : ExternalMembers
{
    public string name;
    public string icon;
    public int lock_type;
    public int lock_condition;
    public int unlock_val;
    public int recommend;
}
