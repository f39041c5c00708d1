// Stand-in for the Unity engine (not the real thing): coroutines, yield instructions and async operations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal enum CoroutineWait
    {
        NextFrame,
        EndOfFrame,
        AsyncOperation,
        Coroutine,
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal CoroutineWait waitKind;
        internal int waitFrame;
        internal object waitTarget;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    /// <summary>
    /// Unlike Unity's, this class does not derive from YieldInstruction.
    /// </summary>
    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Yielded from a coroutine: polled once a frame until keepWaiting is false.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public class AsyncOperation
    {
        internal int completeFrame;

        internal AsyncOperation()
        {
        }

        public bool isDone { get; private set; }

        /// <summary>
        /// In this stub, progress stays 0 until Complete sets it to 1, while Unity's operations
        /// raise it as their work goes on.
        /// </summary>
        public float progress { get; private set; }

        internal virtual void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
