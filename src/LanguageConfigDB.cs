/*
 * Bundle asset whose dic of LanguageConfig rows comes from "language_localize".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class LanguageConfigDB : CSVScriptable<LanguageConfig>
{

}
