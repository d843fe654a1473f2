/*
 * Bundle asset type for NormalLocalizeConfig rows, used for "song_name" and "normal_localize".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class LocializeConfigDB : CSVScriptable<NormalLocalizeConfig>
{

}
