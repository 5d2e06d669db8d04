/*
 * Runs the editor's step-by-step flow for attaching a new component to the last one in the current
 * page's chain, and also removes the last component again. AddComponentProcess is a coroutine that
 * polls mouse and key input each frame through five selection stages and an orientation stage. It
 * then writes the new link into both the editor's component list and the page layout and saves the
 * workspace. Every visual change it makes pushes its own undo onto a stack. Stage-scoped undos are
 * popped when their stage ends, and the rest when the process finishes or Cancel stops the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JsonPage = InflaState.Data.Page;
using JsonLayout = InflaState.Data.Layout;
using JsonComponent = InflaState.Data.Component;
using JsonConnection = InflaState.Data.Connection;

public class Phase1Controller : Singleton<Phase1Controller>
{
    public GameObject pageMask;

    private Coroutine addComponentCoroutine;
    /// <summary>
    /// Set by Comfirm and read by the orientation loop and by the undo actions that destroy the
    /// connecting points. It is reset to false only by the first-pushed undo, which therefore runs
    /// last.
    /// </summary>
    [HideInInspector]
    public bool HAS_CONFIRM;

    /// <summary>
    /// Degrees per second. Each frame, Q or E changes the connecting point's y angle by
    /// Time.deltaTime times this value, so at 60 holding a key for 1.5 s turns the new component 90
    /// degrees.
    /// </summary>
    public float rotationSpeed = 60.0f;

    public Button confirmBtn;
    public Button cancelBtn;

    /// <summary>
    /// Each prompt turns red while its stage is active and back to black when that stage's undo
    /// runs.
    /// </summary>
    public Text SelectConnectingRegion1Text;
    public Text SelectConnectingPoint1Text;
    public Text SelectNewComponentText;
    public Text SelectConnectingRegion2Text;
    public Text SelectConnectingPoint2Text;
    public Text SetOrientationText;

    /// <summary>
    /// Undo actions, pushed as each setup step is made and run newest first when popped. The stack
    /// is recreated at the start of every AddComponentProcess.
    /// </summary>
    private Stack<System.Action> endOfAddComponentProcessActions;

    public GameObject addComponentMask;

    public Button removeTheLastComponentBtn;

    /// <summary>
    /// Both buttons stay disabled until a process enables them. Cancel is enabled for the whole add
    /// process, and confirm only while the placement does not overlap.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        confirmBtn.interactable = false;
        cancelBtn.interactable = false;
    }

    private void Update()
    {
        // The first component can never be removed, because the button is disabled whenever
        // exactly one component remains.
        removeTheLastComponentBtn.interactable = (EditorSpaceController.singleton.components.Count != 1);
    }

    public void OnEnable()
    {
        // Clears leftover highlight materials and hides the page mask whenever this phase becomes
        // active.
        EditorSpaceController.singleton.ResetMaterialOfComponents();
        pageMask.SetActive(false);
    }

    public void AddComponent()
    {
        // The coroutine handle is kept so Cancel can stop this exact run.
        addComponentCoroutine = StartCoroutine(AddComponentProcess());
    }

    private IEnumerator AddComponentProcess()
    {
        // A fresh stack is made per run. The flag reset is pushed first so it is popped last,
        // after the connecting-point undos have read HAS_CONFIRM.
        endOfAddComponentProcessActions = new Stack<System.Action>();

        EOACPPush(() => {
            ResetAddComponentFlags();
        });

        int endOfStageActionCount = 0;

        addComponentMask.SetActive(true);
        EOACPPush(() => {
            addComponentMask.SetActive(false);
        });

        cancelBtn.interactable = true;
        EOACPPush(() => {
            cancelBtn.interactable = false;
        });

        int componentCount = EditorSpaceController.singleton.components.Count;
        // The new component is attached to the last component in the list, at index componentCount
        // - 1; with three components, that is index 2.
        Transform firstComponent = EditorSpaceController.singleton.GetComponentByIndex(componentCount - 1);
        JsonConnection firstConnection = new JsonConnection();
        JsonConnection secondConnection = new JsonConnection();

        EditorSpaceController.singleton.HighlightComponents(true, 0, componentCount - 1);
        EOACPPush(() => {
            EditorSpaceController.singleton.HighlightComponents(false);
        });


        // Stage 1: pick a connecting region on the last component. Only undos pushed with the ref
        // counter belong to the stage and are popped by EndOfAddComponentStage.
        endOfStageActionCount = 0;

        SelectConnectingRegion1Text.color = Color.red;
        EOACPPush(() => {
            SelectConnectingRegion1Text.color = Color.black;
        }, ref endOfStageActionCount);

        EditorSpaceController.singleton.DisplayConnectingRegionsOfComponent(componentCount - 1, true);
        EOACPPush(() => {
            EditorSpaceController.singleton.DisplayConnectingRegionsOfComponent(componentCount - 1, false);
        }, ref endOfStageActionCount);

        EditorSpaceController.singleton.SelectiveMode(true);
        EOACPPush(() => {
            EditorSpaceController.singleton.SelectiveMode(false);
        }, ref endOfStageActionCount);

        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit? selectionInfo = EditorSpaceController.singleton.GetSelectionInfo();
                if (selectionInfo != null)
                {
                    // Connecting region objects are named "type,id". For example, the name
                    // "edge,3" gives type edge and id 3, and the type later decides how the point
                    // is picked.
                    string[] split = selectionInfo.Value.transform.name.Split(',');
                    firstConnection.type = split[0];
                    firstConnection.id = int.Parse(split[1]);
                    break;
                }
            }
            yield return null;
        }
        
        EndOfAddComponentStage(endOfStageActionCount);


        // Stage 2: pick the exact point within the chosen region and record its position and
        // direction in the first component's local space.
        endOfStageActionCount = 0;

        SelectConnectingPoint1Text.color = Color.red;
        EOACPPush(() => {
            SelectConnectingPoint1Text.color = Color.black;
        }, ref endOfStageActionCount);

        Transform firstConnectingRegion = EditorSpaceController.singleton.GetConnectingRegionOfComponent(
            componentCount - 1, firstConnection.type, firstConnection.id);
        InflaState.Data.ConnectingPoint firstConnectingPointInfo = new InflaState.Data.ConnectingPoint();

        // A vertex already fixes both point and direction, so only faces and edges need a second
        // click.
        if (firstConnection.type != "vertex")
        {
            firstConnectingRegion.gameObject.SetActive(true);
            EOACPPush(() => {
                firstConnectingRegion.gameObject.SetActive(false);
            }, ref endOfStageActionCount);
            EditorSpaceController.singleton.SelectiveMode(true);
            EOACPPush(() => {
                EditorSpaceController.singleton.SelectiveMode(false);
            }, ref endOfStageActionCount);
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit? selectionInfo = EditorSpaceController.singleton.GetSelectionInfo();
                    if (selectionInfo != null)
                    {
                        if (firstConnection.type == "face")
                        {
                            // Face: the hit normal and hit point are stored relative to the first
                            // component, so they stay valid if the component moves later.
                            firstConnection.normal = firstComponent.InverseTransformDirection(selectionInfo.Value.normal);
                            firstConnection.faceVectorFromCenter = firstComponent.InverseTransformPoint(selectionInfo.Value.point);

                            firstConnectingPointInfo.position = firstConnection.faceVectorFromCenter;
                            break;
                        }

                        else if (firstConnection.type == "edge")
                        {
                            // Edge: the direction is the clicked region's up axis, and the click
                            // is projected onto the edge by keeping only its local z. A click at
                            // region-local (0.2, 0.1, 0.7) gives edgeRange 0.7 and the point (0,
                            // 0, 0.7) on the edge line, converted back into the component's space.
                            firstConnection.normal = firstComponent.InverseTransformDirection(selectionInfo.Value.transform.up);
                            firstConnection.edgeRange =
                                firstConnectingRegion.InverseTransformPoint(selectionInfo.Value.point).z;

                            firstConnectingPointInfo.position = 
                                firstComponent.InverseTransformPoint(
                                    firstConnectingRegion.TransformPoint(
                                        new Vector3(0.0f, 0.0f, firstConnection.edgeRange)
                                    )
                                );
                            break;
                        }

                        else
                        {
                            // Any other type leaves normal and position at their defaults.
                            break;
                        }
                    }
                }
                yield return null;
            }
        }
        else
        {
            firstConnection.normal = firstComponent.InverseTransformDirection(firstConnectingRegion.up);
            firstConnectingPointInfo.position = firstComponent.InverseTransformPoint(firstConnectingRegion.position);
        }

        firstConnectingPointInfo.direction = firstConnection.normal;

        EndOfAddComponentStage(endOfStageActionCount);

        // Marker at the chosen point whose up axis is the stored direction; it becomes the anchor
        // the new component is attached to. Its undo is process-scoped and destroys it only if the
        // user did not confirm.
        GameObject connectingPoint1 = new GameObject("Connecting Point");
        connectingPoint1.transform.parent = firstComponent;
        connectingPoint1.transform.localPosition = firstConnectingPointInfo.position;
        connectingPoint1.transform.up = firstComponent.TransformDirection(firstConnectingPointInfo.direction);

        EOACPPush(() => {
            if (!HAS_CONFIRM)
                Destroy(connectingPoint1);
        });


        // Stage 3: browse candidate components with A and D and accept one with Return. The
        // selection-space undo is pushed without the counter, so it outlives this stage and is
        // popped separately once the new component is attached.
        endOfStageActionCount = 0;

        EditorSpaceController.singleton.DisplaySelectNewComponentSpace(true);
        EOACPPush(() => {
            EditorSpaceController.singleton.DisplaySelectNewComponentSpace(false);
        });

        SelectNewComponentText.color = Color.red;
        EOACPPush(() => {
            SelectNewComponentText.color = Color.black;
        }, ref endOfStageActionCount);

        EditorSpaceController.singleton.DisplaySelectNewComponentUI(true);
        EOACPPush(() => {
            EditorSpaceController.singleton.DisplaySelectNewComponentUI(false);
        }, ref endOfStageActionCount);

        Transform secondComponent;

        while (true)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                EditorSpaceController.singleton.PreviousNewComponent();
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                EditorSpaceController.singleton.NextNewComponent();
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                secondComponent = EditorSpaceController.singleton.GetNewSelectedComponent();
                break;
            }
            yield return null;
        }
        
        EndOfAddComponentStage(endOfStageActionCount);


        // Stage 4: the same region pick as stage 1, but on the newly selected component.
        endOfStageActionCount = 0;
        SelectConnectingRegion2Text.color = Color.red;
        EOACPPush(() => {
            SelectConnectingRegion2Text.color = Color.black;
        }, ref endOfStageActionCount);

        secondComponent.GetComponent<InflaState.Component.Component>().DisplayConnectingRegions(true);
        EOACPPush(() => {
            secondComponent.GetComponent<InflaState.Component.Component>().DisplayConnectingRegions(false);
        }, ref endOfStageActionCount);

        EditorSpaceController.singleton.SelectiveMode(true);
        EOACPPush(() => {
            EditorSpaceController.singleton.SelectiveMode(false);
        }, ref endOfStageActionCount);
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit? selectionInfo = EditorSpaceController.singleton.GetSelectionInfo();
                if (selectionInfo != null)
                {
                    string[] split = selectionInfo.Value.transform.name.Split(',');
                    secondConnection.type = split[0];
                    secondConnection.id = int.Parse(split[1]);
                    break;
                }
            }
            yield return null;
        }
        
        EndOfAddComponentStage(endOfStageActionCount);


        // Stage 5 mirrors stage 2, working in the new component's local space.
        endOfStageActionCount = 0;

        SelectConnectingPoint2Text.color = Color.red;
        EOACPPush(() => {
            SelectConnectingPoint2Text.color = Color.black;
        }, ref endOfStageActionCount);

        Transform secondConnectingRegion = secondComponent.GetComponent<InflaState.Component.Component>().GetConnectingRegion(
            secondConnection.type, secondConnection.id);
        InflaState.Data.ConnectingPoint secondConnectingPointInfo = new InflaState.Data.ConnectingPoint();

        if (secondConnection.type != "vertex")
        {
            secondConnectingRegion.gameObject.SetActive(true);
            EOACPPush(() => {
                secondConnectingRegion.gameObject.SetActive(false);
            }, ref endOfStageActionCount);
            EditorSpaceController.singleton.SelectiveMode(true);
            EOACPPush(() => {
                EditorSpaceController.singleton.SelectiveMode(false);
            }, ref endOfStageActionCount);
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit? selectionInfo = EditorSpaceController.singleton.GetSelectionInfo();
                    if (selectionInfo != null)
                    {
                        if (secondConnection.type == "face")
                        {
                            secondConnection.normal = secondComponent.InverseTransformDirection(selectionInfo.Value.normal);
                            secondConnection.faceVectorFromCenter = secondComponent.InverseTransformPoint(selectionInfo.Value.point);

                            secondConnectingPointInfo.position = secondConnection.faceVectorFromCenter;
                            break;
                        }

                        else if (secondConnection.type == "edge")
                        {
                            secondConnection.normal = secondComponent.InverseTransformDirection(selectionInfo.Value.transform.up);
                            secondConnection.edgeRange = 
                                secondConnectingRegion.InverseTransformPoint(selectionInfo.Value.point).z;

                            secondConnectingPointInfo.position =
                                secondComponent.InverseTransformPoint(
                                    secondConnectingRegion.TransformPoint(
                                        new Vector3(0.0f, 0.0f, secondConnection.edgeRange)
                                    )
                                );
                            break;
                        }

                        else
                        {
                            break;
                        }
                    }
                }
                yield return null;
            }
        }
        else
        {
            secondConnection.normal = secondComponent.InverseTransformDirection(secondConnectingRegion.up);
            secondConnectingPointInfo.position = secondComponent.InverseTransformPoint(secondConnectingRegion.position);
        }

        secondConnectingPointInfo.direction = secondConnection.normal;

        EndOfAddComponentStage(endOfStageActionCount);

        // Second marker at the chosen point of the new component. It is first parented to that
        // component so its local position and up match the stored values.
        GameObject connectingPoint2 = new GameObject("Connecting Point");
        connectingPoint2.transform.parent = secondComponent;
        connectingPoint2.transform.localPosition = secondConnectingPointInfo.position;
        connectingPoint2.transform.up = secondComponent.TransformDirection(secondConnectingPointInfo.direction);

        // Reparenting keeps world transforms. The marker moves under the first marker, and the new
        // component hangs from the marker at its existing offset, so moving the marker moves the
        // component rigidly with its chosen point on the marker.
        connectingPoint2.transform.parent = connectingPoint1.transform;
        secondComponent.parent = connectingPoint2.transform;

        // Placing the marker 0.01 along the first marker's up and rolling it 180 degrees about z
        // makes the two directions point against each other, so the chosen surfaces meet face to
        // face with a small gap.
        connectingPoint2.transform.localPosition = new Vector3(0.0f, 0.01f, 0.0f);
        connectingPoint2.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);

        // Orientation is the second marker's y angle relative to the first, which is its spin
        // about the first marker's up axis.
        firstConnection.orientation = connectingPoint2.transform.localEulerAngles.y;

        // At this point the top of the stack is the process-scoped undo that hides the
        // new-component selection space, so this pop hides it now that the component is placed.
        endOfAddComponentProcessActions.Pop()();

        // Pushed after the new component was reparented under this marker, so destroying the
        // marker on cancel also removes that component.
        EOACPPush(() => {
            if (!HAS_CONFIRM)
                Destroy(connectingPoint2);
        });


        // Stage 6: rotate with Q and E until Comfirm sets HAS_CONFIRM. Its stage undos are not
        // popped separately; they run with the rest in EndOfAddComponentProcess.
        endOfStageActionCount = 0;
        
        SetOrientationText.color = Color.red;
        EOACPPush(() => {
            SetOrientationText.color = Color.black;
        }, ref endOfStageActionCount);
        
        EditorSpaceController.singleton.DisplaySetOrientationUI(true);
        EOACPPush(() =>
        {
            EditorSpaceController.singleton.DisplaySetOrientationUI(false);
        }, ref endOfStageActionCount);
        
        EditorSpaceController.singleton.OverlappingMode(true);
        EOACPPush(() => {
            EditorSpaceController.singleton.OverlappingMode(false);
        }, ref endOfStageActionCount);
        secondComponent.GetComponent<InflaState.Component.Component>().OverlappingMode(true);
        EOACPPush(() => {
            secondComponent.GetComponent<InflaState.Component.Component>().OverlappingMode(false);
        }, ref endOfStageActionCount);
        
        // Makes sure the confirm button, which the loop below enables, is disabled again when the
        // process unwinds.
        EOACPPush(() => {
            confirmBtn.interactable = false;
        }, ref endOfStageActionCount);

        while (!HAS_CONFIRM)
        {
            if (Input.GetKey(KeyCode.Q))
            {
                Vector3 localEulerAngles = connectingPoint2.transform.localEulerAngles;
                localEulerAngles.y += Time.deltaTime * rotationSpeed;
                connectingPoint2.transform.localEulerAngles = localEulerAngles;
            }
            else if (Input.GetKey(KeyCode.E))
            {
                Vector3 localEulerAngles = connectingPoint2.transform.localEulerAngles;
                localEulerAngles.y -= Time.deltaTime * rotationSpeed;
                connectingPoint2.transform.localEulerAngles = localEulerAngles;
            }

            firstConnection.orientation = connectingPoint2.transform.localEulerAngles.y;
            
            // Confirm is possible only while CheckNoOverlapping reports no overlap, re-evaluated
            // every frame after any rotation.
            confirmBtn.interactable =
                EditorSpaceController.singleton.CheckNoOverlapping();

            yield return null;
        }

        // Add component's information to database

        secondComponent.GetComponent<InflaState.Component.Component>().index = EditorSpaceController.singleton.components.Count;
        // The index assigned above is the list count before adding, so it matches the new
        // component's position in components.
        EditorSpaceController.singleton.components.Add(
            secondComponent.GetComponent<InflaState.Component.Component>());

        JsonPage currentPageInfo = PageController.singleton.GetCurrentPage().pageInfo;
        JsonLayout currentPageLayout = currentPageInfo.layout;

        // The last layout entry describes the first component. Its next link records where and how
        // the new one is attached, while the new entry's previous link records the point on the
        // new component.
        JsonComponent firstComponentInfo = currentPageLayout.components[currentPageLayout.components.Count - 1];

        firstComponentInfo.next = firstConnection;

        currentPageLayout.components.Add(new JsonComponent());
        JsonComponent secondComponentInfo = currentPageLayout.components[currentPageLayout.components.Count - 1];

        secondComponentInfo.id = EditorSpaceController.singleton.newComponentIndex;
        secondComponentInfo.previous = secondConnection;

        // EndOfAddComponentProcess then unwinds the remaining undos while HAS_CONFIRM is still
        // true, so both markers and the new component are kept.
        EditorManager.singleton.SaveWorkspaceData();

        Debug.Log(JsonUtility.ToJson(EditorManager.singleton.workspace));

        EndOfAddComponentProcess();
    }

    private void ResetAddComponentFlags()
    {
        HAS_CONFIRM = false;
    }

    public void Comfirm()
    {
        HAS_CONFIRM = true;
    }

    /// <summary>
    /// Stopping the coroutine leaves its undos on the stack. Unwinding them here restores the UI
    /// and, because HAS_CONFIRM is false, destroys any markers created so far.
    /// </summary>
    public void Cancel()
    {
        StopCoroutine(addComponentCoroutine);

        EndOfAddComponentProcess();
    }

    /// <summary>
    /// Pops and runs every remaining undo, newest first, leaving the stack empty.
    /// </summary>
    private void EndOfAddComponentProcess()
    {
        while(endOfAddComponentProcessActions.Count > 0)
        {
            endOfAddComponentProcessActions.Pop()();
        }
    }

    private void EOACPPush(System.Action endOfAddComponentProcessAction)
    {
        endOfAddComponentProcessActions.Push(endOfAddComponentProcessAction);
    }

    /// <summary>
    /// Pushes an undo that belongs to the current stage and counts it. Within a stage,
    /// process-scoped pushes must come before counted ones, or EndOfAddComponentStage would pop the
    /// wrong actions.
    /// </summary>
    private void EOACPPush(
        System.Action endOfAddComponentProcessAction, 
        ref int endOfStageActionCount)
    {
        EOACPPush(endOfAddComponentProcessAction);
        ++endOfStageActionCount;
    }

    /// <summary>
    /// Pops exactly the counted number from the top. With three counted pushes in a stage, it
    /// restores those three and leaves earlier process-scoped undos in place.
    /// </summary>
    private void EndOfAddComponentStage(int endOfStageActionCount)
    {
        for (int i = 0; i < endOfStageActionCount; ++i)
        {
            endOfAddComponentProcessActions.Pop()();
        }
    }

    // Button click events

    public void RemoveTheLastComponent()
    {
        // Removes the newest component from the editor list, the scene and the page data, and
        // deletes forming sets that reference it.
        int lastComponentIndex = EditorSpaceController.singleton.components.Count - 1;
        Transform component = EditorSpaceController.singleton.components[lastComponentIndex].transform;

        EditorSpaceController.singleton.components.RemoveAt(lastComponentIndex);

        // The component hangs under its own marker, which hangs under the marker on the previous
        // component. So parent.parent is that first marker, and destroying it removes both markers
        // and the component.
        Destroy(component.parent.parent.gameObject);

        InflaState.Component.Page page = PageController.singleton.GetCurrentPage();
        JsonLayout layout = page.pageInfo.layout;

        // The editor list index is also used for the layout list, so both lists must have the same
        // length. The previous entry's next link becomes an empty connection because nothing
        // follows it now.
        layout.components.RemoveAt(lastComponentIndex);
        layout.components[layout.components.Count - 1].next = new JsonConnection();

        List<InflaState.Data.FormingSet> formingSets = page.pageInfo.formingSets;
        List<int> formingSetIndices = new List<int>();

        // A set is deleted if it contains the removed index at all.
        for (int i = 0; i < formingSets.Count; ++i)
        {
            if (formingSets[i].componentIndices.Contains(lastComponentIndex))
            {
                formingSetIndices.Add(i);
            }
        }

        // Removing from the highest index down keeps lower indices valid. For matches at 0, 2 and
        // 3, the removals are 3, then 2, then 0.
        formingSetIndices.Sort();
        formingSetIndices.Reverse();

        for (int i = 0; i < formingSetIndices.Count; ++i)
        {
            formingSets.RemoveAt(formingSetIndices[i]);
        }

        EditorManager.singleton.SaveWorkspaceData();

        Debug.Log(JsonUtility.ToJson(EditorManager.singleton.workspace));
    }
}
