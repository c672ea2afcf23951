/*
 * Keeps the cat counts for one level through a static instance set in Awake: cats left, following
 * and delivered, pushed to game variables for the UI. When a Cat reports a catch, it places the
 * cat in a fan behind the player, starts its pickup action and plays a random meow. On delivery it
 * sends the cat to loiter near the delivery point.
 */
using UnityEngine;

public class CatManager : MonoBehaviour
{
    public static CatManager ms_Instance;

    void Awake()
    {
        ms_Instance = this;
    }

	// Use this for initialization
	void Start()
    {
        // Trigger UI Update
        m_NumCatsLeft = m_NumCatsNeeded;

        UpdateUI();

        // Purr distance sound
        Transform playerTransform = GameManager.ms_Instance.m_Player.transform;
        AudioManager.ms_Instance.FadeFromDistance("CatPurr", m_CatDeliveryPoint, playerTransform, m_PurrDistMin, m_PurrDistMax);
    }
	
    void UpdateUI()
    {
        // Update count
        GameVariables.ms_Instance.SetValue(GameVariables.E_Var.NUM_CATS, m_NumCatsLeft);

        // Update progress
        GameVariables.ms_Instance.SetValue(GameVariables.E_Var.NUM_CATS_CAUGHT, m_NumCatsFollowing + m_NumCatsDelivered);
    }

    public int GetNumCatsDelivered()
    {
        return m_NumCatsDelivered;
    }

    public void OnCatCaught(Cat cat)
    {
        m_NumCatsFollowing++;

        // Start following behaviour
        float distance = Random.Range(m_FollowDistanceMin, m_FollowDistanceMax);
        // Fan slots alternate sides: the nth following cat sits at 180 plus or minus 22.5·(n−1)
        // degrees, giving 180, 157.5, 225 and 112.5 for the first four.
        float orientation = (m_NumCatsFollowing % 2) * 2.0f - 1.0f;
        float angleOffset = 0.5f * m_FollowAngleCoeff * (m_NumCatsFollowing - 1);
        float angle = 180.0f + orientation * angleOffset;
        cat.StartFollowing(GameManager.ms_Instance.m_Player.transform, distance, angle, 1.0f, true);

        cat.OnPickup();
        cat.DisableCollision();

        // Update count
        m_NumCatsLeft--;

        // Update UI
        UpdateUI();

        // Play meow sound (ramdomized)
        int catID = Random.Range(0, m_CatSounds.childCount);
        // m_CatSounds needs at least one child; each child's name is used as a sound name.
        string soundName = m_CatSounds.GetChild(catID).name;
        AudioManager.ms_Instance.PlaySound(soundName);
    }

    public void OnCatDelivered(Cat cat)
    {
        m_NumCatsDelivered++;

        // Delivered loop behaviour
        float distance = Random.Range(m_DeliveryDistanceMin, m_DeliveryDistanceMax);
        float angle = Random.Range(m_DeliveryAngleMin, m_DeliveryAngleMax);

        // Angles of −90 to 90 keep the cat on the front half of the delivery point's facing; with
        // followDirection false it faces the point.
        cat.StartFollowing(m_CatDeliveryPoint, distance, angle, 1.0f, false);
        cat.DisableCollision();

        // Following falls as delivered rises, so the caught total shown by UpdateUI does not
        // change.
        m_NumCatsFollowing--;

        // Play purr sound
        AudioManager.ms_Instance.PlaySound("CatPurr");
    }

    public int m_NumCatsNeeded;
    public Transform m_CatDeliveryPoint;

    private int m_NumCatsLeft;
    private int m_NumCatsFollowing;
    private int m_NumCatsDelivered;

    private const float m_FollowDistanceMin = 3.0f;
    private const float m_FollowDistanceMax = 5.0f;
    private const float m_FollowAngleCoeff = 45.0f;

    private const float m_DeliveryDistanceMin = 3.0f;
    private const float m_DeliveryDistanceMax = 10.0f;
    private const float m_DeliveryAngleMin = -90.0f;
    private const float m_DeliveryAngleMax = 90.0f;

    public Transform m_CatSounds;

    private const float m_PurrDistMin = 10.0f;
    private const float m_PurrDistMax = 80.0f;
}
