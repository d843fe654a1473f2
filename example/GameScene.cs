// The host's part: builds what the game's scene would hold, as the Unity editor would have laid it
// out, so that the game's own code (SceneControl) can start from it. Tests build the same scene.
using System;
using UnityEngine;

public static class GameScene
{
    public const int Width = 1080;
    public const int Height = 1920;

    /// <summary>Builds the scene: the canvas with its roots, then the scene's singletons.</summary>
    public static void Build()
    {
        GameObject canvas = NewUI("Canvas", null);
        RectTransform rt = canvas.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(Width, Height);
        // Screen points and canvas units coincide: the canvas centre sits at the screen's centre.
        rt.position = new Vector3(Width * 0.5f, Height * 0.5f, 0);
        canvas.AddComponent<RectManager>();

        foreach (ParentRoot.RootType type in new[] {
            ParentRoot.RootType.SongDisplayParentRoot, ParentRoot.RootType.SongCardListParentRoot,
            ParentRoot.RootType.UIParentRoot, ParentRoot.RootType.ExteralParentRoot,
            ParentRoot.RootType.ExteralStaticParentRoot, ParentRoot.RootType.EndParentRoot,
            ParentRoot.RootType.PopParentRoot })
        {
            AddRoot(NewUI(type.ToString(), canvas.transform), type);
        }
        // ParentRoot3D stands under a parent of its own, which the results screen switches on and off.
        GameObject holder3D = NewUI("Root3D", canvas.transform);
        AddRoot(NewUI(ParentRoot.RootType.ParentRoot3D.ToString(), holder3D.transform), ParentRoot.RootType.ParentRoot3D);

        new GameObject("CsvDataInitialize").AddComponent<CsvDataInitialize>();
        new GameObject("SceneControl").AddComponent<SceneControl>();
    }

    static GameObject NewUI(string _name, Transform _parent)
    {
        GameObject go = new GameObject(_name, typeof(RectTransform));
        if (_parent != null)
        {
            go.transform.SetParent(_parent, false);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
        }
        return go;
    }

    static void AddRoot(GameObject _go, ParentRoot.RootType _type)
    {
        // RT is set before the root wakes, as the editor's serialized value would be.
        _go.SetActive(false);
        _go.AddComponent<ParentRoot>().RT = _type;
        _go.SetActive(true);
    }
}
