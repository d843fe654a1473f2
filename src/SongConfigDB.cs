/*
 * Bundle asset whose dic of SongConfig rows comes from "song_list_unity".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class SongConfigDB : CSVScriptable<SongConfig>
{

}
