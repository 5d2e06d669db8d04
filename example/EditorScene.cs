/*
 * Builds the editor's whole object graph in code and wires every public field, as a scene file
 * would. A root "Scene" object and a separate "Prefabs" holder are both created inactive.
 * Managers, controllers, camera rig, canvas UI and template objects are added under them and
 * cross-linked through public fields. Only the root is activated at the end, so every component's
 * Awake and OnEnable see a fully wired graph. Parts are boxes whose face, edge and vertex regions
 * are placed and turned from the box size, and small helpers create named children, attach
 * components and hook button listeners.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using InflaState.Component;
using Part = InflaState.Component.Component;

/// <summary>
/// Builds, in code, the editor scene that the scripts' public fields name, wired as the scene file
/// would be. Everything sits under one inactive root that is activated once it is wired, so Awake
/// and OnEnable run as they do when a scene loads. Art is a blank placeholder.
/// </summary>
public static class EditorScene
{
    public static void Load()
    {
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        // Prefabs is never activated in this method, so the part, page and list-item templates
        // parked under it keep their scripts dormant; only Scene is switched on at the end.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Transform root = scene.transform;

        // GameManager and MenuManager get no fields set here; they only need to exist under the
        // root.
        Add<GameManager>("GameManager", root);
        Add<MenuManager>("MenuManager", root);

        ComponentManager componentManager = Add<ComponentManager>("ComponentManager", root);
        // The components field is non-public, so it is filled through reflection; if the field is
        // renamed or not a List<GameObject>, GetField returns null or SetValue throws. List order
        // fixes each template's index: Cube 1×1×1, Bar 0.5×0.5×2.5, Plate 2×0.2×1.
        typeof(ComponentManager).GetField("components", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(componentManager,
            new List<GameObject>
            {
                MakePart("Cube", prefabs.transform, new Vector3(1f, 1f, 1f)),
                MakePart("Bar", prefabs.transform, new Vector3(0.5f, 0.5f, 2.5f)),
                MakePart("Plate", prefabs.transform, new Vector3(2f, 0.2f, 1f))
            });
        // Materials carry only a name; the tests tell a highlighted part from a plain one by
        // comparing these names, e.g. "Transparent" against "Cube".
        componentManager.transparentMaterial = new Material { name = "Transparent" };
        componentManager.clickMaterial = new Material { name = "Click" };

        EditorSpaceController editorSpaceController = Add<EditorSpaceController>("EditorSpaceController", root);
        editorSpaceController.editorSpace = Child("EditorSpace", root).transform;
        editorSpaceController.selectNewComponentSpace = Child("SelectNewComponentSpace", root, false).transform;
        // The cursor is a 0.05 trigger cube, the same size as the region colliders, and starts
        // inactive.
        GameObject cursor = Child("Cursor", root, false);
        cursor.AddComponent<OverlappingLogger>();
        BoxCollider cursorCollider = cursor.AddComponent<BoxCollider>();
        cursorCollider.size = new Vector3(0.05f, 0.05f, 0.05f);
        cursorCollider.isTrigger = true;
        editorSpaceController.cursor = cursor.transform;

        CoordinateController coordinateController = Add<CoordinateController>("CoordinateController", root);
        // The camera rig nests PanTarget > RotateXTarget > RotateYTarget > ZoomTarget > Camera, so
        // each transform applies on top of its parent. Panning moves everything, the two rotations
        // turn about the panned point, and zoom slides the camera along the turned local z.
        coordinateController.panTarget = Child("PanTarget", root).transform;
        coordinateController.rotateXTarget = Child("RotateXTarget", coordinateController.panTarget).transform;
        coordinateController.rotateYTarget = Child("RotateYTarget", coordinateController.rotateXTarget).transform;
        coordinateController.zoomTarget = Child("ZoomTarget", coordinateController.rotateYTarget).transform;
        // The camera starts 10 units behind the pivot along the rig's local −z.
        coordinateController.zoomTarget.localPosition = new Vector3(0f, 0f, -10f);
        Add<Camera>("Camera", coordinateController.zoomTarget);

        Mesh placeholder = new Mesh();
        // The placeholder mesh is one triangle in the z = 0 plane, with every normal set to (0, 0,
        // −1) and UVs at the triangle's corners.
        placeholder.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f) };
        placeholder.normals = new[] { new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f) };
        placeholder.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) };
        GameObject getNormal = Child("GetNormal", root);
        getNormal.AddComponent<MeshFilter>().mesh = placeholder;
        getNormal.AddComponent<GetNormal>();

        Transform canvas = Child("Canvas", root).transform;
        GameObject fullMask = Child("FullMask", canvas, false);
        GameObject pageMask = Child("PageMask", canvas, false);
        coordinateController.panModeMask = Child("PanModeMask", canvas, false);
        Transform gizmo = Child("AxisGizmo", canvas).transform;
        coordinateController.coordinateModelX = Child("CoordinateModelX", gizmo).transform;
        // CoordinateModelY hangs under CoordinateModelX, mirroring the camera rig so the gizmo can
        // combine the two turns the same way.
        coordinateController.coordinateModelY = Child("CoordinateModelY", coordinateController.coordinateModelX).transform;
        GameObject selectNewComponentUI = Child("SelectNewComponentUI", canvas, false);
        Add<Text>("ComponentInfo", selectNewComponentUI.transform);
        editorSpaceController.selectNewComponentUI = selectNewComponentUI;
        editorSpaceController.setOrientationUI = Child("SetOrientationUI", canvas, false);

        PageController pageController = Add<PageController>("PageController", canvas);
        pageController.editorSpaceController = editorSpaceController;
        pageController.pageRoot = Child("Pages", canvas).transform;
        // The page template lives under Prefabs; its Page component shows its name through the
        // Text child.
        GameObject pagePrefab = Child("Page", prefabs.transform);
        pagePrefab.AddComponent<Button>();
        pagePrefab.AddComponent<Page>().pageNameText = Add<Text>("Text", pagePrefab.transform);
        pageController.pagePrefab = pagePrefab;
        pageController.fullMask = fullMask;
        MakeButton("AddPage", canvas, pageController.AddPage);
        MakeButton("RenamePage", canvas, pageController.RenamePage);
        // DeletePage takes an index, so the lambda looks up the current page's position when
        // clicked rather than when the scene is built.
        MakeButton("DeletePage", canvas, () => pageController.DeletePage(pageController.pages.IndexOf(pageController.GetCurrentPage())));
        GameObject renamePopUp = Child("RenamePopUp", canvas, false);
        pageController.renamePagePopUpUI = renamePopUp;
        pageController.renamePageInputField = Add<InputField>("PageName", renamePopUp.transform);
        // MakeWarning returns the WarningText inactive; this field stores its GameObject.
        pageController.renamePageWarningText = MakeWarning("RenameWarning", renamePopUp.transform).gameObject;
        MakeButton("RenameConfirm", renamePopUp.transform, pageController.RenamePageConfirm);
        MakeButton("RenameClose", renamePopUp.transform, pageController.RenamePageClose);

        Transform controlPanel = Child("ControlPanel", canvas).transform;
        Phase1Controller phase1 = Add<Phase1Controller>("Phase1", controlPanel);
        Phase2Controller phase2 = Add<Phase2Controller>("Phase2", controlPanel);
        Phase3Controller phase3 = Add<Phase3Controller>("Phase3", controlPanel);
        // Only Phase1 starts active; the editor manager's list below keeps the three panels in
        // phase order.
        phase2.gameObject.SetActive(false);
        phase3.gameObject.SetActive(false);

        phase1.pageMask = pageMask;
        phase1.addComponentMask = Child("AddComponentMask", canvas, false);
        MakeButton("AddComponent", phase1.transform, phase1.AddComponent);
        phase1.confirmBtn = MakeButton("Confirm", phase1.transform, phase1.Comfirm);
        phase1.cancelBtn = MakeButton("Cancel", phase1.transform, phase1.Cancel);
        phase1.removeTheLastComponentBtn = MakeButton("RemoveLast", phase1.transform, phase1.RemoveTheLastComponent);
        // Each label's text starts out equal to its object name.
        phase1.SelectConnectingRegion1Text = MakeLabel("SelectConnectingRegion1", phase1.transform);
        phase1.SelectConnectingPoint1Text = MakeLabel("SelectConnectingPoint1", phase1.transform);
        phase1.SelectNewComponentText = MakeLabel("SelectNewComponent", phase1.transform);
        phase1.SelectConnectingRegion2Text = MakeLabel("SelectConnectingRegion2", phase1.transform);
        phase1.SelectConnectingPoint2Text = MakeLabel("SelectConnectingPoint2", phase1.transform);
        phase1.SetOrientationText = MakeLabel("SetOrientation", phase1.transform);

        phase2.pageMask = pageMask;
        phase2.addFormingSetMask = Child("AddStateMask", canvas, false);
        MakeButton("AddState", phase2.transform, phase2.AddFormingSet);
        phase2.confirmBtn = MakeButton("Confirm", phase2.transform, phase2.Comfirm);
        phase2.cancelBtn = MakeButton("Cancel", phase2.transform, phase2.Cancel);
        MakeButton("DeleteState", phase2.transform, phase2.DeleteFormingSet);
        phase2.formingSetListRoot = Child("StateList", phase2.transform).transform;
        phase2.warningText = MakeWarning("StateWarning", phase2.transform);
        // The State item template's button calls that item's own OnClick.
        FormingSet formingSet = MakeListItem<FormingSet>("State", prefabs.transform, item => item.OnClick);
        formingSet.formingSetNameText = Add<Text>("Text", formingSet.transform);
        phase2.formingSetPrefab = formingSet.gameObject;

        phase3.pageMask = pageMask;
        phase3.animationSetListRoot = Child("AnimationStateList", phase3.transform).transform;
        AnimationSet animationSet = MakeListItem<AnimationSet>("AnimationState", prefabs.transform, item => item.OnClick);
        animationSet.animationSetNameText = Add<Text>("Name", animationSet.transform);
        animationSet.selectedIndexText = Add<Text>("Order", animationSet.transform);
        phase3.animationSetPrefab = animationSet.gameObject;
        phase3.moreDetailUI = Child("MoreDetail", phase3.transform, false);
        phase3.moreDetailStartStateText = Add<Text>("StartState", phase3.moreDetailUI.transform);
        phase3.moreDetailEndStateText = Add<Text>("EndState", phase3.moreDetailUI.transform);
        phase3.stepsViewRoot = Child("Steps", phase3.moreDetailUI.transform).transform;
        StepBtn stepBtn = MakeListItem<StepBtn>("Step", prefabs.transform, item => item.OnClick);
        stepBtn.stepText = Add<Text>("StepText", stepBtn.transform);
        stepBtn.setText = Add<Text>("SetText", stepBtn.transform);
        phase3.stepBtnPrefab = stepBtn.gameObject;
        phase3.spacingPrefab = Child("Spacing", prefabs.transform);
        phase3.stepDetailPrefab = Add<Text>("StepDetail", prefabs.transform).gameObject;
        MakeButton("Play", phase3.transform, phase3.AnimationPlay);
        MakeButton("Pause", phase3.transform, phase3.AnimationPause);
        MakeButton("Deselect", phase3.transform, phase3.DeselectAnimationSet);
        phase3.animationMaterialTemplate = new Material { name = "Animation" };
        // Animation colours span from white (min) to blue (max).
        phase3.animationColorMin = new Color(1f, 1f, 1f);
        phase3.animationColorMax = new Color(0f, 0f, 1f);

        Transform phaseButtons = Child("PhaseButtons", controlPanel).transform;
        phaseButtons.gameObject.AddComponent<ButtonGroup>();
        EditorManager editorManager = Add<EditorManager>("EditorManager", root);
        editorManager.pageController = pageController;
        editorManager.phasesInControlPanel = new List<GameObject> { phase1.gameObject, phase2.gameObject, phase3.gameObject };
        // Passing null makes MakeButton skip AddListener, so these two buttons get no click
        // listener from this method.
        editorManager.previousPhaseBtn = MakeButton("PreviousPhase", phaseButtons, null);
        editorManager.nextPhaseBtn = MakeButton("NextPhase", phaseButtons, null);

        // Activation comes last, after every field above is set.
        scene.SetActive(true);
    }

    /// <summary>
    /// A box part: faces, edges and vertices as inactive regions, each face and vertex turned so
    /// that its up points out of the part and each edge lying along its local z.
    /// </summary>
    static GameObject MakePart(string name, Transform parent, Vector3 size)
    {
        // Part aliases InflaState.Component.Component to keep it apart from UnityEngine.Component.
        GameObject part = Child(name, parent);
        Part component = part.AddComponent<Part>();
        Transform mesh = Child("Mesh", Child("Model", part.transform).transform).transform;
        mesh.gameObject.AddComponent<MeshFilter>().mesh = new Mesh();
        // The mesh is empty, and the material is named after the part, so a part's material name
        // reads "Cube", "Bar" or "Plate".
        mesh.gameObject.AddComponent<MeshRenderer>().material = new Material { name = name };

        // Half extents: the Plate's (2, 0.2, 1) gives (1, 0.1, 0.5).
        Vector3 half = size * 0.5f;
        Vector3[] axes = { new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 1f) };
        // Faces are created in the order +x, −x, +y, −y, +z, −z, and the list index is the face
        // id. Face 2 is therefore the top (+y) and face 3 the bottom (−y).
        for(int a = 0; a < 3; a++)
        {
            // sign runs 1, then −1; the next step gives −3 and ends the loop.
            for(int sign = 1; sign >= -1; sign -= 2)
            {
                Vector3 outward = axes[a] * sign;
                Transform face = Region(part.transform, Scale(outward, half), component.faces);
                face.up = outward;
                // Expressing the half-size vector in the face's own frame gives its half-extents
                // along the face's local x and z. Abs is needed because the turn can flip signs.
                // For the Plate's +y face the rotation is identity, so the collider is (2, 0.01,
                // 1).
                Vector3 extent = face.InverseTransformDirection(half);
                face.GetComponent<BoxCollider>().size = new Vector3(2f * Math.Abs(extent.x), 0.01f, 2f * Math.Abs(extent.z));
            }
        }
        // These Euler angles turn local z onto world x (yaw 90), world y (pitch −90) and world z
        // (none), one per axis a.
        Vector3[] alongZ = { new Vector3(0f, 90f, 0f), new Vector3(-90f, 0f, 0f), Vector3.zero };
        float[] lengths = { size.x, size.y, size.z };
        for(int a = 0; a < 3; a++)
        {
            // b and c are the two axes other than a. Bit 0 of corner picks b's sign and bit 1
            // picks c's sign, so corner 0 is +b+c, 1 is −b+c, 2 is +b−c and 3 is −b−c. The edge id
            // is a·4 + corner. For example, edge 0 lies along x at (0, +half.y, +half.z).
            Vector3 b = axes[(a + 1) % 3];
            Vector3 c = axes[(a + 2) % 3];
            for(int corner = 0; corner < 4; corner++)
            {
                Vector3 outward = b * ((corner & 1) == 0 ? 1f : -1f) + c * ((corner & 2) == 0 ? 1f : -1f);
                Transform edge = Region(part.transform, Scale(outward, half), component.edges);
                edge.localEulerAngles = alongZ[a];
                // The edge is first laid along its axis, then the outward diagonal is measured in
                // its frame. A roll of atan2(−x, y) degrees makes local up point along that
                // diagonal. Adding it to the z Euler angle works because Unity applies z first, so
                // it rolls about the edge's own axis.
                Vector3 local = edge.InverseTransformDirection(outward);
                edge.localEulerAngles = alongZ[a] + new Vector3(0f, 0f, (float)(Math.Atan2(-local.x, local.y) * 180.0 / Math.PI));
                // Edge colliders have a thin 0.05 square section and run the full side length
                // along local z.
                edge.GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, lengths[a]);
            }
        }
        for(int corner = 0; corner < 8; corner++)
        {
            // Bits 0, 1 and 2 of corner choose the signs of x, y and z, so vertex 0 is the (+, +,
            // +) corner.
            Vector3 outward = new Vector3((corner & 1) == 0 ? 1f : -1f, (corner & 2) == 0 ? 1f : -1f, (corner & 4) == 0 ? 1f : -1f);
            Region(part.transform, Scale(outward, half), component.vertices).up = outward;
        }

        // The click collider covers the whole box but starts inactive.
        GameObject clickCollider = Child("ClickCollider", part.transform, false);
        clickCollider.AddComponent<BoxCollider>().size = size;
        component.clickCollider = clickCollider;
        BoxCollider overlapCollider = part.AddComponent<BoxCollider>();
        // The overlap trigger is shrunk to 90% of the box so two parts that merely touch at a face
        // do not intersect. It starts disabled.
        overlapCollider.size = size * 0.9f;
        overlapCollider.isTrigger = true;
        overlapCollider.enabled = false;
        component.overlappingChecker = part.AddComponent<OverlappingChecker>();
        component.overlappingChecker.attachedCollider = overlapCollider;
        return part;
    }

    static Transform Region(Transform part, Vector3 position, List<GameObject> regions)
    {
        // Regions start inactive, and each is appended to the given list, so creation order sets
        // its id.
        GameObject region = Child("Region", part, false);
        region.transform.localPosition = position;
        region.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);
        regions.Add(region);
        return region.transform;
    }

    static Vector3 Scale(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        // Assigning transform.parent keeps the world position; the next line resets it.
        gameObject.transform.parent = parent;
        // As in a scene file, the object sits at its parent's origin, wherever the parent is.
        gameObject.transform.localPosition = Vector3.zero;
        // Objects default to active; pass false for panels, masks and regions that must start
        // hidden.
        gameObject.SetActive(active);
        return gameObject;
    }

    static T Add<T>(string name, Transform parent) where T : UnityEngine.Component, new()
    {
        // The new() constraint lets the component type be passed in, and the component is added to
        // a fresh child at the parent's origin.
        return Child(name, parent).AddComponent<T>();
    }

    static Text MakeLabel(string name, Transform parent)
    {
        Text label = Add<Text>(name, parent);
        label.text = name;
        return label;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        // The caption is a child named "Text" carrying the button's own name, and a null onClick
        // leaves the button without a listener.
        Add<Text>("Text", button.transform).text = name;
        if(onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A list item prefab: a Button that calls its own item's OnClick.
    /// </summary>
    static T MakeListItem<T>(string name, Transform prefabs, Func<T, UnityAction> onClick) where T : UnityEngine.Component, new()
    {
        T item = Add<T>(name, prefabs);
        // onClick turns the new item into a delegate bound to it, e.g. item => item.OnClick.
        item.gameObject.AddComponent<Button>().onClick.AddListener(onClick(item));
        return item;
    }

    static WarningText MakeWarning(string name, Transform parent)
    {
        WarningText warning = Add<WarningText>(name, parent);
        // The WarningText shows through a Text on its own object and stays hidden until something
        // activates it.
        warning.text = warning.gameObject.AddComponent<Text>();
        warning.gameObject.SetActive(false);
        return warning;
    }
}
