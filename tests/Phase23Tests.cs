/*
 * Drives the second and third editor panels on a page with a cube, three stacked bars and the
 * saved states [1] and [2, 3]. Each test clicks NextPhase to reach its panel, runs clicks, pointer
 * moves, key presses and frame counts, and then checks labels, the parts' materials and the
 * workspace that Saved reads back. A picked part shows the shared click material; any other part
 * shows its own, named Bar or Cube.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using InflaState.Component;

public class Phase23Tests : SceneTest
{
    static List<InflaState.Component.Component> Parts
    {
        get { return EditorSpaceController.singleton.components; }
    }

    static Material Click
    {
        get { return ComponentManager.singleton.clickMaterial; }
    }

    static IEnumerable<string> StateLabels()
    {
        return Phase2Controller.singleton.formingSetListRoot.Cast<Transform>().Select(item => item.GetComponent<FormingSet>().formingSetNameText.text);
    }

    /// <summary>
    /// Phase 0 is the first panel, so 1 opens Phase2Controller's panel and 2 opens
    /// Phase3Controller's.
    /// </summary>
    void StartInPhase(int phase)
    {
        Start(WorkspaceOf(Tower("page", 3, new[] { 1 }, new[] { 2, 3 })));
        for(int i = 0; i < phase; i++) Run("click NextPhase");
    }

    [Fact]
    public void AddStateTakesPartsInAndOutAndConfirmAddsItSortedWhileCancelAddsNothing()
    {
        StartInPhase(1);
        Assert.Equal(new[] { "state 1", "state 2" }, StateLabels());

        // Parts 3, 1 and 2 are picked in turn; the second Mouse0 with the pointer still on part 2
        // unpicks it, so Confirm saves [1, 3] sorted and lists it as state 3.
        Run("click AddState", "point ClickCollider 3", "key Mouse0", "point ClickCollider 1", "key Mouse0", "point ClickCollider 2", "key Mouse0");
        Assert.Same(Click, MaterialOf(Parts[2]));
        Run("key Mouse0");
        Assert.Equal("Bar", MaterialOf(Parts[2]).name);
        Assert.Same(Click, MaterialOf(Parts[3]));
        Run("click Confirm");
        Assert.Equal(new[] { "state 1", "state 2", "state 3" }, StateLabels());
        Assert.Equal(new[] { 1, 3 }, Saved().pages[0].formingSets[2].componentIndices);

        // Cancel after picking part 1 saves nothing, gives part 1 back its own material, hides its
        // collider and the mask, and disables Cancel.
        Run("click AddState", "point ClickCollider 1", "key Mouse0", "click Cancel");
        Assert.Equal(3, Saved().pages[0].formingSets.Count);
        Assert.Equal(3, Phase2Controller.singleton.formingSetListRoot.childCount);
        Assert.Equal("Bar", MaterialOf(Parts[1]).name);
        Assert.False(Parts[1].clickCollider.activeSelf);
        Assert.False(Phase2Controller.singleton.addFormingSetMask.activeSelf);
        Assert.False(Phase2Controller.singleton.cancelBtn.interactable);
    }

    [Fact]
    public void AStateEqualToAnotherIsNotAddedAndTheWarningNamesItAsListed()
    {
        StartInPhase(1);
        WarningText warning = Phase2Controller.singleton.warningText;

        // Picking 3 and 2 gives [2, 3], equal to the second state, so nothing is saved and the
        // warning uses that state's list label. After 90 frames the red channel is near 0.5, and
        // after 190 in all the warning is hidden.
        Run("click AddState", "point ClickCollider 3", "key Mouse0", "point ClickCollider 2", "key Mouse0", "click Confirm");
        Assert.Equal("This state is same with state 2", warning.text.text);
        Assert.True(warning.gameObject.activeSelf);
        Assert.Equal(2, Saved().pages[0].formingSets.Count);
        Run("frames 90");
        Assert.Equal(0.5f, warning.text.color.r, 1);
        Run("frames 100");
        Assert.False(warning.gameObject.activeSelf);
    }

    [Fact]
    public void ClickingAStateMarksItsPartsAndDeleteStateRenumbersTheRest()
    {
        StartInPhase(1);

        // Picking the first state marks part 1 and disables its button; DeleteState then removes
        // it, and the remaining [2, 3] is relabelled state 1.
        Run("click State(Clone) 0");
        Assert.Same(Click, MaterialOf(Parts[1]));
        Assert.Equal("Bar", MaterialOf(Parts[2]).name);
        Assert.False(Phase2Controller.singleton.formingSetListRoot.GetChild(0).GetComponent<Button>().interactable);

        Run("click DeleteState");
        Assert.Equal(new[] { "state 1" }, StateLabels());
        Assert.Equal(new[] { 2, 3 }, Saved().pages[0].formingSets.Single().componentIndices);
    }

    static List<StepBtn> Steps()
    {
        return Phase3Controller.singleton.stepsViewRoot.Cast<Transform>().Select(child => child.GetComponent<StepBtn>()).Where(step => step != null).ToList();
    }

    [Fact]
    public void PickingStatesListsTheStepsBetweenThem()
    {
        StartInPhase(2);
        Phase3Controller phase3 = Phase3Controller.singleton;
        Assert.Equal(2, phase3.animationSetListRoot.childCount);

        // Picking the first state shows the range from the empty set to [1]; picking the second
        // moves it to [1] to [2, 3], an inflating and a deflating step after Step 0.
        Run("click AnimationState(Clone) 0");
        Assert.Equal(("[]", "[1]"), (phase3.moreDetailStartStateText.text, phase3.moreDetailEndStateText.text));
        Assert.Equal(new[] { "Step 0", "Step 1: Inflating" }, Steps().Select(step => step.stepText.text));

        Run("click AnimationState(Clone) 1");
        Assert.Equal(("[1]", "[2, 3]"), (phase3.moreDetailStartStateText.text, phase3.moreDetailEndStateText.text));
        Assert.Equal(new[] { "Step 0", "Step 1: Inflating", "Step 2: Deflating" }, Steps().Select(step => step.stepText.text));
        // Each click on a step toggles its detail rows; Step 1 adds one id per row, [1, 2] and
        // then [1, 2, 3].
        Run("click Step(Clone) 1");
        Assert.Equal(new[] { "Step 1-1: [1, 2]", "Step 1-2: [1, 2, 3]" },
            Steps()[1].details.Where(row => row.gameObject.activeSelf && row.GetComponent<Text>() != null).Select(row => row.GetComponent<Text>().text.Trim()));
        Run("click Step(Clone) 1");
        Assert.DoesNotContain(Steps()[1].details, row => row.gameObject.activeSelf);

        Run("click Deselect");
        Assert.False(phase3.moreDetailUI.activeSelf);
        Assert.True(phase3.animationSetListRoot.GetChild(0).GetComponent<Button>().interactable);
    }

    [Fact]
    public void StepButtonsShowTheirStateAndPlayFadesEachStepUntilTheLast()
    {
        StartInPhase(2);
        Phase3Controller phase3 = Phase3Controller.singleton;
        // Clicking a step during play stops play and shows that step's end state, [1, 2, 3], so
        // all three bars take animationColorMax while the cube keeps its own material.
        Run("click AnimationState(Clone) 0", "click AnimationState(Clone) 1", "click Play", "click Step(Clone) 1");

        Assert.False(phase3.isPlayMode);
        Assert.Equal(new[] { phase3.animationColorMax, phase3.animationColorMax, phase3.animationColorMax }, Parts.Skip(1).Select(part => MaterialOf(part).color));
        Assert.Equal("Cube", MaterialOf(Parts[0]).name);

        // Playing from Step 0 fades part 2 to a red channel near 0.5 in 90 frames, and Pause holds
        // it there; 600 more frames play to index 3, one past Step 2, leaving part 1 at
        // animationColorMin for the end state [2, 3].
        Run("click Step(Clone) 0", "click Play", "frames 90");
        Assert.Equal(0.5f, MaterialOf(Parts[2]).color.r, 1);
        Run("click Pause", "frames 60");
        Assert.Equal(0.5f, MaterialOf(Parts[2]).color.r, 1);
        Run("click Play", "frames 600");
        Assert.False(phase3.isPlayMode);
        Assert.Equal(3, phase3.currentAnimationIndex);
        Assert.Equal(new[] { phase3.animationColorMin, phase3.animationColorMax, phase3.animationColorMax }, Parts.Skip(1).Select(part => MaterialOf(part).color));
    }

    [Fact]
    public void LeavingPhase3GivesEveryPartItsOwnMaterialBack()
    {
        StartInPhase(2);

        Run("click PreviousPhase");

        Assert.Equal(new[] { "Cube", "Bar", "Bar", "Bar" }, Parts.Select(part => MaterialOf(part).name));
    }
}
