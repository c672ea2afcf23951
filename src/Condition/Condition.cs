/*
 * Base for condition nodes; a plain one always evaluates false.
 */
using UnityEngine;

namespace Condition
{
    public class Condition : MonoBehaviour
    {
        public virtual bool Evaluate()
        {
            return false;
        }
    };
}
