// Part of the stand-in of the Unity engine: AsyncOperation, work that finishes on a later frame;
// a coroutine can yield it to wait until it is done.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
