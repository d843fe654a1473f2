/*
 * Builds the file paths and URLs for asset-bundle content, the version file and the patch list.
 * The directories form a chain starting from Application.persistentDataPath: first the deposit
 * directory, then the update directory inside it named by assetPackage, then the manifest and
 * record paths. Most of these are computed on first access and cached in a private field.
 * getGameInfo reads a special file's lines from disk when the file exists, and otherwise from a
 * bundled Resources text asset. Init creates the update directory, so it must run before anything
 * is written there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;

public class AssetPathManager : SimpleSingleton<AssetPathManager> {
    #region Variable
    #region 不需要帮助
    //包之间的分隔符
    public readonly char splitAsset = '|';

    private string operatorPackageName = string.Empty;

    public readonly string wrongCode = "-1";

    /// <summary>
    /// Paired with versionAssetName in getGameInfo for the version file, just as patchHashName is
    /// paired with patchAssetName for the patch list.
    /// </summary>
    public readonly string versionHashName = "092b256667ed6dc4aa7d39a189af9f41";

    public readonly string versionAssetName = "Version";

    public readonly string patchHashName = "cd947298570d8a4469a822d036203f96";

    public readonly string patchAssetName = "Patchlist";

    public string hashNameConfigTable = string.Empty;

    public bool isReadExternAsset;

    public bool isuseFullPackage;

    public Dictionary<string, string[]> dynloadListAsset;

    #endregion
    #endregion

    #region Property
    public string gamePackageName {
        get {
            return "FANFANDOU";
        }
    }

    #region about dynload
    /// <summary>
    /// Maps a LoadDirectoryStyle to a root directory. PathNormal and any unlisted value give the
    /// deposit directory. PathRecord gives the AssetImportRecord folder inside it, and PathUpdate
    /// gives the update directory.
    /// </summary>
    public string getNeedDirectory(LoadDirectoryStyle style)
    {
        string result;
        switch (style)
        {
            case LoadDirectoryStyle.PathNormal:
                result = assetDepositDirectory; break;
            case LoadDirectoryStyle.PathRecord:
                result = dycLoadAssetDirectory; break;
            case LoadDirectoryStyle.PathUpdate:
                result = assetUpdateOutPath; break;
            default:
                result = assetDepositDirectory; break;
        }
        return result;
    }
    #endregion

    private string _versionPathOuter;

    public string assetPackage {
        get {
            return "c562rtghjy4561gr34h4566h5";
        }
    }

    //文件夹和文件
    public string versionPathInner {
        // Resources.Load takes a path relative to a Resources folder without a file extension,
        // which is why the inner paths have no .txt.
        get {
            return "AssetBundle/Version";
        }
    }

    /// <summary>
    /// Version.txt is looked for inside the update directory, while Patchlist.txt sits directly in
    /// the deposit directory.
    /// </summary>
    public string versionPathOuter {
        get {
            if (_versionPathOuter == null) {
                _versionPathOuter = assetUpdateOutPath + "Version.txt";
            }
            return _versionPathOuter;
        }
    }

    //文件夹和文件
    public string patchPathInner {
        get {
            return "AssetBundle/Patchlist";
        }
    }

    public string patchPathOuter {
        get {
            return assetDepositDirectory + "Patchlist.txt";
        }
    }
    /// <summary>
    /// Returns one string per line of the version or patch-list file, or null for any other
    /// SpecialFile. A file at the outer path takes priority and is read with ReadAllLines.
    /// Otherwise the Resources text asset at the inner path is used.
    /// </summary>
    public string[] getGameInfo(SpecialFile file) {
        string hashName = string.Empty;
        string streamingAssetname = string.Empty;
        string outPath = string.Empty;
        string innerPath = string.Empty;

        switch (file) {
            case SpecialFile.FileVersion:
                hashName = versionHashName; streamingAssetname = versionAssetName;
                outPath = versionPathOuter; innerPath = versionPathInner; break;
            case SpecialFile.FilePatchList:
                hashName = patchHashName; streamingAssetname = patchAssetName;
                outPath = patchPathOuter; innerPath = patchPathInner; break;
            default: return null;
        }

        //内部
        AssetBundle ab = null;
        TextAsset ta = null;

        if (ta != null) {
            string tmp = ta.text;
            ab.Unload(true);
            return tmp.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }
        //外部
        if (File.Exists(outPath)) {
            return System.IO.File.ReadAllLines(outPath);
        } else {
            ta = Resources.Load<TextAsset>(innerPath);
            // Splitting only on CRLF means text with bare LF line breaks comes back as one entry.
            // A trailing CRLF produces a final empty entry.
            return ta.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }
    }

    //文件夹和文件
    public string assetBundleTablePathInner {
        get {
            return "AssetBundle/AssetBundleTable";
        }
    }

    public string assetBundleTablePathOuter {
        get {
            return assetDepositDirectory + "AssetBundleTable.txt";
        }
    }
    #endregion
    #region operator dynload record
    /// <summary>
    /// Both record paths are built on first access from the deposit directory and cached, so later
    /// reads return the same string.
    /// </summary>
    private string _dycLoadAssetDirectory;
    private string _dycLoadAssetLog;
    private string dycLoadAssetDirectory {
        get {
            if (_dycLoadAssetDirectory == null) {
                _dycLoadAssetDirectory = assetDepositDirectory + "AssetImportRecord/";
            }
            return _dycLoadAssetDirectory;
        }
    }
    private string dycLoadAssetLog {
        get {
            if (_dycLoadAssetLog == null) {
                _dycLoadAssetLog = dycLoadAssetDirectory + "DycLoad.cfg";
            }
            return _dycLoadAssetLog;
        }
    }

    #endregion
    private string _assetStreamingPath;
    private string _assetStreamingURL;

    //数据存储的文件夹（根URL Extern FilesRootPath）
    private string _assetDepositDirectory;
    private string _assetUpdateOutPath;
    private string _assetbundleManifestPath;
    private string _assetUpdateOutURL;

    public string assetStreamingPath {
        get {
            if (_assetStreamingPath == null) {
                _assetStreamingPath = Application.dataPath + "!assets/" + assetPackage + "/";
            }
            return _assetStreamingPath;
        }
    }
    public string assetStreamingURL {
        get {
            if (_assetStreamingURL == null) {
                _assetStreamingURL = "jar:file://" + assetStreamingPath;
            }
            return _assetStreamingURL;
        }
    }
    public string assetDepositDirectory {
        get {
            if (_assetDepositDirectory == null) { 
                _assetDepositDirectory = Application.persistentDataPath + "/";
            }
            return _assetDepositDirectory;
        }
    }
    public string assetUpdateOutPath {
        get {
            if (_assetUpdateOutPath == null) {
                _assetUpdateOutPath = assetDepositDirectory + assetPackage + "/";
            }
            return _assetUpdateOutPath;
        }
    }
    /// <summary>
    /// The manifest file has the same name as its folder, giving deposit/assetPackage/assetPackage.
    /// </summary>
    public string assetbundleManifestPath {
        get {
            if (_assetbundleManifestPath == null) {
                _assetbundleManifestPath = assetUpdateOutPath + assetPackage;
            }
            return _assetbundleManifestPath;
        }
    }
    public string assetUpdateOutURL {
        get {
            if (_assetUpdateOutURL == null) {
                _assetUpdateOutURL = "file:///" + assetUpdateOutPath;
            }
            return _assetUpdateOutURL;
        }
    }

    /// <summary>
    /// Order matters: getSceneLoadPath appends entry 10, so inserting or reordering entries changes
    /// every full scene path.
    /// </summary>
    public string[] assetExtList = new string[]{
        ".astpfb",//0
        ".astimg" ,//1
        ".asttxt" ,//2
        ".astmat" ,//3
        ".astshader" ,//4
        ".astanim" ,//5
        ".astctrl" ,//6
        ".astmusic" ,//7
        ".astguiskin" ,//8
        ".astfont",//9
        ".astscene" ,//10
        ".astterrian" ,//11
        ".astlightpb" ,//12
        ".astdynamic",//13
        ".astcubemap",//14
        ".astflare",//15
        ".astother" //16
    };
    #region currly method
    /// <summary>
    /// Creates the update directory, along with any missing parent directories, when it does not
    /// yet exist.
    /// </summary>
    public void Init() {
        if (!Directory.Exists(assetUpdateOutPath)) {
            Directory.CreateDirectory(assetUpdateOutPath);
        }
    }

    /// <summary>
    /// Returns a path under Assets/Scene/. When isFullName is true, the scene extension is
    /// appended, so "Menu" becomes "Assets/Scene/Menu.astscene".
    /// </summary>
    public string getSceneLoadPath(string sceneName,bool isFullName = false) {
        bool isAllPath = sceneName.Contains(".");
        if (isFullName) {
            return "Assets/Scene/" + sceneName + assetExtList[10];
        } else {
            return "Assets/Scene/" + sceneName;
        }
    }
    /// <summary>
    /// Chooses among four roots: a URL or a plain path, each for either the streaming location or
    /// the update directory. A null or empty pathMap gives an empty string rather than a bare root.
    /// </summary>
    public string getLoadPathDirectly(string pathMap,bool isURL = false, bool isStreamingPath = false) {
        if (string.IsNullOrEmpty(pathMap)) {return string.Empty;}
        if (isURL) {
            if (isStreamingPath) {
                return assetStreamingURL + pathMap;
            } else {
                return assetUpdateOutURL + pathMap;
            }
        } else {
            if (isStreamingPath) {
                return assetStreamingPath + pathMap;
            } else {
                return assetUpdateOutPath + pathMap;
            }
        }
    }
    /// <summary>
    /// Picks the update URL for AssetLoadOutResource and the streaming URL for
    /// AssetLoadStreamingResource. Any other style, including the default inner-resource style,
    /// gives an empty string.
    /// </summary>
    public string getAssetLoadURL(string _assetName,string _extName,AssetLoadPathStyle loadPathStyle = AssetLoadPathStyle.AssetLoadInnerResource) {
        string _url = _assetName + _extName;
        if (loadPathStyle == AssetLoadPathStyle.AssetLoadOutResource) {
            return assetUpdateOutURL + _url;
        } else
        if (loadPathStyle == AssetLoadPathStyle.AssetLoadStreamingResource) {
            return assetStreamingURL + _url;
        } else
        return string.Empty;//非法资源
    }
    #endregion
}
