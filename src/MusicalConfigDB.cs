/*
 * Bundle asset whose dic of MusicalConfig rows comes from "musical_unity".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class MusicalConfigDB : CSVScriptable<MusicalConfig>
{

}
