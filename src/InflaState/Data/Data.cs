/*
 * Serializable data for the saved workspace, written and read as JSON. A Workspace holds Pages,
 * and each Page holds a Layout of Components plus FormingSets. Each Component links to its
 * neighbours through previous and next Connections. The constructors fill their lists and links
 * with new empty objects, so freshly created data has no null lists there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InflaState.Data
{
    [System.Serializable]
    public class Component
    {
        public int id;
        
        public Connection previous;
        public Connection next;

        public Component()
        {
            previous = new Connection();
            next = new Connection();
        }
    }

    [System.Serializable]
    public class Connection
    {
        public int id;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string type = "";
        public Vector3 normal;
        public float orientation;
        public float edgeRange;
        public Vector3 faceVectorFromCenter;
    }

    [System.Serializable]
    public class Layout
    {
        public List<Component> components;

        public Layout()
        {
            components = new List<Component>();
        }
    }

    [System.Serializable]
    public class Page
    {
        public string name;

        public Layout layout;

        public List<FormingSet> formingSets;

        public Page()
        {
            layout = new Layout();

            formingSets = new List<FormingSet>();
        }
    }

    [System.Serializable]
    public class Workspace
    {
        public string name;

        public List<Page> pages;

        public Workspace()
        {
            pages = new List<Page>();
        }
    }

    public class ConnectingPoint
    {
        public Vector3 position;
        public Vector3 direction;
    }

    [System.Serializable]
    public class FormingSet
    {
        /// <summary>
        /// Component IDs that Phase3Controller treats as one state; it also uses these IDs as
        /// indices into its material list.
        /// </summary>
        public List<int> componentIndices;

        public FormingSet()
        {
            componentIndices = new List<int>();
        }
    }
}
