/*
 * Marks a following cat as delivered when it enters this trigger and tells CatManager; cats in any
 * other state pass through unchanged.
 */
using UnityEngine;

public class CatDelivery : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Cat")
        {
            Cat cat = other.transform.GetRootComponent<Cat>();
            if (cat != null && cat.m_State == Cat.E_State.Follow)
            {
                cat.m_State = Cat.E_State.Delivered;

                // Forward event
                CatManager.ms_Instance.OnCatDelivered(cat);
            }
        }
    }
}
