/*
 * Keeps the main menu windows. Awake closes all of them, Start opens the main menu, and
 * currOpendWindow tracks the window last opened through OpenSpecific so CloseCurrentWindow can
 * close it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {
    public static UIManager instance;
    public RectTransform PopupParent;
    [Space(10)]
    public StandardWindow MainMenuWindow;
    public StandardWindow EmployeesWindow;
    public StandardWindow WorldmapWindow;

    public StandardWindow currOpendWindow;
    public List<StandardWindow> allMainWindows = new List<StandardWindow>();

    void Awake()
    {
        Init();
    }
	// Use this for initialization
	public void Init () {
        instance = this;
        CloseAll();
	}
    public void Start()
    {
        OpenSpecific(MainMenuWindow);
    }

    public void CloseAll()
    {
        for (int i = 0; i < allMainWindows.Count; i++)
        {
            allMainWindows[i].Close();
        }
    }

    public void CloseCurrentWindow()
    {
        currOpendWindow.Close();
    }

    public void CloseSpecific(StandardWindow specific)
    {
        specific.Close();
    }
    /// <summary>
    /// Does not close the previously open window. It only opens the given window and records it as
    /// the current one.
    /// </summary>
    public void OpenSpecific(StandardWindow specific)
    {
            specific.Open();
            currOpendWindow = specific;
    }
}
