/*
 * Declares three special file kinds: asset, version and patch list.
 */
using UnityEngine;

public enum SpecialFile
{
	FileAsset,
	FileVersion,
	FilePatchList
}
