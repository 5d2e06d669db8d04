/*
 * Drives the editor scene through the command runner inherited from SceneTest, with clicks on
 * named buttons, pointing at part regions, key and mouse input, and frame steps. Each test starts
 * from a generated workspace, then checks both the live objects and the saved workspace read back
 * by Saved. Several tests also restart from the saved file and compare the rebuilt pose of the
 * last part, which checks that what was saved rebuilds the same layout.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using InflaState.Data;
using Part = InflaState.Component.Component;

public class Phase1Tests : SceneTest
{
    static EditorSpaceController Space
    {
        get { return EditorSpaceController.singleton; }
    }

    /// <summary>
    /// Restarts from Workspace.json and gives the last part's world pose as rebuilt.
    /// </summary>
    (Vector3 position, Vector3 angles) Rebuilt()
    {
        // The running scene is unloaded before restarting from the saved folder. The runner then
        // steps two frames before the last part's world pose is read.
        Engine.Unload();
        Program.Start(folder);
        Run("frames 2");
        Transform last = Space.components.Last().transform;
        return (last.position, last.eulerAngles);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // Each axis is compared to two decimal places.
        Assert.Equal(expected.x, actual.x, 2);
        Assert.Equal(expected.y, actual.y, 2);
        Assert.Equal(expected.z, actual.z, 2);
    }

    [Fact]
    public void AddsAPartOnAFace()
    {
        // Points are given as region type, id and then an optional offset, e.g. "face,2 0.1 0 0.2"
        // is a spot on face 2 (the top) shifted 0.1 in x and 0.2 in z.
        Start(WorkspaceOf(Tower("page", 1)));
        Text info = Space.selectNewComponentUI.transform.Find("ComponentInfo").GetComponent<Text>();

        Run("click AddComponent", "point face,2", "key Mouse0", "point face,2 0.1 0 0.2", "key Mouse0", "key D");
        // D and A step through the part templates, here Plate then back to Bar, and Return accepts
        // the shown part.
        Assert.Contains("Plate", info.text);
        Run("key A");
        Assert.Contains("Bar", info.text);
        // Holding Q for 30 frames is expected to leave the saved orientation at 30.
        Run("key D", "key Return", "point face,3", "key Mouse0", "point face,3", "key Mouse0", "down Q", "frames 30", "up Q", "frames 2", "click Confirm");

        Part plate = Space.components[2];
        AssertNear(new Vector3(0.1f, 1.12f, 0.2f), plate.transform.position);
        // The plate's connecting face 3 is its bottom, so after placing it faces down onto the top
        // face 2.
        AssertNear(new Vector3(0f, -1f, 0f), plate.GetConnectingRegion("face", 3).up);
        Assert.Equal("Cube", MaterialOf(Space.components[0]).name);
        // Highlighting leaves part 0 on its own material and turns the new plate transparent.
        Space.HighlightComponents(true, 1);
        Assert.Equal(("Cube", "Transparent"), (MaterialOf(Space.components[0]).name, MaterialOf(plate).name));
        // The connection is saved on the part that was clicked, index 1, as its next link. The new
        // part, index 2, stores the link back as previous.
        Connection next = Saved().pages[0].layout.components[1].next;
        Assert.Equal(("face", 2), (next.type, next.id));
        AssertNear(new Vector3(0f, 1f, 0f), next.normal);
        AssertNear(new Vector3(0.1f, 0.25f, 0.2f), next.faceVectorFromCenter);
        Assert.Equal(30f, next.orientation, 1);
        InflaState.Data.Component saved = Saved().pages[0].layout.components[2];
        Assert.Equal((2, "face", 3), (saved.id, saved.previous.type, saved.previous.id));

        (Vector3 position, Vector3 angles) = (plate.transform.position, plate.transform.eulerAngles);
        (Vector3 position, Vector3 angles) rebuilt = Rebuilt();
        AssertNear(position, rebuilt.position);
        AssertNear(angles, rebuilt.angles);
    }

    [Fact]
    public void AddsAPartByAnEdgeAndAVertex()
    {
        Start();

        // An offset of 0.3 along edge 0 should be saved as an edgeRange of 0.3.
        Run("click AddComponent", "point edge,0", "key Mouse0", "point edge,0 0 0 0.3", "key Mouse0", "key Return", "point vertex,0", "key Mouse0", "frames 2", "click Confirm");

        Connection next = Saved().pages[0].layout.components[0].next;
        Assert.Equal(("edge", 0), (next.type, next.id));
        Assert.Equal(0.3f, next.edgeRange, 3);
        // Edge 0 runs along x at the top back corner, so its normal is the (0, 1, 1) diagonal
        // normalised.
        AssertNear(new Vector3(0f, 0.7071f, 0.7071f), next.normal);
        Connection previous = Saved().pages[0].layout.components[1].previous;
        Assert.Equal(("vertex", 0), (previous.type, previous.id));

        Vector3 position = Space.components[1].transform.position;
        // Here the rebuilt position must match exactly, not only to two decimals.
        Assert.Equal(position, Rebuilt().position);
    }

    [Fact]
    public void ConfirmIsOffWhileThePartOverlapsAnother()
    {
        Start(WorkspaceOf(Tower("page", 1)));
        Button confirm = Phase1Controller.singleton.confirmBtn;

        Run("click AddComponent", "point face,3", "key Mouse0", "point face,3 0 0 1", "key Mouse0", "key D", "key Return",
            "point face,2", "key Mouse0", "point face,2", "key Mouse0", "frames 3");
        Assert.True(confirm.interactable);
        // Turning the new part for 90 frames swings it into the part below. Confirm must then be
        // off, and clicking it must not add a part.
        Run("down Q", "frames 90", "up Q", "frames 3");
        Assert.False(confirm.interactable);
        Run("click Confirm");
        Assert.Equal(2, Space.components.Count);
        Run("down E", "frames 90", "up E", "frames 3");
        Assert.True(confirm.interactable);
    }

    [Fact]
    public void CancelUndoesTheRunAtAnyStage()
    {
        Start(WorkspaceOf(Tower("page", 1)));
        Phase1Controller phase1 = Phase1Controller.singleton;

        // Cancel is checked right after starting a run and again after both connections are
        // chosen.
        Run("click AddComponent", "click Cancel");
        Assert.Equal(Color.black, phase1.SelectConnectingRegion1Text.color);
        Assert.False(Space.components[1].faces[0].activeSelf);

        Run("click AddComponent", "point face,2", "key Mouse0", "point face,2", "key Mouse0", "key Return",
            "point face,3", "key Mouse0", "point face,3", "key Mouse0", "frames 2", "click Cancel");
        Assert.Equal(2, Space.components.Count);
        Assert.Equal(2, Saved().pages[0].layout.components.Count);
        Assert.DoesNotContain(Space.components[1].transform.Cast<Transform>(), child => child.name == "Connecting Point");
        Assert.Equal(0, Space.selectNewComponentSpace.childCount);
        Assert.All(new[] { phase1.SelectConnectingRegion1Text, phase1.SelectConnectingPoint1Text, phase1.SelectNewComponentText,
            phase1.SelectConnectingRegion2Text, phase1.SelectConnectingPoint2Text, phase1.SetOrientationText }, text => Assert.Equal(Color.black, text.color));
        Assert.False(phase1.confirmBtn.interactable);
        Assert.False(phase1.cancelBtn.interactable);
        Assert.False(phase1.addComponentMask.activeSelf);
        Assert.False(Space.setOrientationUI.activeSelf);
        Assert.False(Space.cursor.gameObject.activeSelf);
        Assert.Equal("Cube", MaterialOf(Space.components[0]).name);
    }

    [Fact]
    public void RemoveLastDropsThePartAndTheStatesThatHeldIt()
    {
        // The extra arrays set up the pages' state membership; after removal the only state keeps
        // just index 0.
        Start(WorkspaceOf(Tower("page", 1, new[] { 0, 1 }, new[] { 0 })));

        Run("click RemoveLast");

        Assert.Single(Space.components);
        Assert.DoesNotContain(Space.components[0].transform.Cast<Transform>(), child => child.name == "Connecting Point");
        Page page = Saved().pages[0];
        Assert.Single(page.layout.components);
        // An empty next type marks the remaining part as having no outgoing connection.
        Assert.Equal("", page.layout.components[0].next.type);
        Assert.Equal(new[] { 0 }, page.formingSets.Single().componentIndices);
        Assert.False(Phase1Controller.singleton.removeTheLastComponentBtn.interactable);
    }

    [Fact]
    public void DeletePageOpensThePageNowAtItsIndexAndKeepsTheLastPage()
    {
        Start(WorkspaceOf(Tower("first", 1), Tower("second", 0), Tower("third", 1)));
        PageController pages = PageController.singleton;

        // "Page(Clone) 1" selects the second page button in the list.
        Run("click Page(Clone) 1", "click DeletePage");
        Assert.Equal(new[] { "first", "third" }, Saved().pages.Select(page => page.name));
        Assert.Equal(new[] { "first", "third" }, pages.pages.Select(page => page.pageNameText.text));
        Assert.Equal(2, pages.pageRoot.childCount);
        // After deleting the middle page, the page now at the deleted index ("third") becomes
        // current.
        Assert.Same(pages.pages[1], pages.GetCurrentPage());
        Assert.Equal(2, Space.components.Count);

        Run("click DeletePage");
        Assert.Equal("first", pages.GetCurrentPage().pageInfo.name);
        // Deleting when only one page is left keeps that page.
        Run("click DeletePage");
        Assert.Single(Saved().pages);
        Assert.Single(pages.pages);
    }

    [Fact]
    public void CameraPansTurnsWithinThePitchLimitAndZoomsWithinItsRange()
    {
        Start();
        CoordinateController camera = CoordinateController.singleton;

        Run("down Space", "down Mouse0", "mouse 100 0", "frames 1");
        Assert.True(camera.panModeMask.activeSelf);
        Assert.Equal(-100f / 60f * 0.5f, camera.panTarget.position.x, 3);
        Run("up Mouse0", "up Space", "frames 1");
        Assert.False(camera.panModeMask.activeSelf);

        Run("down Mouse1", "mouse 160 -200", "frames 1");
        // A large drag clamps pitch at 85. Later the opposite clamp shows as 275, which is −85
        // wrapped into 0–360.
        Assert.Equal(85f, camera.rotateYTarget.eulerAngles.x, 2);
        Assert.Equal(30f, camera.rotateXTarget.eulerAngles.y, 2);
        Run("mouse 160 40", "frames 1", "mouse 160 160", "frames 1", "up Mouse1");
        Assert.Equal(275f, camera.rotateYTarget.eulerAngles.x, 2);
        Assert.Equal(85f, camera.coordinateModelX.localEulerAngles.x, 2);
        Assert.Equal(330f, camera.coordinateModelY.localEulerAngles.y, 2);

        Run("scroll 1000");
        // Scrolling far either way stops the zoom at −1 and −15.
        Assert.Equal(-1f, camera.zoomTarget.localPosition.z);
        Run("scroll -1000");
        Assert.Equal(-15f, camera.zoomTarget.localPosition.z);
    }
}
