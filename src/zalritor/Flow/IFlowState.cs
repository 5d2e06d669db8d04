using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zalritor.Flow
{
    /// <summary>
    /// A state's Handle returns null to stay, or the next state to switch to; enter and exit are
    /// coroutines waited on by the machine.
    /// </summary>
    public interface IFlowState
    {
        /// <summary>
        /// Called when current state is set to this state
        /// Use this to do initialize of this state
        /// 
        /// Enter Exit Handle 처리을 통일했다.(각 타입의 전반적인 흐름을 정의)
        /// </summary>
        /// <returns></returns>
        IEnumerator OnStateEnter();

        /// <summary>
        /// Called when this is no longer the current state
        /// user this to clean up our state
        /// </summary>
        /// <returns></returns>
        IEnumerator OnStateExit();

        /// <summary>
        /// Called when this state is the active state of the FlowStateMachine
        /// User this to perform your current state's actions
        /// </summary>
        /// <returns></returns>
        IFlowState Handle();
    }
}
