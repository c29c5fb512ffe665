// Stand-in for Unity's yield instructions and the Coroutine handle.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int waitFrame;
        internal double waitTime;
        internal bool waitEndOfFrame;
        internal Coroutine waitFor;
    }

    /// <summary>
    /// AsyncOperation here has no members, unlike Unity's, which exposes isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }
}
