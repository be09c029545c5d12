// Stand-in for the Unity engine (UnityEngine): coroutines and what they can wait for, on the
// simulated clock (fixed frames of 1/30 s).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, which also offers progress, priority, allowSceneActivation
    /// and a completed event, this one exposes only isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_Done;

        public bool isDone => m_Done;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        bool m_ChildJustStarted;
        internal bool m_Done;
        // What it waits for: the frame after m_Frame, the time m_Until, the end of frame m_Frame,
        // another coroutine, or an async operation.
        internal int m_Frame;
        internal float m_Until;
        internal bool m_EndOfFrame;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Done || endOfFrame != m_EndOfFrame)
                return false;
            if (m_EndOfFrame)
                return Engine.FrameCount >= m_Frame;
            if (m_WaitCoroutine != null)
                return m_WaitCoroutine.m_Done;
            if (m_WaitOperation != null)
                return m_WaitOperation.isDone;
            return Engine.FrameCount > m_Frame && Engine.GameTime >= m_Until - 1e-4f;
        }

        /// <summary>Runs the routine up to its next wait.</summary>
        internal void Resume()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    if (m_ChildJustStarted)
                    {
                        // A nested routine that ended without yielding resumes its parent next frame.
                        m_ChildJustStarted = false;
                        WaitFrame();
                        return;
                    }
                    continue;
                }
                m_ChildJustStarted = false;
                object current = top.Current;
                if (current is IEnumerator child)
                {
                    m_Stack.Push(child);
                    m_ChildJustStarted = true;
                    continue;
                }
                WaitFrame();
                if (current is WaitForSeconds seconds)
                    m_Until = Engine.GameTime + seconds.m_Seconds;
                else if (current is WaitForEndOfFrame)
                {
                    m_EndOfFrame = true;
                    m_Frame = Engine.InEndOfFrame ? Engine.FrameCount + 1 : Engine.FrameCount;
                }
                else if (current is Coroutine other)
                    m_WaitCoroutine = other;
                else if (current is AsyncOperation operation)
                    m_WaitOperation = operation;
                return;
            }
        }

        void WaitFrame()
        {
            m_Frame = Engine.FrameCount;
            m_Until = 0;
            m_EndOfFrame = false;
            m_WaitCoroutine = null;
            m_WaitOperation = null;
        }
    }
}
