/*
 * Compares one game variable, read as a float, against a constant using the chosen operator. The
 * variable name is resolved to a GameVariables.E_Var once in Start, so Evaluate relies on Start
 * having run with the name already set.
 */
using UnityEngine;

namespace Condition
{
    public class Comparison : Condition
    {
        public enum E_Operator
        {
            Equal,
            Different,
            Greater,
            GreaterEqual,
            Lesser,
            LesserEqual,
        };
        
        [HideInInspector]
        public string m_VariableName;
        GameVariables.E_Var m_Variable;
        public E_Operator m_Operator;
        public float m_Constant;
        
        void Start()
        {
            m_Variable = GameVariables.ms_Instance.GetVariableFromName(m_VariableName);
        }
        
        public override bool Evaluate()
        {
            float value = GameVariables.ms_Instance.GetValueFloat(m_Variable);
            switch(m_Operator)
            {
                case E_Operator.Equal:
                    // Exact float equality, so nearly equal values compare as different.
                    return (value == m_Constant);
                case E_Operator.Different:
                    return (value != m_Constant);
                case E_Operator.Greater:
                    return (value > m_Constant);
                case E_Operator.GreaterEqual:
                    return (value >= m_Constant);
                case E_Operator.Lesser:
                    return (value < m_Constant);
                case E_Operator.LesserEqual:
                    return (value <= m_Constant);
                default:
                    // An operator value outside the listed ones evaluates to false.
                    return false;
            }
        }
    };
}
