/*
 * Bundle asset whose dic of SongCatalogConfig rows comes from "song_catalog".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class SongCatalogConfigDB : CSVScriptable<SongCatalogConfig>
{

}
