/*
 * Checks the parts of the program that run without loading the scene: Phase3Controller's walk
 * between two states, the flow state machine's enter, handle and exit order, the JSON wrappers,
 * small extension helpers, the frame timer and the singleton rule. The tests share static engine
 * state, such as the scene roots and Time.deltaTime, so the assembly attribute turns off parallel
 * runs and Dispose unloads the engine after each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using zalritor.Flow;
using FormingSet = InflaState.Data.FormingSet;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs that need no scene.
/// </summary>
public class CoreTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for every test and calls Dispose after it, so Engine.Unload
    /// clears the objects one test created before the next runs.
    /// </summary>
    public void Dispose()
    {
        Engine.Unload();
    }

    static FormingSet State(params int[] ids)
    {
        FormingSet state = new FormingSet();
        state.componentIndices.AddRange(ids);
        return state;
    }

    /// <summary>
    /// The first and last entries must equal begin and end in order, and each neighbouring pair
    /// must differ by exactly one id, counting the ids one side has and the other lacks. From [1,
    /// 2, 3] to [2, 3] that set is {1} and passes; from [1, 2, 3] to [2, 3, 4] it is {1, 4} and
    /// fails.
    /// </summary>
    static void AssertWalk(List<List<int>> order, int[] begin, int[] end)
    {
        Assert.Equal(begin, order[0]);
        Assert.Equal(end, order.Last());
        for(int i = 1; i < order.Count; i++)
        {
            Assert.Single(order[i].Except(order[i - 1]).Concat(order[i - 1].Except(order[i])));
        }
    }

    [Fact]
    public void InflationOrderStepsOneIdAtATime()
    {
        GameObject holder = new GameObject("Phase3");
        holder.SetActive(false);
        Phase3Controller phase3 = holder.AddComponent<Phase3Controller>();

        // From [1, 2, 3] to [2, 4, 5] the walk needs at least four single-id steps; with one state
        // given, the walk starts from the empty set.
        AssertWalk(phase3.InflationOrder(State(1, 2, 3), State(2, 4, 5)), new[] { 1, 2, 3 }, new[] { 2, 4, 5 });
        AssertWalk(phase3.InflationOrder(State(2, 4)), new int[0], new[] { 2, 4 });
    }

    class RecordingState : IFlowState
    {
        public readonly List<string> log;
        public readonly string name;
        public IFlowState next;

        public RecordingState(string name, List<string> log)
        {
            this.name = name;
            this.log = log;
        }

        public IEnumerator OnStateEnter()
        {
            log.Add("enter " + name);
            yield return null;
        }

        public IEnumerator OnStateExit()
        {
            log.Add("exit " + name);
            yield return null;
        }

        public IFlowState Handle()
        {
            log.Add("handle " + name);
            return next;
        }
    }

    /// <summary>
    /// Runs a coroutine to its end at once, draining each IEnumerator it yields before the outer
    /// one goes on.
    /// </summary>
    static void Drain(IEnumerator routine)
    {
        while(routine.MoveNext())
        {
            if(routine.Current is IEnumerator nested) Drain(nested);
        }
    }

    [Fact]
    public void FlowStateMachineExitsBeforeEnteringAndKeepsStateOnNull()
    {
        List<string> log = new List<string>();
        RecordingState first = new RecordingState("first", log);
        RecordingState second = new RecordingState("second", log);
        FlowStateMachine machine = new FlowStateMachine();

        Drain(machine.SetState(first));
        Drain(machine.Handle());
        // The first Handle returns null, so first stays the state; once next is set, Handle logs
        // handle first, then the machine exits first and enters second, and the last Handle
        // reaches second.
        first.next = second;
        Drain(machine.Handle());
        Drain(machine.Handle());

        Assert.Equal(new[] { "enter first", "handle first", "handle first", "exit first", "enter second", "handle second" }, log);
    }

    [Fact]
    public void SerializationWrapsListsAndDictionariesThroughJson()
    {
        string listJson = JsonUtility.ToJson(new Serialization<int>(new List<int> { 3, 1, 2 }));
        Assert.Equal(new[] { 3, 1, 2 }, JsonUtility.FromJson<Serialization<int>>(listJson).ToList());

        Dictionary<string, int> dictionary = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
        string dictionaryJson = JsonUtility.ToJson(new Serialization<string, int>(dictionary));
        Assert.Equal(dictionary, JsonUtility.FromJson<Serialization<string, int>>(dictionaryJson).ToDictionary());
    }

    enum Shape
    {
        [Description("round one")]
        Ball,
        Box
    }

    [Fact]
    public void GetDescriptionFallsBackToTheName()
    {
        Assert.Equal("round one", Shape.Ball.GetDescription());
        Assert.Equal("Box", Shape.Box.GetDescription());
    }

    [Fact]
    public void AddWithoutRepeatSkipsPresentItems()
    {
        List<int> list = new List<int> { 1 };
        list.AddWithoutRepeat(1);
        list.AddWithoutRepeat(2);
        Assert.Equal(new[] { 1, 2 }, list);
    }

    [Fact]
    public void AsIEnumeratorRethrowsAFaultedTask()
    {
        IEnumerator routine = Task.FromException(new InvalidOperationException("broken")).AsIEnumerator();
        Assert.Throws<AggregateException>(() => routine.MoveNext());
        Assert.False(Task.CompletedTask.AsIEnumerator().MoveNext());
    }

    [Fact]
    public void StartTimerTicksEachFrameThenEndsAtMaxTime()
    {
        Time.deltaTime = 0.25f;
        List<float> ticks = new List<float>();
        bool ended = false;
        // With steps of 0.25 and a maximum of 0.5 the tick callback gets 0, 0.25 and 0.5;
        // deltaTime is put back before the asserts, so a failed assert cannot leave it changed for
        // later tests.
        IEnumerator timer = Timer.StartTimer(0.5f, ticks.Add, () => ended = true);
        while(timer.MoveNext())
        {
        }
        Time.deltaTime = 1f / 60f;

        Assert.Equal(new[] { 0f, 0.25f, 0.5f }, ticks);
        Assert.True(ended);
        // With a maximum of zero the routine ends on its first MoveNext, and ended stays true, so
        // this end callback, which would set it false, has not run.
        Assert.False(Timer.StartTimer(0f, ticks.Add, () => ended = false).MoveNext());
        Assert.True(ended);
    }

    [Fact]
    public void ASecondSingletonDestroysItselfAndLeavesTheFirst()
    {
        ComponentManager first = new GameObject("first").AddComponent<ComponentManager>();
        ComponentManager second = new GameObject("second").AddComponent<ComponentManager>();
        // second is still a live reference, so this check relies on == reporting the destroyed
        // component as null.
        Engine.RunFrame();

        Assert.Same(first, ComponentManager.singleton);
        Assert.True(second == null);
    }
}
