using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Base for a component that is reached through the static Instance; Awake registers the
    /// newest one.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = (T)this;
        }
    }
}
