/*
 * Keeps one button per page, in the same order as the workspace's page data, and opens one page at
 * a time. Opening a page closes the previous one and rebuilds the editor space from that page's
 * layout. Adding, deleting and renaming change the workspace data and save it, then bring the
 * buttons into line; currentPageIndex -1 means no page is open yet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InflaState.Component;
using InflaState.Data;
using Page = InflaState.Component.Page;

public class PageController : Singleton<PageController>
{
    public List<Page> pages;
    public EditorSpaceController editorSpaceController;
    public Transform pageRoot;
    public GameObject pagePrefab;
    int currentPageIndex;

    public GameObject fullMask;
    public GameObject renamePagePopUpUI;
    public InputField renamePageInputField;
    public GameObject renamePageWarningText;
    protected override void Awake()
    {
        // Set up before base.Awake, which registers this object as the singleton.
        pages = new List<Page>();
        currentPageIndex = -1;

        base.Awake();
    }

    public Page GetCurrentPage()
    {
        return pages[currentPageIndex];
    }

    public void OpenPage(int pageIndex)
    {
        // Clicking the open page's button again does nothing, so the space is not rebuilt.
        if(currentPageIndex == pageIndex)
        {
            return;
        }
        if(currentPageIndex >= 0)
        {
            pages[currentPageIndex].Close();
        }
        currentPageIndex = pageIndex;
        pages[currentPageIndex].Open();
        editorSpaceController.ClearSpace();
        editorSpaceController.GenerateModelToSpace(pages[currentPageIndex].pageInfo.layout);
    }

    public void AddPage()
    {
        var pageInfo = new InflaState.Data.Page();
        pageInfo.name = "New page";
        // A new page starts with one component of id 0 and is added to the workspace before its
        // button, so the button's index matches its place in the workspace list.
        pageInfo.layout.components.Add(new InflaState.Data.Component());
        pageInfo.layout.components[0].id = 0;
        EditorManager.singleton.workspace.pages.Add(pageInfo);
        EditorManager.singleton.SaveWorkspaceData();
        AddPage(pageInfo);
        OpenPage(pages.Count - 1);
    }
    
    public void AddPage(InflaState.Data.Page pageInfo)
    {
        var page = GameObject.Instantiate<GameObject>(pagePrefab, pageRoot).GetComponent<Page>();
        page.SetPageInfo(pageInfo);
        var pageIndex = pages.Count; // Save page index in local variable. (No possibility to change page index)
        page.AddListener(() => {
            OpenPage(pageIndex);
        });
        pages.Add(page);
    }

    public void DeletePage(int pageIndex)
    {
        // The editor always has a page open, so the only page is kept.
        if(pages.Count == 1) return;
        EditorManager.singleton.workspace.pages.RemoveAt(pageIndex);
        EditorManager.singleton.SaveWorkspaceData();
        // Each button holds the index it was added with, so the list is built again.
        pageRoot.Clear();
        pages.Clear();
        foreach(InflaState.Data.Page pageInfo in EditorManager.singleton.workspace.pages)
        {
            AddPage(pageInfo);
        }
        // Reset so OpenPage neither skips nor closes a page from the cleared list; it then opens
        // the same index or the new last one, so deleting index 2 of three pages opens index 1.
        currentPageIndex = -1;
        OpenPage(System.Math.Min(pageIndex, pages.Count - 1));
    }

    public void MergePage()
    {
    }

    public void RenamePage()
    {
        fullMask.SetActive(true);
        renamePagePopUpUI.SetActive(true);
    }

    public void RenamePageConfirm()
    {
        var name = renamePageInputField.text;
        // An empty name shows the warning and leaves the popup open.
        if(name == "")
        {
            renamePageWarningText.SetActive(true);
            return;
        }
        // After renaming the open page, the workspace is logged as JSON and saved before the popup
        // closes.
        pages[currentPageIndex].Rename(name);
        Debug.Log(JsonUtility.ToJson(EditorManager.singleton.workspace));
        EditorManager.singleton.SaveWorkspaceData();
        RenamePageClose();
    }

    public void RenamePageClose()
    {
        renamePagePopUpUI.SetActive(false);
        // Clearing the field and hiding the warning lets the next rename start blank.
        renamePageInputField.text = "";
        renamePageWarningText.SetActive(false);
        fullMask.SetActive(false);
    }

}
