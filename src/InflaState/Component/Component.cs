/*
 * Wraps one placed component in the editor. At Awake it caches the mesh renderers under its Model
 * child together with their starting materials, and it names its vertex, edge and face region
 * objects by list and index. The material methods switch every cached renderer to a shared
 * ComponentManager material or a given material, or back to the cached originals by matching list
 * index. Regions are looked up by a type string and an index. Overlap state comes from an optional
 * OverlappingChecker; with no checker the component reports no overlap.
 */
using System.Collections.Generic;
using UnityEngine;
using InflaState.Data;

namespace InflaState.Component
{
    public class Component : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until something outside assigns it; hidden in the inspector.
        /// </summary>
        [HideInInspector]
        public int index = -1;
        Transform model;

        /// <summary>
        /// Parallel lists: modelMaterials[i] is the material modelMeshes[i] had at Awake, and every
        /// restore uses it.
        /// </summary>
        List<MeshRenderer> modelMeshes;
        List<Material> modelMaterials;

        public List<GameObject> vertices;
        public List<GameObject> edges;
        public List<GameObject> faces;

        public OverlappingChecker overlappingChecker;
        public GameObject clickCollider;

        void Awake()
        {
            InitializeModelInfo();

            InitializeConnectingRegions();
        }

        void InitializeModelInfo()
        {
            model = transform.Find("Model");
            if(model == null)
            {
                Debug.LogError("[Component::Awake] " + name + " doesn't have Model");
            }
            modelMeshes = new List<MeshRenderer>();
            modelMaterials = new List<Material>();
            // Only direct children of Model are scanned, and children without a MeshRenderer are
            // skipped. Reading mr.material gives the renderer its own material instance, and that
            // instance is what gets cached.
            foreach (Transform child in model)
            {
                MeshRenderer mr = child.GetComponent<MeshRenderer>();
                if(mr != null)
                {
                    modelMeshes.Add(mr);
                    modelMaterials.Add(mr.material);
                }
            }
        }
        public void SetTransparentMaterial(bool isTransparent)
        {
            for(int i = 0; i < modelMeshes.Count; i++)
            {
                modelMeshes[i].material = (isTransparent ? Singleton<ComponentManager>.singleton.transparentMaterial : modelMaterials[i]);
            }
        }
        public void SetClickMaterial(bool isClick)
        {
            for(int i = 0; i < modelMeshes.Count; i++)
            {
                modelMeshes[i].material = (isClick ? Singleton<ComponentManager>.singleton.clickMaterial : modelMaterials[i]);
            }
        }
        public void ResetMaterial()
        {
            for(int i = 0; i < modelMeshes.Count; i++)
            {
                modelMeshes[i].material = modelMaterials[i];
            }
        }
        public void SetMaterial(Material material)
        {
            for(int i = 0; i < modelMeshes.Count; i++)
            {
                modelMeshes[i].material = material;
            }
        }

        /// <summary>
        /// Names take the form "type,index"; for example, the third face becomes "face,2". These
        /// match the type strings and ids the lookup methods below accept.
        /// </summary>
        void InitializeConnectingRegions()
        {
            for(int i = 0 ; i < faces.Count; i++)
            {
                faces[i].name = "face," + i;
            }

            for(int i = 0 ; i < vertices.Count; i++)
            {
                vertices[i].name = "vertex," + i;
            }

            for(int i = 0 ; i < edges.Count; i++)
            {
                edges[i].name = "edge," + i;
            }
        }

        public void DisplayConnectingRegions(bool isDisplay)
        {
            for(int i = 0 ; i < faces.Count; i++)
            {
                faces[i].SetActive(isDisplay);
            }

            for(int i = 0 ; i < vertices.Count; i++)
            {
                vertices[i].SetActive(isDisplay);
            }

            for(int i = 0 ; i < edges.Count; i++)
            {
                edges[i].SetActive(isDisplay);
            }
        }

        public void DisplayConnectingRegion(string type, int id, bool isDisplay)
        {
            GetConnectingRegionListByType(type)[id].SetActive(isDisplay);
        }

        public Transform GetConnectingRegion(string type, int id)
        {
            return GetConnectingRegionListByType(type)[id].transform;
        }

        /// <summary>
        /// An unknown type string returns null, and the indexing callers then throw a
        /// NullReferenceException. An id outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        List<GameObject> GetConnectingRegionListByType(string type)
        {
            if(type == "face")
            {
                return faces;
            }
            else if(type == "edge")
            {
                return edges;
            }
            else if(type == "vertex")
            {
                return vertices;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Switches the checker's collider on or off; with no checker this does nothing.
        /// </summary>
        public void OverlappingMode(bool active)
        {
            if(overlappingChecker != null) overlappingChecker.attachedCollider.enabled = active;
        }
        public bool IsNoOverlapping()
        {
            if(overlappingChecker == null) return true;
            return overlappingChecker.noOverlapping;
        }

        /// <summary>
        /// Without a separate click collider, the model itself is shown transparent instead.
        /// </summary>
        public void DisplayClickCollider(bool isDisplay)
        {
            if(clickCollider == null) SetTransparentMaterial(isDisplay);
            else clickCollider.SetActive(isDisplay);
        } 
    }
}
