/*
 * Logical AND over the direct children's Condition components. It returns false at the first
 * active child that fails, and true when none fails, including when there are none.
 */
using UnityEngine;

namespace Condition
{
    public class And : Condition
    {
        public override bool Evaluate()
        {
            foreach (Transform child in transform)
            {
                Condition condition = child.GetComponent<Condition>();
                if (null != condition && condition.isActiveAndEnabled)
                {
                    if (false == condition.Evaluate())
                        return false;
                }
            }
            return true;
        }
    };
}
