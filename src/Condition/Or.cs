/*
 * Logical OR over the direct children's active Condition components. It returns true at the first
 * child that passes and false if every evaluated child fails; with no child evaluated, it returns
 * true.
 */
using UnityEngine;

namespace Condition
{
    public class Or : Condition
    {
        public override bool Evaluate()
        {
            bool evaluation = true;
            foreach (Transform child in transform)
            {
                Condition condition = child.GetComponent<Condition>();
                if (null != condition && condition.isActiveAndEnabled)
                {
                    if (condition.Evaluate())
                        return true;
                    else
                        evaluation = false;
                }
            }
            return evaluation;
        }
    };
}
