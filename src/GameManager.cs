/*
 * At Start, begins a flow that keeps this object across scene loads and waits until
 * HasInitializedSystem reports true. It then creates a FlowStateMachine, yields on entering
 * InitState, and afterwards yields on Handle() in an endless loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using zalritor.Flow;

public class GameManager : Singleton<GameManager>
{
    FlowStateMachine flowStateMachine;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(GameFlow());
    }

    // Update is called once per frame
    void Update()
    {
        HasInitializedSystem();
    }

    IEnumerator GameFlow()
    {
        DontDestroyOnLoad(gameObject);

        while(!HasInitializedSystem())
        {
            yield return null;
        }

        flowStateMachine = new FlowStateMachine();
        yield return flowStateMachine.SetState(new InitState());
        while(true)
        {
            yield return flowStateMachine.Handle();
        }
    }

    bool HasInitializedSystem()
    {
        return true;
    }
}
