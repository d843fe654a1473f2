/*
 * Row type for a song catalog table, holding a display name and an icon.
 */
using System;

using UnityEngine;

[Serializable]
public class SongCatalogConfig : ExternalMembers
{
    public string Name;
    public string Icon;
}
