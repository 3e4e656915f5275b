// Part of the stand-in of the Unity engine: MonoBehaviour, the base of the game's scripts, with
// coroutines (Coroutines.cs) and delayed calls by method name (Invokes.cs).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (isDestroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
                CoroutineRunner.Stop(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                CoroutineRunner.Stop(routine);
        }

        public void Invoke(string methodName, float time)
        {
            Invoker.Add(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            Invoker.Cancel(this, methodName);
        }
    }
}
