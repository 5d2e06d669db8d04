/*
 * Loads the workspace from a JSON file in the persistent data folder, or builds a one-page
 * default. Once the PageController exists, it hands each page to that controller and opens the
 * first. It also steps the control panel through its phase objects with next and previous buttons,
 * and SaveWorkspaceData writes the whole workspace back to the same file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using InflaState.Data;

public class EditorManager : Singleton<EditorManager>
{
    public Workspace workspace;
    public PageController pageController;

    private int phaseIndex;

    #region Control Panel
    public List<GameObject> phasesInControlPanel;
    /// <summary>
    /// Setting the index hides the old phase object, shows the new one, and disables next on the
    /// last phase and previous on the first. With three phases, index 2 leaves only previous
    /// usable. The setter does no range check, so these button states are what keep the index
    /// within 0..Count-1.
    /// </summary>
    public int PhaseIndex
    {
        get  
        {
            return phaseIndex;
        }  
        set  
        {
            phasesInControlPanel[phaseIndex].SetActive(false);
            phaseIndex = value;
            phasesInControlPanel[phaseIndex].SetActive(true);
 
            nextPhaseBtn.interactable = phaseIndex != phasesInControlPanel.Count - 1;
            previousPhaseBtn.interactable = phaseIndex != 0;
        }  
     }

    public Button nextPhaseBtn;
    public Button previousPhaseBtn;
    #endregion

    private string dataPath;

    protected override void Awake()
    {
        base.Awake();

        dataPath = Application.persistentDataPath + "/Workspace.json";
        Debug.Log(dataPath);

        // LoadWorkSpaceData returns null only when the file is absent. An empty file yields a
        // Workspace with no pages, which skips the default below and opens no page.
        workspace = LoadWorkSpaceData();

        if(workspace == null)
        {
            workspace = new Workspace();

            workspace.pages.Add(new Page());
            workspace.pages[0].name = "New page";
            workspace.pages[0].layout.components.Add(new InflaState.Data.Component());
            workspace.pages[0].layout.components[0].id = 0;
        }

        StartCoroutine(Initialize(workspace));
    }

    /// <summary>
    /// Waits one frame at a time until the PageController singleton exists. PhaseIndex = 0 runs
    /// only after that wait; it first hides and then shows phase 0.
    /// </summary>
    public IEnumerator Initialize(Workspace workspace)
    {
        while(!IsEditorReady()) yield return null;

        this.workspace = workspace;
        foreach(Page page in workspace.pages)
        {
            pageController.AddPage(page);
        }
        if(workspace.pages.Count != 0) pageController.OpenPage(0);

        PhaseIndex = 0;
        nextPhaseBtn.onClick.AddListener(()=>
        {
            NextPhase();
        });
        previousPhaseBtn.onClick.AddListener(()=>
        {
            PreviousPhase();
        });
    }

    bool IsEditorReady()
    {
        if(Singleton<PageController>.singleton == null) return false;

        return true;
    }

    public void SaveWorkspaceData()
    {
        // Replaces the file's contents with the full serialized workspace.
        StreamWriter writer = new StreamWriter(dataPath);
        string json = JsonUtility.ToJson(workspace);
        writer.Write(json);
        writer.Close();
    }

    public Workspace LoadWorkSpaceData()
    {
        Workspace workspace = new Workspace();

        if(!File.Exists(dataPath)) return null;

        StreamReader reader = new StreamReader(dataPath);
        string json = reader.ReadToEnd();
        reader.Close();

        if(json != "")
        {
            workspace = JsonUtility.FromJson<Workspace>(json);
        }

        return workspace;
    }

    private void NextPhase()
    {
        PhaseIndex += 1;
    }

    private void PreviousPhase()
    {
        PhaseIndex -= 1;
    }
}
