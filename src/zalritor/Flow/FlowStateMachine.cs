using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zalritor.Flow
{
    /// <summary>
    /// Holds one state at a time; callers must run the returned coroutines to completion, or exit
    /// and enter steps are cut short.
    /// </summary>
    public class FlowStateMachine
    {
        private IFlowState currentState;

        public FlowStateMachine() // 시작할 때 init 출력
        {
            UnityEngine.Debug.Log("[FlowStateMachine] Init");
        }
        public IEnumerator SetState(IFlowState state) // 상태 머신에 코루틴을 입력
        {
            UnityEngine.Debug.Log("[FlowStateMachine] Set state to " + (state != null ? state.GetType().FullName : "null"));

            if (currentState != null)
            {
                // The old state finishes its exit before the new one is stored, so the two never
                // run at the same time.
                yield return currentState.OnStateExit(); // 이전 State OnExit Routine 실행
            }

            // Passing null exits the current state and leaves the machine stateless, after which
            // Handle does nothing.
            currentState = state; // current state = 현재 State

            if (currentState != null)
            {
                yield return currentState.OnStateEnter(); // 현재 상태에 대한 Enter 호출
            }
        }

        /// <summary>
        /// FlowController가 실행
        /// 일종의 procedure를 운영한다
        /// state는 상태변환 (switch)
        /// 상태가 유지되면 null
        /// Object는 독자적인 Behaviour가 있고, controller는 전반적인 명령을 내린다
        /// </summary>
        /// <returns></returns>
        public IEnumerator Handle()
        {
            if (currentState == null) // 현재 상태가 null 값이면 리턴(아무것도 X)
            {
                yield break;
            }

            IFlowState nextState = currentState.Handle(); // currentState의 Handle 호출
            // A null result keeps the current state; any non-null result, even the same instance,
            // runs exit then enter again.
            if (nextState != null)
            {
                yield return SetState(nextState); // 유요한 값이 반환되면 새로운 state로 전환
            }
        }
    }
}
