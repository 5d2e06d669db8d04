/*
 * Animates how components change between forming sets of the current page. On enable it gives each
 * editor component its own tinted material, lists the page's forming sets as AnimationSet buttons
 * and starts the animation coroutine. Picking one or two sets computes inflationOrder, a chain of
 * ID lists in which each entry differs from the previous one by one ID. UpdateMoreDetailUI splits
 * that chain into inflating and deflating runs with one button per run. While play mode is on,
 * AnimationProcess fades the colour of the component that changes. OnDisable destroys the
 * materials and stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InflaState.Data;
using InflaState.Component;
using UnityEngine.UI;
using System.Linq;
using FormingSet = InflaState.Data.FormingSet;
using Page = InflaState.Data.Page;

public class Phase3Controller : Singleton<Phase3Controller>
{
    public GameObject pageMask;

    public List<FormingSet> formingSets;

    private AnimationSet firstAnimationSet;
    private AnimationSet secondAnimationSet;

    /// <summary>
    /// Clicks since the last deselect; only the first two store a set.
    /// </summary>
    private int selectedAnimationSetCount;

    private List<List<int>> inflationOrder;

    /// <summary>
    /// Entry 0 holds only the start state. Each later entry holds the consecutive states of one
    /// inflating or deflating run.
    /// </summary>
    public List<List<string>> stepDetails;

    /// <summary>
    /// 0 before any change, 1 during a growing run, -1 during a shrinking run.
    /// </summary>
    private int inflationStatus;
    public GameObject moreDetailUI;
    public Text moreDetailStartStateText;
    public Text moreDetailEndStateText;

    public Transform stepsViewRoot;
    public GameObject stepBtnPrefab;
    public GameObject spacingPrefab;
    public GameObject stepDetailPrefab;

    public Transform animationSetListRoot;
    public GameObject animationSetPrefab;

    public float animationPlaySpeed = 1f;
    public float animationTime = 3f;
    public bool isPlayMode;
    public int currentAnimationIndex;
    /// <summary>
    /// Counts down from animationTime at animationPlaySpeed per second. With a time of 3 and a
    /// speed of 1.5, each transition lasts 2 seconds.
    /// </summary>
    public float animationTimer;
    public List<Material> animationMaterials;
    public Material animationMaterialTemplate;
    public Color animationColorMin;
    public Color animationColorMax;

    private Coroutine animationCoroutine;

    public void OnEnable()
    {   
        Singleton<EditorSpaceController>.singleton.ResetMaterialOfComponents();

        // The materials must exist before DeselectAnimationSet below, because that call reaches
        // ResetAnimationMaterial, which reads this list.
        animationMaterials = new List<Material>();
        for(int i = 0; i < Singleton<EditorSpaceController>.singleton.components.Count; i++)
        {
            Material material = new Material(animationMaterialTemplate);
            material.color = animationColorMin;
            animationMaterials.Add(material);
        }

        Debug.Log(animationMaterials.Count);
        Singleton<EditorSpaceController>.singleton.SetMaterialToComponents(animationMaterials, 1);

        pageMask.SetActive(true);
        DeselectAnimationSet();
        animationSetListRoot.Clear();

        Page page = Singleton<PageController>.singleton.GetCurrentPage().pageInfo;
        formingSets = page.formingSets;
        for(int i = 0; i < formingSets.Count; i++)
        {
            FormingSet formingSet = formingSets[i];
            GameObject go = Instantiate(animationSetPrefab, animationSetListRoot);
            AnimationSet animationSet = go.GetComponent<AnimationSet>();
            animationSet.SetFormingSetInfo(formingSet, i);
        }

        animationCoroutine = StartCoroutine(AnimationProcess());
    }
    public void OnDisable()
    {
        for(int i = 0; i < animationMaterials.Count; i++)
        {
            // Materials made with new Material are destroyed here, and the list is cleared so the
            // next OnEnable starts fresh.
            Destroy(animationMaterials[i]);
        }
        animationMaterials.Clear();

        if(animationCoroutine != null) StopCoroutine(animationCoroutine);
    }

    public List<List<int>> InflationOrder(FormingSet formingSet)
    {
        // Starting from an empty set builds the target from nothing.
        return InflationOrder(new FormingSet(), formingSet);
    }

    /// <summary>
    /// Copies both lists, leaving the inputs unchanged, and builds states from begin to end in
    /// which each state adds or removes exactly one ID from the previous one. The first entry is
    /// the unchanged start. With begin [1,2,3] and end [2,4,5], the result is [1,2,3], [1,2,3,4],
    /// [1,2,3,4,5], [2,3,4,5], [3,4,5], [4,5], [1,4,5], [1,2,4,5], [2,4,5].
    /// </summary>
    public List<List<int>> InflationOrder(FormingSet formingSetBegin, FormingSet formingSetEnd)
    {
        List<int> begin = new List<int>(formingSetBegin.componentIndices);
        List<int> end = new List<int>(formingSetEnd.componentIndices);

        List<List<int>> order = new List<List<int>>();
        order.Add(new List<int>(begin));

        for(int i = end.Count - 1; i >= 0; i--)
        {
            int endComponentID = end[i];

            while(true)
            {
                // One-based position in begin of the element that lines up with end[i] when both
                // lists are right-aligned. For begin [1,2,3], end [2,4,5] and i = 2, it is 3,
                // which points at begin's 3. Zero means begin has run out on the left, so 1 is
                // prepended and the check repeats.
                int positionInBegin = begin.Count - end.Count + 1 + i;
                if(positionInBegin == 0) 
                {
                    begin.Insert(0, 1);
                    order.Add(new List<int>(begin));
                    continue;
                }

                int beginComponentID = begin[positionInBegin - 1];
                // A smaller aligned ID means begin must grow. The smallest positive ID not in
                // begin is inserted at index ID-1, so [1,2,3] gains 4 at index 3. Growth continues
                // one ID per pass until the aligned element equals end[i].
                if(beginComponentID < endComponentID)
                {
                    int newComponentID = 1;
                    while(true)
                    {
                        if(!begin.Contains(newComponentID))
                        {
                            begin.Insert(newComponentID - 1, newComponentID);
                            break;
                        }
                        newComponentID++;
                    }
                    
                    order.Add(new List<int>(begin));
                }
                else if(beginComponentID > endComponentID)
                {
                    // A larger aligned ID means begin shrinks, and only from the front; for
                    // example, [2,3,4,5] becomes [3,4,5] while end[0] is 2.
                    begin.RemoveAt(0);
                    order.Add(new List<int>(begin));
                }
                else if(beginComponentID == endComponentID)
                {
                    break;
                }
            }
        }

        // Once the tail matches, IDs below end's first ID can remain at the front and are dropped
        // one at a time, so [1,2,4,5] becomes [2,4,5]. end must hold at least one ID because
        // end[0] is read.
        int smallest = end[0];
        while(begin[0] < smallest)
        {
            begin.RemoveAt(0);
            order.Add(new List<int>(begin));
        }

        return order;
    }

    /// <summary>
    /// Reopens the chosen buttons and zeroes the count. It then recomputes, which with nothing
    /// selected sets inflationOrder to null and hides the panel.
    /// </summary>
    public void DeselectAnimationSet()
    {
        if(firstAnimationSet != null)
        {
            firstAnimationSet.Open();
            firstAnimationSet = null;
        }
        if(secondAnimationSet != null)
        {
            secondAnimationSet.Open();
            secondAnimationSet = null;
        }
        selectedAnimationSetCount = 0;

        UpdateInflationOrder();
    }
    /// <summary>
    /// The first pick is the start and the second the target. Close disables the picked button so
    /// the same set can't be chosen twice. Later clicks only raise the count until
    /// DeselectAnimationSet.
    /// </summary>
    public void SelectAnimationSet(AnimationSet animationSet)
    {
        if(selectedAnimationSetCount == 0)
        {
            firstAnimationSet = animationSet;
            animationSet.Close(1);
            UpdateInflationOrder();
        }
        else if(selectedAnimationSetCount == 1)
        {
            secondAnimationSet = animationSet;
            animationSet.Close(2);
            UpdateInflationOrder();
        }
        selectedAnimationSetCount++;
    }

    /// <summary>
    /// With only a start chosen, the order builds that set from empty; with both chosen, it runs
    /// from start to target.
    /// </summary>
    public void UpdateInflationOrder()
    {
        if(firstAnimationSet != null)
        {
            if(secondAnimationSet == null) inflationOrder = InflationOrder(firstAnimationSet.formingSetInfo);
            else inflationOrder = InflationOrder(firstAnimationSet.formingSetInfo, secondAnimationSet.formingSetInfo);
            Debug.Log(ConvertListOfListToString(inflationOrder));
        }
        else inflationOrder = null;

        UpdateMoreDetailUI();
    }

    /// <summary>
    /// Fills the panel with the start and end labels and a button for the start state. It adds one
    /// more button per run of consecutive growing or shrinking states, created only when the
    /// direction flips or the chain ends. Each of those buttons shows the run's last state and its
    /// direction.
    /// </summary>
    public void UpdateMoreDetailUI()
    {
        if(inflationOrder != null)
        {
            moreDetailUI.SetActive(true);
            moreDetailStartStateText.text = ConvertToStepString(inflationOrder[0]);
            moreDetailEndStateText.text = ConvertToStepString(inflationOrder.Last());

            stepsViewRoot.Clear();
            // Because entry 0 holds only the start, run k lands in entry k. The nine-state example
            // from InflationOrder gives entry sizes 1,2,3,2,1 and buttons 0 to 4.
            stepDetails = new List<List<string>> { new List<string>() { ConvertToStepString(inflationOrder[0]) } };
            List<string> step = new List<string>();
            inflationStatus = 0;
            for(int i = 0; i < inflationOrder.Count; i++)
            {
                string detailInfo = ConvertToStepString(inflationOrder[i]);
                if(i == 0)
                {
                    GameObject stepBtnObj = Instantiate(stepBtnPrefab, stepsViewRoot);
                    StepBtn stepBtn = stepBtnObj.GetComponent<StepBtn>();
                    stepBtn.SetStepInfo(0, detailInfo, "");
                }
                else
                {
                    // A state longer than the previous one counts as inflating; any other,
                    // including equal length, counts as deflating.
                    if(inflationOrder[i].Count > inflationOrder[i - 1].Count)
                    {
                        if(inflationStatus != 1)
                        {
                            // When the direction flips, the run that just ended gets its button,
                            // using its last string, before a new run starts.
                            if(inflationStatus == -1)
                            {
                                Instantiate(spacingPrefab, stepsViewRoot);
                                GameObject stepBtnObj = Instantiate(stepBtnPrefab, stepsViewRoot);
                                StepBtn stepBtn = stepBtnObj.GetComponent<StepBtn>();
                                stepBtn.SetStepInfo(stepDetails.Count - 1, stepDetails.Last().Last(), "Deflating");
                            }
                            inflationStatus = 1;

                            step = new List<string>();
                            stepDetails.Add(step);
                        }
                    }
                    else
                    {
                        if(inflationStatus != -1)
                        {
                            if(inflationStatus == 1)
                            {
                                Instantiate(spacingPrefab, stepsViewRoot);
                                GameObject stepBtnObj = Instantiate(stepBtnPrefab, stepsViewRoot);
                                StepBtn stepBtn = stepBtnObj.GetComponent<StepBtn>();
                                stepBtn.SetStepInfo(stepDetails.Count - 1, stepDetails.Last().Last(), "Inflating");
                            }

                            inflationStatus = -1;

                            step = new List<string>();
                            stepDetails.Add(step);
                        }
                    }
                    // Every state after the first goes into the current run, so each entry past 0
                    // holds at least one state.
                    step.Add(detailInfo);
                }

                Debug.Log(stepDetails.Count);
                Debug.Log(ConvertListOfListToString(stepDetails));
            }

            // The final run never meets a flip, so its button is added here with the chain's last
            // state.
            if(inflationStatus == 1)
            {
                Instantiate(spacingPrefab, stepsViewRoot);
                GameObject stepBtnObj = Instantiate(stepBtnPrefab, stepsViewRoot);
                StepBtn stepBtn = stepBtnObj.GetComponent<StepBtn>();
                string detailInfo = ConvertToStepString(inflationOrder[inflationOrder.Count - 1]);
                stepBtn.SetStepInfo(stepDetails.Count - 1, detailInfo, "Inflating");
            }
            else if(inflationStatus == -1)
            {
                Instantiate(spacingPrefab, stepsViewRoot);
                GameObject stepBtnObj = Instantiate(stepBtnPrefab, stepsViewRoot);
                StepBtn stepBtn = stepBtnObj.GetComponent<StepBtn>();
                string detailInfo = ConvertToStepString(inflationOrder[inflationOrder.Count - 1]);
                stepBtn.SetStepInfo(stepDetails.Count - 1, detailInfo, "Deflating");
            }

            // A new order restarts playback at the start state with a full timer and snaps the
            // colours to match.
            currentAnimationIndex = 0;
            animationTimer = animationTime;
            SetAnimationMaterial(currentAnimationIndex);
        }
        else 
        {
            moreDetailUI.SetActive(false);

            ResetAnimationMaterial();
        }
    }

    /// <summary>
    /// Runs while the controller is enabled, with one pass per frame during play. For the step from
    /// state n to n+1, t falls from 1 to 0 as the timer runs down. An added ID moves from the min
    /// colour toward the max colour, and a removed ID moves the other way. At t = 0.25, an added ID
    /// is 75% of the way to the max colour.
    /// </summary>
    IEnumerator AnimationProcess()
    {
        while(true)
        {
            if(isPlayMode == false) 
            {yield return null;
            Debug.Log("Pause");}
            else
            {
                Debug.Log("Play");
                // With no order, or once the last state is reached, play mode turns off, and the
                // next pass waits in the paused branch.
                if(inflationOrder == null || inflationOrder.Count == 0 || currentAnimationIndex == inflationOrder.Count - 1) 
                {
                    AnimationPause();
                }
                else
                {
                    if(animationTimer > 0)
                    {
                        animationTimer -= Time.deltaTime * animationPlaySpeed;
                        float t = animationTimer / animationTime;

                        bool isInflating;
                        List<int> delta;
                        // Except gives the IDs present in one state but not the other.
                        // InflationOrder makes consecutive states differ by exactly one ID, so
                        // delta holds that ID, which also indexes animationMaterials.
                        if(inflationOrder[currentAnimationIndex].Count > inflationOrder[currentAnimationIndex + 1].Count)
                        {
                            delta = (inflationOrder[currentAnimationIndex].Except(inflationOrder[currentAnimationIndex + 1])).ToList();
                            isInflating = false;
                        }
                        else
                        {
                            delta = (inflationOrder[currentAnimationIndex + 1].Except(inflationOrder[currentAnimationIndex])).ToList();
                            isInflating = true;
                        }

                        if(delta.Count != 1) Debug.LogError("NO");
                        if(isInflating) animationMaterials[delta[0]].color = (animationColorMax - animationColorMin) * (1 - t) + animationColorMin;
                        else animationMaterials[delta[0]].color = (animationColorMax - animationColorMin) * (t) + animationColorMin;

                        Debug.Log(animationMaterials[delta[0]].color);
                        Debug.Log(animationColorMax);
                        Debug.Log(animationColorMin);
                        Debug.Log(t);
                    }
                    else
                    {
                        // When the timer runs out, it resets for the next step and all colours
                        // snap to the state just reached.
                        animationTimer = animationTime;
                        currentAnimationIndex++;
                        
                        SetAnimationMaterial(currentAnimationIndex);
                    }

                    yield return null;
                }
            }
        }
    }

    public void AnimationPlay()
    {
        isPlayMode = true;
    }
    public void AnimationPause()
    {
        isPlayMode = false;
    }

    /// <summary>
    /// Jumps to the last state of run stepIndex by summing the sizes of entries 0..stepIndex and
    /// subtracting one. With sizes 1,2,3,2,1, step 2 gives 1+2+3-1 = 5, which is the state [4,5].
    /// Playback pauses there with a full timer.
    /// </summary>
    public void ClickAnimationStep(int stepIndex)
    {
        currentAnimationIndex = 0;
        for(int i = 0; i <= stepIndex; i++)
        {
            currentAnimationIndex += stepDetails[i].Count;
        }
        currentAnimationIndex--;
        animationTimer = animationTime;
        SetAnimationMaterial(currentAnimationIndex);

        AnimationPause();
    }

    /// <summary>
    /// Gives the max colour to each material whose index is an ID in the state, and the min colour
    /// to the rest. The loop starts at 1, so material 0 is never changed here.
    /// </summary>
    private void SetAnimationMaterial(int animationIndex)
    {
        for(int i = 1; i < animationMaterials.Count; i++)
        {
            if(inflationOrder[animationIndex].Contains(i))
            {
                animationMaterials[i].color = animationColorMax;
            }
            else
            {
                animationMaterials[i].color = animationColorMin;
            }
        }
    }

    private void ResetAnimationMaterial()
    {
        for(int i = 0; i < animationMaterials.Count; i++)
        {
            animationMaterials[i].color = animationColorMin;
        }
    }

    /// <summary>
    /// Formats a state as bracketed, comma-separated IDs, for example [1, 2, 3].
    /// </summary>
    string ConvertToStepString(List<int> step)
    {
        return "[" + string.Join(", ", step) + "]";
    }

    /// <summary>
    /// After the singleton setup, runs InflationOrder on two fixed cases, [1,2,3] to [2,4,5] and
    /// empty to [2,4,5], and logs each result.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        List<List<int>> order;

        FormingSet t1 = new FormingSet();
        FormingSet t2 = new FormingSet();

        t1.componentIndices.Add(1);
        t1.componentIndices.Add(2);
        t1.componentIndices.Add(3);

        t2.componentIndices.Add(2);
        t2.componentIndices.Add(4);
        t2.componentIndices.Add(5);

        order = InflationOrder(t1, t2);
        Debug.Log(ConvertListOfListToString(order));

        t1.componentIndices = new List<int>();
        t2.componentIndices = new List<int>();

        t2.componentIndices.Add(2);
        t2.componentIndices.Add(4);
        t2.componentIndices.Add(5);

        order = InflationOrder(t1, t2);
        Debug.Log(ConvertListOfListToString(order));
    }

    /// <summary>
    /// Writes one line per inner list, with every element followed by a comma and space;
    /// [[1,2],[3]] becomes "1, 2, " and "3, ", each followed by a newline.
    /// </summary>
    public string ConvertListOfListToString<T>(List<List<T>> list)
    {
        string result = "";
        
        for(int i = 0; i < list.Count; i++)
        {
            for(int j = 0; j < list[i].Count; j++)
            {
                result += list[i][j] + ", ";
            }
            result += '\n';
        }

        return result;
    }
}
