/*
 * Gives each scene test its own temporary folder, starts the program there with an optional saved
 * workspace, feeds it command lines and reads back what it saved. xUnit builds a new instance for
 * each test, so the folder and the console log belong to one test, and Dispose unloads the engine,
 * puts the console back and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using InflaState.Data;

/// <summary>
/// Starts the example's scene in a folder of its own and unloads it after the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory("inflastate").FullName;
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <summary>
    /// The workspace is written before Program.Start so the program loads it, Console goes to log
    /// so tests can read what the program prints, and three frames let startup finish.
    /// </summary>
    protected void Start(Workspace saved = null)
    {
        if(saved != null) File.WriteAllText(Path.Combine(folder, "Workspace.json"), JsonUtility.ToJson(saved));
        Console.SetOut(log);
        Program.Start(folder);
        Run("frames 3");
    }

    protected string Run(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach(string line in lines) Program.Execute(line, output);
        return output.ToString();
    }

    protected Workspace Saved()
    {
        return JsonUtility.FromJson<Workspace>(File.ReadAllText(Path.Combine(folder, "Workspace.json")));
    }

    /// <summary>
    /// A page of a cube with bars stacked on its top face, each lying on the one before, and the
    /// given states.
    /// </summary>
    protected static Page Tower(string name, int bars, params int[][] states)
    {
        Page page = new Page();
        page.name = name;
        page.layout.components.Add(new InflaState.Data.Component());
        for(int i = 1; i <= bars; i++)
        {
            // Bars get id 1 and the cube keeps the default. Each link joins the top face of the
            // part below, 0.5 above the cube's centre or 0.25 above a bar's, with the bar's bottom
            // face, 0.25 below its own centre.
            float top = i == 1 ? 0.5f : 0.25f;
            page.layout.components[i - 1].next = new Connection { type = "face", id = 2, normal = new Vector3(0f, 1f, 0f), faceVectorFromCenter = new Vector3(0f, top, 0f) };
            page.layout.components.Add(new InflaState.Data.Component());
            page.layout.components[i].id = 1;
            page.layout.components[i].previous = new Connection { type = "face", id = 3, normal = new Vector3(0f, -1f, 0f), faceVectorFromCenter = new Vector3(0f, -0.25f, 0f) };
        }
        foreach(int[] state in states)
        {
            page.formingSets.Add(new FormingSet());
            page.formingSets[page.formingSets.Count - 1].componentIndices.AddRange(state);
        }
        return page;
    }

    protected static Material MaterialOf(InflaState.Component.Component part)
    {
        return part.transform.Find("Model").GetChild(0).GetComponent<MeshRenderer>().material;
    }

    protected static Workspace WorkspaceOf(params Page[] pages)
    {
        Workspace workspace = new Workspace();
        workspace.pages.AddRange(pages);
        return workspace;
    }

    public void Dispose()
    {
        Engine.Unload();
        Console.SetOut(console);
        Directory.Delete(folder, true);
    }
}
