/*
 * At start, copies this object into a bare physics anchor, moves the listed parts under m_Parent,
 * connects their joints to the anchor and then removes this object's own Rigidbody. In every
 * physics step, the anchor is moved to this transform's pose.
 */
using UnityEngine;

public class SecondaryAnimationObject : MonoBehaviour
{
    public Transform[] m_Parts;
    public Transform m_Parent;

    private Rigidbody m_AnchorBody;

    void Start()
    {
        var go = Instantiate(gameObject);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
        go.transform.localScale = transform.localScale;

        m_AnchorBody = go.GetComponent<Rigidbody>();

        // The copy keeps only its root: its copy of this component and all of its children are
        // destroyed.
        Destroy(go.GetComponent<SecondaryAnimationObject>());
        foreach (Transform child in go.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in m_Parts)
        {
            child.SetParent(m_Parent, true);

            var joint = child.GetComponent<CharacterJoint>();
            // Only joints connected to this object's body are switched to the anchor, and every
            // part needs a CharacterJoint with a connected body.
            if(joint.connectedBody.gameObject == gameObject)
            {
                joint.connectedBody = m_AnchorBody;
            }
        }

        Destroy(GetComponent<Rigidbody>());
    }

    void FixedUpdate()
    {
        m_AnchorBody.MovePosition(transform.position);
        m_AnchorBody.MoveRotation(transform.rotation);
    }
}
