/*
 * A flow state that does nothing. Entering and leaving each yield null once, and Handle returns
 * null, so no transition follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zalritor.Flow
{
    public class InitState : IFlowState
    {
        public IFlowState Handle()
        {
            return null;
        }

        public IEnumerator OnStateEnter()
        {
            yield return null;
        }

        public IEnumerator OnStateExit()
        {
            yield return null;
        }
    }
}
