using UnityEngine;

public class GetNormal : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Reading .mesh creates an instance copy of the shared mesh for this renderer.
        Mesh m = GetComponent<MeshFilter>().mesh;
        Debug.Log(m.normals.Length);
        foreach(Vector2 uv in m.uv)
        {
            Debug.Log(uv);
        }

        Debug.Log(m.vertexCount);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
