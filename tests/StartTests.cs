/*
 * Checks how the editor starts from no file, a saved workspace or an empty file, and how the
 * phase, page and rename buttons act afterwards. Each test starts the scene through SceneTest,
 * drives it with Run and compares the controllers' state and, for some tests, the file that Saved
 * reads back.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using InflaState.Data;

public class StartTests : SceneTest
{
    static EditorSpaceController Space
    {
        get { return EditorSpaceController.singleton; }
    }

    [Fact]
    public void StartsWithANewPageWhenThereIsNoWorkspace()
    {
        // Without a saved file the program makes one New page, builds a single part directly under
        // editorSpace and opens the first panel.
        Start();

        Assert.Single(PageController.singleton.pages);
        Assert.Equal("New page", PageController.singleton.pages[0].pageNameText.text);
        Assert.Same(PageController.singleton.pages[0], PageController.singleton.GetCurrentPage());
        Assert.Single(Space.components);
        Assert.Same(Space.editorSpace, Space.components[0].transform.parent);
        Assert.True(Phase1Controller.singleton.gameObject.activeInHierarchy);
        Assert.Contains("Set state to zalritor.Flow.InitState", log.ToString());
    }

    [Fact]
    public void StartsFromASavedWorkspace()
    {
        Start(WorkspaceOf(Tower("first", 1), Tower("second", 1)));

        Assert.Equal(new[] { "first", "second" }, PageController.singleton.pages.Select(page => page.pageNameText.text));
        // Only the first page is built: the cube and its one bar, whose centre lies straight above
        // the cube's.
        Assert.Equal(2, Space.components.Count);
        Vector3 bar = Space.components[1].transform.position;
        Assert.Equal(0.76f, bar.y, 3);
        Assert.Equal(0f, bar.x, 3);
        Assert.Equal(0f, bar.z, 3);
    }

    [Fact]
    public void AnEmptyFileOpensNoPageAndAFirstPartWithAPreviousConnectionStopsTheBuild()
    {
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Workspace.json"), "");
        Start();
        Assert.Empty(PageController.singleton.pages);
        Assert.Empty(Space.components);

        // The engine is unloaded so Start can run again in the same folder; a face-type previous
        // connection on the first part stops the build after that part, which is left without a
        // parent.
        Engine.Unload();
        Page page = Tower("page", 1);
        page.layout.components[0].previous.type = "face";
        Start(WorkspaceOf(page));
        Assert.Single(Space.components);
        Assert.Null(Space.components[0].transform.parent);
    }

    [Fact]
    public void PhaseButtonsSwitchPanelsAndTurnOffAtTheEnds()
    {
        Start();
        EditorManager editor = EditorManager.singleton;

        Run("click NextPhase", "click NextPhase");
        Assert.Equal(new[] { false, false, true }, editor.phasesInControlPanel.Select(panel => panel.activeSelf));
        Assert.False(editor.nextPhaseBtn.interactable);
        // A third NextPhase on the last panel does not go past it, so two PreviousPhase clicks
        // reach the first panel, where PreviousPhase is disabled.
        Run("click NextPhase", "click PreviousPhase", "click PreviousPhase");
        Assert.Equal(new[] { true, false, false }, editor.phasesInControlPanel.Select(panel => panel.activeSelf));
        Assert.False(editor.previousPhaseBtn.interactable);
        Assert.True(editor.nextPhaseBtn.interactable);
    }

    [Fact]
    public void AddPageSavesListsAndOpensItAndPageButtonsOpenTheirPages()
    {
        Start(WorkspaceOf(Tower("first", 1)));

        Run("click AddPage");
        Assert.Equal(2, Saved().pages.Count);
        Assert.Equal(2, PageController.singleton.pages.Count);
        Assert.Same(PageController.singleton.pages[1], PageController.singleton.GetCurrentPage());
        Assert.Single(Space.components);
        // The new page builds one part. After the first page is reopened there are two parts but
        // editorSpace still has one child, so the bar is not a direct child of editorSpace.
        Assert.Equal(1, Space.editorSpace.childCount);

        Run("click Page(Clone) 0");
        Assert.Same(PageController.singleton.pages[0], PageController.singleton.GetCurrentPage());
        Assert.Equal(2, Space.components.Count);
        Assert.Equal(1, Space.editorSpace.childCount);
        Assert.False(PageController.singleton.pages[0].GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void RenamePageWarnsOnAnEmptyNameAndSavesAName()
    {
        Start();
        PageController pages = PageController.singleton;

        // Confirming an empty name shows the warning and keeps the pop-up open; a typed name
        // closes it and is saved.
        Run("click RenamePage", "click RenameConfirm");
        Assert.True(pages.renamePageWarningText.activeSelf);
        Assert.True(pages.renamePagePopUpUI.activeSelf);

        Run("type PageName Top view", "click RenameConfirm");
        Assert.False(pages.renamePagePopUpUI.activeSelf);
        Assert.Equal("Top view", Saved().pages[0].name);
        Assert.Equal("Top view", pages.pages[0].pageNameText.text);

        Run("click RenamePage", "click RenameClose");
        Assert.False(pages.renamePagePopUpUI.activeSelf);
        Assert.False(pages.fullMask.activeSelf);
    }
}
