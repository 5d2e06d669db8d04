/*
 * Lets the user group components of the current page into forming sets and keeps an on-screen list
 * of them in step with the page data. OnEnable rebuilds the list from the page.
 * AddFormingSetProcess is a coroutine in which clicks on component click colliders toggle
 * membership until Comfirm; the set is then sorted, checked against existing sets and, if new,
 * stored, listed and saved. Setup steps push undos onto a stack that is unwound when the process
 * ends or Cancel stops it. Clicking a list item closes it and reopens the item clicked before;
 * DeleteFormingSet removes that item and renumbers the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JsonPage = InflaState.Data.Page;
using JsonFormingSet = InflaState.Data.FormingSet;

public class Phase2Controller : Singleton<Phase2Controller>
{
    public GameObject pageMask;

    /// <summary>
    /// After OnEnable, this refers to the current page's own list rather than a separate one.
    /// </summary>
    public List<InflaState.Data.FormingSet> formingSets;

    private Coroutine addFormingSetCoroutine;
    [HideInInspector]
    public bool HAS_CONFIRM;

    public Button confirmBtn;
    public Button cancelBtn;

    private Stack<System.Action> endOfAddFormingSetProcessActions;

    public GameObject addFormingSetMask;
    
    public Transform formingSetListRoot;
    public GameObject formingSetPrefab;
    public WarningText warningText;
    /// <summary>
    /// The list item last clicked. It stays closed until another item is clicked, a new set is
    /// started or this phase is disabled.
    /// </summary>
    public InflaState.Component.FormingSet clickedFormingSet;

    protected override void Awake()
    {
        base.Awake();

        confirmBtn.interactable = false;
        cancelBtn.interactable = false;
    }

    public void OnEnable()
    {
        EditorSpaceController.singleton.ResetMaterialOfComponents();
        pageMask.SetActive(true);

        clickedFormingSet = null;

        // Rebuilds list items from scratch, each numbered by its position in the page's list.
        formingSetListRoot.Clear();
        
        JsonPage pageInfo = PageController.singleton.GetCurrentPage().pageInfo;
        formingSets = pageInfo.formingSets;
        for(int i = 0; i < formingSets.Count; ++i)
        {
            JsonFormingSet formingSetInfo = formingSets[i];
            InflaState.Component.FormingSet formingSetItem = Instantiate(formingSetPrefab, formingSetListRoot).GetComponent<InflaState.Component.FormingSet>();
            formingSetItem.SetFormingSetInfo(formingSetInfo, i);
        }
    }

    public void OnDisable()
    {
        EnableClickedFormingSet();
    }

    public void AddFormingSet()
    {
        addFormingSetCoroutine = StartCoroutine(AddFormingSetProcess());
    }
    
    private IEnumerator AddFormingSetProcess()
    {
        endOfAddFormingSetProcessActions = new Stack<System.Action>();

        EOAFSPPush(() => {
            ResetAddFormingSetFlags();
        });

        int endOfStageActionCount = 0;

        // Clears selection materials and reopens any clicked item before a new selection begins.
        EditorSpaceController.singleton.ResetMaterialOfComponents();
        EnableClickedFormingSet();
        
        addFormingSetMask.SetActive(true);
        EOAFSPPush(() => {
            addFormingSetMask.SetActive(false);
        });

        // Confirm is enabled at once, so an empty selection can also be confirmed; it is then
        // compared and stored like any other set.
        confirmBtn.interactable = true;
        cancelBtn.interactable = true;
        EOAFSPPush(() => {
            confirmBtn.interactable = false;
            cancelBtn.interactable = false;
        });

        // Add forming set information into the database

        InflaState.Data.FormingSet formingSetInfo = new InflaState.Data.FormingSet();

        EditorSpaceController.singleton.SelectiveMode(true);
        EOAFSPPush(() => {
            EditorSpaceController.singleton.SelectiveMode(false);
        }, ref endOfStageActionCount);
        EditorSpaceController.singleton.DisplayClickColliderOfComponents(true);
        EOAFSPPush(() => {
            EditorSpaceController.singleton.DisplayClickColliderOfComponents(false);
        }, ref endOfStageActionCount);
        EOAFSPPush(() => {
            EditorSpaceController.singleton.ResetMaterialOfComponents();
        }, ref endOfStageActionCount);
        
        while (!HAS_CONFIRM)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit? selectionInfo = EditorSpaceController.singleton.GetSelectionInfo();
                if (selectionInfo != null)
                {
                    Transform clickCollider = selectionInfo.Value.transform;
                    if (clickCollider.name != "ClickCollider")
                    {
                        Debug.LogError("[Phase2Controller::AddFormingSetProcess] Clicked an object which isn't ClickCollider.");
                    }
                    InflaState.Component.Component component = clickCollider.parent.GetComponent<InflaState.Component.Component>();

                    // Each click toggles membership. Clicking component 2 once adds it and turns
                    // its click material on; clicking it again removes it and turns the material
                    // off.
                    bool isPresent = formingSetInfo.componentIndices.Contains(component.index);
                    if (isPresent)
                    {
                        formingSetInfo.componentIndices.Remove(component.index);
                    }
                    else
                    {
                        formingSetInfo.componentIndices.Add(component.index);
                    }
                    component.SetClickMaterial(!isPresent);
                }
            }
            yield return null;
        }

        // Sorting makes the result independent of click order: clicking 3 then 1 gives [1, 3].
        // Sets added here are sorted before they are stored, which is what lets the comparison
        // below go element by element.
        formingSetInfo.componentIndices.Sort();

        InflaState.Component.Page page = PageController.singleton.GetCurrentPage();
        int formingSetIndex = -1;
        bool isNewFormingSet = true;

        // Looks for a stored set with the same count and the same indices in the same order; the
        // first match wins.
        for (int i = 0; i < page.pageInfo.formingSets.Count; ++i)
        {
            JsonFormingSet previousFormingSetInfo = page.pageInfo.formingSets[i];

            if (previousFormingSetInfo.componentIndices.Count == formingSetInfo.componentIndices.Count)
            {
                bool isSame = true;
                for (int j = 0; j < previousFormingSetInfo.componentIndices.Count; ++j)
                {
                    if (previousFormingSetInfo.componentIndices[j] !=
                        formingSetInfo.componentIndices[j])
                    {
                        isSame = false;
                        break;
                    }
                }
                if (isSame)
                {
                    isNewFormingSet = false;
                    formingSetIndex = i;
                    break;
                }
            }
        }

        // A duplicate set is not added. The user is shown the set it matches, numbered from 1 as the
        // list shows it.
        if (isNewFormingSet)
        {
            // The new set's index is the count before adding, which is its position in the page
            // list.
            formingSetIndex = page.pageInfo.formingSets.Count;
            page.pageInfo.formingSets.Add(formingSetInfo);
        }
        else
        {
            Debug.Log("[Phase2Controller::AddFormingSetProcess] Same with " + formingSetIndex);
            warningText.SetText("This state is same with state " + (formingSetIndex + 1));
            warningText.gameObject.SetActive(true);
        }

        if (isNewFormingSet)
        {
            InflaState.Component.FormingSet formingSet = Instantiate(formingSetPrefab, formingSetListRoot).GetComponent<InflaState.Component.FormingSet>();
            formingSet.SetFormingSetInfo(formingSetInfo, formingSetIndex);
        }

        // Saved in both cases, then every undo runs, including the material reset and the flag
        // reset.
        EditorManager.singleton.SaveWorkspaceData();

        EndOfAddFormingSetProcess();
    }

    private void ResetAddFormingSetFlags()
    {
        HAS_CONFIRM = false;
    }

    public void Comfirm()
    {
        HAS_CONFIRM = true;
    }

    /// <summary>
    /// Only the undos run. The selection was never added to the page, so nothing needs removing.
    /// </summary>
    public void Cancel()
    {
        StopCoroutine(addFormingSetCoroutine);

        EndOfAddFormingSetProcess();
    }

    private void EndOfAddFormingSetProcess()
    {
        while (endOfAddFormingSetProcessActions.Count > 0)
        {
            endOfAddFormingSetProcessActions.Pop()();
        }
    }

    private void EOAFSPPush(System.Action endOfAddFormingSetProcessAction)
    {
        endOfAddFormingSetProcessActions.Push(endOfAddFormingSetProcessAction);
    }

    private void EOAFSPPush(
        System.Action endOfAddFormingSetProcessAction,
        ref int endOfStageActionCount)
    {
        EOAFSPPush(endOfAddFormingSetProcessAction);
        ++endOfStageActionCount;
    }

    /// <summary>
    /// Reopens the previously clicked item before closing the new one, so only the latest click
    /// stays closed.
    /// </summary>
    public void UpdateFormingSetInteractableStatus(InflaState.Component.FormingSet clickedFormingSet)
    {
        EnableClickedFormingSet();

        this.clickedFormingSet = clickedFormingSet;
        this.clickedFormingSet.Close();
    }

    /// <summary>
    /// Removes the set at the clicked item's stored index, so item indices must match positions in
    /// the page list. DestroyImmediate takes the item out of the list root at once; a deferred
    /// Destroy would leave it counted as a child during the renumbering below.
    /// </summary>
    public void DeleteFormingSet()
    {
        if (clickedFormingSet == null) return;

        EditorSpaceController.singleton.ResetMaterialOfComponents();

        InflaState.Component.Page page = PageController.singleton.GetCurrentPage();
        int formingSetIndex = clickedFormingSet.formingSetIndex;

        page.pageInfo.formingSets.RemoveAt(formingSetIndex);

        EditorManager.singleton.SaveWorkspaceData();

        DestroyImmediate(clickedFormingSet.gameObject);

        // Renumbers the remaining items from 0 so their indices match the page list again.
        for (int i = 0; i < formingSetListRoot.childCount; ++i)
        {
            formingSetListRoot.GetChild(i).GetComponent<InflaState.Component.FormingSet>().Rename(i);
        }
    }

    public void EnableClickedFormingSet()
    {
        if (clickedFormingSet != null) clickedFormingSet.Open();
    }
}
