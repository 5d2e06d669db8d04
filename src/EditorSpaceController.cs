/*
 * Builds a layout's components as a chain of model instances, each placed against the one before
 * at a shared connecting point, and keeps them in components in layout order so a list index is
 * also the layout index. Other methods reach parts through that index for highlighting, materials,
 * overlap checks and connecting regions. A second space shows one prefab at a time for picking a
 * new component and swaps visibility with the editor space. While selective mode is on, Update
 * casts a ray from the mouse each frame and keeps the hit and a cursor on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InflaState.Component;
using InflaState.Data;
using Component = InflaState.Component.Component;

public class EditorSpaceController : Singleton<EditorSpaceController>
{
    public Transform editorSpace;
    public List<Component> components;

    public int newComponentIndex {
        get; private set;
    }
    public Transform selectNewComponentSpace;
    public GameObject selectNewComponentUI;

    public GameObject setOrientationUI;
    
    public Transform cursor;
    bool isSelectiveMode = false;
    /// <summary>
    /// The last hit in selective mode; null when the ray missed or the mode is off.
    /// </summary>
    RaycastHit? selectionInfo;
    void Update()
    {
        UpdateSelectionInfo();
    }

    public void GenerateModelToSpace(Layout layout)
    {
        // A new list on each build; instances already in editorSpace are not removed here, so
        // ClearSpace comes first, as OpenPage does.
        components = new List<Component>();
        for(int j = 0; j < layout.components.Count; j++)
        {
            var componentData = layout.components[j];
            var instance = GameObject.Instantiate<GameObject>
                        (ComponentManager.singleton.GetPrefab(componentData.id)).transform;
            // index is set before the add, so it equals both the list position and the layout
            // position j.
            instance.GetComponent<Component>().index = components.Count;
            components.Add(instance.GetComponent<Component>());

            // The first component sits straight under editorSpace; if it has a previous
            // connection, the loop ends after logging and no later part is built.
            if(j == 0)
            {
                if(componentData.previous.type != "")
                {
                    Debug.LogError("[EditorSpaceController::GenerateModelToSpace] The first component has the connection to previous component.");
                    break;
                }
                instance.parent = editorSpace;
            }
            else
            {
                if(componentData.previous.type == "")
                {
                    Debug.LogError("[EditorSpaceController::GenerateModelToSpace] The component doesn't has the connection to previous component.");
                }

                // Each later component is joined where the previous one's next connection meets
                // this one's previous connection, and both points are worked out in their own
                // component's local space.
                var previousComponent = components[j-1].transform;
                var previousComponentToNext = layout.components[j-1].next;
                var previousComponentConnectingRegion = components[j-1].GetConnectingRegion(
                                                        previousComponentToNext.type, previousComponentToNext.id);
                var previousConnectingPoint = new ConnectingPoint();
                // A face gives its point directly; an edge gives the point edgeRange along the
                // region's local z, so edgeRange 0.3 is region-local (0,0,0.3) moved into
                // component space; any other type uses the region's origin.
                if(previousComponentToNext.type == "face")
                {
                    previousConnectingPoint.position = previousComponentToNext.faceVectorFromCenter;
                }
                else if(previousComponentToNext.type == "edge")
                {
                    previousConnectingPoint.position = previousComponent.InverseTransformPoint(
                        previousComponentConnectingRegion.TransformPoint(new Vector3(0,0,previousComponentToNext.edgeRange)));
                }
                else
                {
                    previousConnectingPoint.position = previousComponent.InverseTransformPoint(
                        previousComponentConnectingRegion.position);
                }
                previousConnectingPoint.direction = previousComponentToNext.normal;

                // An empty object marks the point, child of its component so it keeps that place,
                // with its up axis along the connection normal.
                var previousConnectingPointObject = new GameObject("Connecting Point");
                previousConnectingPointObject.transform.parent = previousComponent;
                previousConnectingPointObject.transform.localPosition = previousConnectingPoint.position;
                previousConnectingPointObject.transform.up = previousComponent.TransformDirection(previousConnectingPoint.direction);

                var componentConnectingRegion = components[j].GetConnectingRegion(
                                                componentData.previous.type, componentData.previous.id);
                var currentConnectingPoint = new ConnectingPoint();
                if(componentData.previous.type == "face")
                {
                    currentConnectingPoint.position = componentData.previous.faceVectorFromCenter;
                }
                else if(componentData.previous.type == "edge")
                {
                    currentConnectingPoint.position = instance.InverseTransformPoint(
                        componentConnectingRegion.TransformPoint(new Vector3(0,0,componentData.previous.edgeRange)));
                }
                else
                {
                    currentConnectingPoint.position = instance.InverseTransformPoint(
                        componentConnectingRegion.position);
                }
                currentConnectingPoint.direction = componentData.previous.normal;

                var currentConnectingPointObject = new GameObject("Connecting Point");
                currentConnectingPointObject.transform.parent = instance;
                currentConnectingPointObject.transform.localPosition = currentConnectingPoint.position;
                currentConnectingPointObject.transform.up = instance.TransformDirection(currentConnectingPoint.direction);

                // Order matters: the current point goes under the previous point and the instance
                // under the current point, both keeping their world pose, so moving the current
                // point afterwards carries the instance along; doing it before the parenting would
                // leave the instance where it was.
                currentConnectingPointObject.transform.parent = previousConnectingPointObject.transform;
                instance.parent = currentConnectingPointObject.transform;
                // The point sits 0.01 out along the previous normal, flipped 180 about z so the
                // two normals face each other, then turned by the orientation angle about that
                // normal; each instance ends up a descendant of the one before.
                currentConnectingPointObject.transform.localPosition = new Vector3(0,0.01f,0);
                currentConnectingPointObject.transform.localEulerAngles = new Vector3(0,previousComponentToNext.orientation,180);
            }
        }
    }

    public void ClearSpace()
    {
        // Destroying editorSpace's children takes the whole chain, since every later instance is
        // nested under the one before.
        editorSpace.Clear();
        components.Clear();
    }

    public void HighlightComponents(bool isHighlight, int start = 0, int count = -1)
    {
        // A negative count, the default, means every part from start on, up to the last part.
        if(count < 0)
        {
            count = components.Count - start;
        }
        // Example: five parts with start 2 and the default count give count 3, so parts 2 to 4
        // change.
        for(int j = start; j < start+count; j++)
        {
            components[j].SetTransparentMaterial(isHighlight);
        }
    }

    public void DisplayConnectingRegionsOfComponent(int index, bool isDisplay)
    {
        components[index].DisplayConnectingRegions(isDisplay);
    }

    public void DisplayConnectingRegionOfComponent(int index, string type, int id, bool isDisplay)
    {
        components[index].DisplayConnectingRegion(type, id, isDisplay);
    }

    public Transform GetComponentByIndex(int index)
    {
        return components[index].transform;
    }

    public Transform GetConnectingRegionOfComponent(int index, string type, int id)
    {
        return components[index].GetConnectingRegion(type, id);
    }

    /// <summary>
    /// Showing the picker hides the editor space and starts at the lowest valid prefab index;
    /// hiding it only swaps the spaces back.
    /// </summary>
    public void DisplaySelectNewComponentSpace(bool isDisplay)
    {
        selectNewComponentSpace.gameObject.SetActive(isDisplay);
        editorSpace.gameObject.SetActive(!isDisplay);
        if(isDisplay)
        {
            newComponentIndex = ComponentManager.singleton.newComponentValidMin;
            GenerateNewComponentToSelectNewComponentSpace();
        }
    }

    public void NextNewComponent()
    {
        // Stepping wraps around: with a valid range of 1 to 5, next from 5 goes to 1 and previous
        // from 1 goes to 5.
        newComponentIndex++;
        if(newComponentIndex > ComponentManager.singleton.newComponentValidMax)
        {
            newComponentIndex = ComponentManager.singleton.newComponentValidMin;
        }
        GenerateNewComponentToSelectNewComponentSpace();
    }

    public void PreviousNewComponent()
    {
        newComponentIndex--;
        if(newComponentIndex < ComponentManager.singleton.newComponentValidMin)
        {
            newComponentIndex = ComponentManager.singleton.newComponentValidMax;
        }
        GenerateNewComponentToSelectNewComponentSpace();
    }

    void GenerateNewComponentToSelectNewComponentSpace()
    {
        // The space is emptied before the new prefab is made so it holds one choice, and the info
        // text is updated to match.
        selectNewComponentSpace.Clear();
        GameObject.Instantiate<GameObject>(ComponentManager.singleton.GetPrefab(newComponentIndex), selectNewComponentSpace);
        UpdateSelectNewComponentInfo();
    }

    public void DisplaySelectNewComponentUI(bool isDisplay)
    {
        selectNewComponentUI.SetActive(isDisplay);
    }

    void UpdateSelectNewComponentInfo()
    {
        // Rich-text colour tags mark the index and the prefab's name, written to a child object
        // named ComponentInfo.
        selectNewComponentUI.transform.Find("ComponentInfo").GetComponent<Text>().text =
            "ID: <color=blue>" + newComponentIndex + "</color>\nShape: <color=blue>"
            + ComponentManager.singleton.GetPrefab(newComponentIndex).name + "</color>";
    }

    public Transform GetNewSelectedComponent()
    {
        return selectNewComponentSpace.GetChild(0);
    }
    
    public void DisplaySetOrientationUI(bool isDisplay)
    {
        setOrientationUI.SetActive(isDisplay);
    }

    public void OverlappingMode(bool active)
    {
        for(int j = 0; j < components.Count; j++)
        {
            components[j].OverlappingMode(active);
        }
    }

    public bool CheckNoOverlapping()
    {
        for(int j = 0; j < components.Count; j++)
        {
            // Returns false at the first part that reports overlap; an empty list counts as no
            // overlap.
            if(!components[j].IsNoOverlapping())
            {
                return false;
            }
        }
        return true;
    }

    public void DisplayClickColliderOfComponents(bool isDisplay)
    {
        for(int j = 0; j < components.Count; j++)
        {
            components[j].DisplayClickCollider(isDisplay);
        }
    }

    public void ResetMaterialOfComponents()
    {
        for(int j = 0; j < components.Count; j++)
        {
            components[j].ResetMaterial();
        }
    }

    public void SetMaterialToComponents(List<Material> materials, int start = 0)
    {
        // materials is read by component index, not counted from start, so it needs an entry for
        // every index up to the last part: start 2 reads materials[2] onward.
        for(int j = start; j < components.Count; j++)
        {
            components[j].SetMaterial(materials[j]);
        }
    }

    void UpdateSelectionInfo()
    {
        // Nothing changes while the mode is off, so the cursor and stored hit stay as
        // SelectiveMode left them.
        if(isSelectiveMode)
        {
            RaycastHit result;
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out result))
            {
                selectionInfo = result;
                cursor.gameObject.SetActive(true);
                cursor.position = result.point;
            }
            else
            {
                selectionInfo = null;
                cursor.gameObject.SetActive(false);
            }
        }
    }

    public void SelectiveMode(bool active)
    {
        // Turning the mode off hides the cursor and drops the hit at once rather than on the next
        // frame.
        isSelectiveMode = active;
        if(!active)
        {
            cursor.gameObject.SetActive(false);
            selectionInfo = null;
        }
    }

    public RaycastHit? GetSelectionInfo()
    {
        // Outside selective mode callers get null even if a hit is stored.
        if(!isSelectiveMode)
        {
            return null;
        }
        return selectionInfo;
    }
}
