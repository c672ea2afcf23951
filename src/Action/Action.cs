using UnityEngine;

namespace Action
{
    /// <summary>
    /// Base for scripted sequences run by their owner; a plain Action does nothing and is finished
    /// at once.
    /// </summary>
    public class Action : MonoBehaviour
    {
        public virtual void StartAction()
        {
        }

        /// <summary>
        /// Called every frame once started; returns true when the action is finished.
        /// </summary>
        public virtual bool UpdateAction()
        {
            return true;
        }

        public virtual void CancelAction()
        {
        }
    };
}
